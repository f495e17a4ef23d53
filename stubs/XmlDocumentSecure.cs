// Stand-in for the maker's XmlDocumentSecure class from its common XML library, which can't be had here.
using System.Xml;

namespace SchneiderElectric.Automation.SoMachineBasic.Common.CommonCore.Xml
{
  public class XmlDocumentSecure : XmlDocument
  {
    public XmlDocumentSecure()
    {
      // No resolver: a document loaded through it resolves no external entity or DTD.
      XmlResolver = null;
    }
  }
}
