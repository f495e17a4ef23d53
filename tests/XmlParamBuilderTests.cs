/*
 * Pins down XmlParamBuilder output by comparing the full xmlText, declaration included, after
 * building from the embedded schema or a fragment and then filling or copying parts.
 */
using System.Globalization;
using CLIWrapperHelper;
using Xunit;

namespace CLIWrapperHelper.Tests
{
  public class XmlParamBuilderTests
  {
    private const string Declaration = "<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>";

    [Fact]
    public void GetTemplateNodeWrapsTheSchemaParameterAndGivesNullForUnknownNames()
    {
      var builder = XmlParamBuilder.GetTemplateNode("Project", "SetVariables", "request");

      // The schema fragment sits inside an EngineWrapper element with mode Query and the given
      // interface and method, and its placeholders are still unfilled.
      Assert.Equal(Declaration + "<EngineWrapper mode=\"Query\" interface=\"Project\" method=\"SetVariables\">"
        + "<Header id=\"$(id)\">$(title)</Header>"
        + "<Variables><Variable __template=\"variable\" name=\"$(name)\">$(value)</Variable></Variables>"
        + "</EngineWrapper>", builder.xmlText);
      Assert.Null(XmlParamBuilder.GetTemplateNode("Project", "SetVariables", "missing"));
    }

    [Fact]
    public void ConstructorWrapsSeveralTopLevelNodes()
    {
      var builder = new XmlParamBuilder("<a/>text<b x=\"1\"/>", "I", "M");

      Assert.Equal(Declaration + "<EngineWrapper mode=\"Query\" interface=\"I\" method=\"M\"><a />text<b x=\"1\" /></EngineWrapper>",
        builder.xmlText);
    }

    [Fact]
    public void SetFieldReplacesEveryPlaceholderInAttributesAndText()
    {
      // Swedish culture writes decimals with a comma, so "-1.5" in the result shows the value is
      // formatted independently of the current culture.
      CultureInfo.CurrentCulture = new CultureInfo("sv-SE");
      var builder = new XmlParamBuilder("<a s=\"$(s)-$(s)\">$(i)<b f=\"$(f)\">$(s)</b></a>", "I", "M");

      builder.root.SetField("s", "x").SetField("i", -42).SetField("f", -1.5f);

      Assert.EndsWith("<a s=\"x-x\">-42<b f=\"-1.5\">x</b></a></EngineWrapper>", builder.xmlText);
    }

    [Fact]
    public void InstanciateAppendsAnUnmarkedCopyThatSetFieldChangesAlone()
    {
      var builder = XmlParamBuilder.GetTemplateNode("Project", "SetVariables", "request");

      var first = builder.root.Instanciate("variable");
      first.SetField("name", "speed");
      builder.root.Instanciate("variable").SetField("name", "mode");

      // The template keeps its marker and placeholders, each copy is appended after it, and
      // filling one copy leaves the template and the other copy unchanged.
      Assert.Contains("<Variables><Variable __template=\"variable\" name=\"$(name)\">$(value)</Variable>"
        + "<Variable name=\"speed\">$(value)</Variable><Variable name=\"mode\">$(value)</Variable></Variables>", builder.xmlText);
      Assert.Null(builder.root.Instanciate("missing"));
    }

    [Fact]
    public void FinalizeRemovesTemplatesAndKeepsCopies()
    {
      var builder = new XmlParamBuilder("<l><t __template=\"t\"><n __template=\"n\"/></t><k __template=\"\"/></l>", "I", "M");
      builder.root.Instanciate("t");

      builder.Finalize();

      // t and its nested n are gone, k stays because its marker is empty, and the copy of t comes
      // last without any n.
      Assert.EndsWith("<l><k __template=\"\" /><t></t></l></EngineWrapper>", builder.xmlText);
    }
  }
}
