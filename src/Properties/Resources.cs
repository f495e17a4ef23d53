using System.IO;

namespace CLIWrapperHelper.Properties
{
  internal static class Resources
  {
    // The text of the shared XML schema, embedded in the assembly from Properties/CommonSchema.xml.
    internal static string CommonSchema
    {
      get
      {
        using (Stream stream = typeof(Resources).Assembly.GetManifestResourceStream("CLIWrapperHelper.Properties.CommonSchema.xml"))
        using (var reader = new StreamReader(stream))
        {
          return reader.ReadToEnd();
        }
      }
    }
  }
}
