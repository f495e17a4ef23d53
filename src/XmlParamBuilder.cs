/*
 * Builds an XML request for an engine wrapper call from a parameter template kept in a shared
 * schema resource, and lets callers fill it in. GetTemplateNode finds a parameter's markup by
 * interface, method and parameter name, and the constructor wraps that markup in an EngineWrapper
 * root in Query mode. Each block indexes its elements that carry a template attribute: Instanciate
 * appends a copy of one to its parent, and SetField replaces $(field) placeholders in the block's
 * text and attribute values. Finalize then removes the template originals, and xmlText returns the
 * finished document.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Xml;
using CLIWrapperHelper.Properties;
using SchneiderElectric.Automation.SoMachineBasic.Common.CommonCore.Xml;

// ReSharper disable CheckNamespace
namespace CLIWrapperHelper
// ReSharper restore CheckNamespace
{
  public class XmlParamBuilder
  {
    /// <summary>
    /// Shared by all builders and loaded from the schema resource on the first GetTemplateNode
    /// call.
    /// </summary>
    private static XmlDocument xmlSharedDoc = new XmlDocumentSecure();
    private static bool xmlSharedDocLoaded = false;

    private XmlDocument doc { get; set; }
    public XmlParamBlock root { get; private set; }
    public string xmlText { get { return doc.InnerXml; } }

    internal static string cstr_Template = "__template";

    public static XmlParamBuilder GetTemplateNode(string ifaceName, string methodName, string paramName)
    {
      // if not loaded already then loads the xml schema file.
      if (!xmlSharedDocLoaded)
      {
        xmlSharedDocLoaded = true;
        xmlSharedDoc.LoadXml(Resources.CommonSchema);
      }

      // Only the Parameter element's inner XML, its children and not the element itself, becomes
      // the template.
      XmlNode selectedNode = xmlSharedDoc.SelectSingleNode(string.Format(
        "SwKernelCommonSchema/Interfaces/Interface[@name='{0}']/Methods/Method[@name='{1}']/Parameters/Parameter[@name='{2}']", ifaceName, methodName, paramName));

      if (selectedNode != null)
      {
        return new XmlParamBuilder(selectedNode.InnerXml, ifaceName, methodName);
      }

      // Null when no Parameter matches all three names.
      return null;
    }

    public XmlParamBuilder(string xml, string ifaceName, string methodName)
    {
      doc = new XmlDocumentSecure();

      XmlElement root = (XmlElement)doc.CreateNode(XmlNodeType.Element, "EngineWrapper", "");
      root.SetAttribute("mode", "Query");
      root.SetAttribute("interface", ifaceName);
      root.SetAttribute("method", methodName);
      doc.AppendChild(root);

      // Inserted before the root element so that the declaration comes first in the document.
      XmlDeclaration xmldecl = doc.CreateXmlDeclaration("1.0", "UTF-8", "yes");
      doc.InsertBefore(xmldecl, doc.DocumentElement);

      XmlDocumentFragment frag = doc.CreateDocumentFragment();
      // A fragment may hold several top-level elements, and all of them go under the root.
      frag.InnerXml = xml;
      if (doc.DocumentElement != null)
      {
        doc.DocumentElement.AppendChild(frag);
      }

      // Built after the fragment is appended so that the block's template scan can see the
      // template elements.
      this.root = new XmlParamBlock(this, doc.DocumentElement);
    }
    
    public void Finalize()
    {
      // Copies made by Instanciate no longer carry the template attribute, so only the originals
      // match and are removed.
      XmlNodeList deleteList = doc.SelectNodes("//*[@" + cstr_Template + "!='']");
      if (deleteList != null)
        for (int i = deleteList.Count - 1; i >= 0; i--)
        {
          XmlNode item = deleteList[i];
          if (item.ParentNode != null) item.ParentNode.RemoveChild(item);
        }
    }
   
  }

  public class XmlParamBlock : IXmlParamBlock
  {
    /// <summary>
    /// Maps each template attribute value to its element within this block.
    /// </summary>
    public Hashtable templateNodes;
    public XmlElement root;
    public XmlParamBuilder paramBuilder { get; internal set; }

    internal XmlParamBlock(XmlParamBuilder pBuilder, XmlElement pRoot)
    {
      
      paramBuilder = pBuilder;
      // build the tree
      root = pRoot;

      // get the template list
      templateNodes = new Hashtable();
      // For a copied block, nested templates still carry the attribute, so the copy indexes its
      // own copies of them.
      XmlNodeList roots = pRoot.SelectNodes("descendant-or-self::node()[@" + XmlParamBuilder.cstr_Template + "!='']");
      if (roots != null)
        foreach (XmlElement node in roots)
        {
          // Hashtable.Add throws if two templates in one block share a name.
          templateNodes.Add(node.Attributes[XmlParamBuilder.cstr_Template].Value, node);
        }
    }

    public IXmlParamBlock SetField(string field, string value)
    {
      // For example, SetField("Id", 5) replaces every "$(Id)" with "5" in the whole subtree,
      // including template elements that have not yet been copied.
      var parseString = "$(" + field + ")";
      ScanAndReplaceFragmentXML(root, parseString, value);
      return this;
    }

    public IXmlParamBlock SetField(string field, float value)
    {
      // Numbers are written in the invariant culture, so the decimal separator is always a point.
      return SetField(field, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    public IXmlParamBlock SetField(string field, int value)
    {
      return SetField(field, Convert.ToString(value, CultureInfo.InvariantCulture));
    }

    public IXmlParamBlock Instanciate(string name)
    {
      // An unknown name gives null, and the method then returns null.
      var node = (XmlElement)templateNodes[name];

      if (node != null)
      {
        var newnode = (XmlElement) node.Clone();
        if (newnode.Attributes != null)
        {
          // Removing the marker keeps the copy from being deleted by Finalize.
          newnode.Attributes.RemoveNamedItem(XmlParamBuilder.cstr_Template);

          // Appends it to its container (node's parent)
          if (node.ParentNode != null) node.ParentNode.AppendChild(newnode);
        }

        // The new block covers only the copy, so a SetField call on it leaves the other instances
        // unchanged.
        return new XmlParamBlock(paramBuilder, newnode);
      }
      else
      {
        return null;
      }
      
    }

    private void ScanAndReplaceFragmentXML(XmlElement pNode, string field, string value)
    {
      // first, fix attributes if any
      foreach (XmlAttribute attr in pNode.Attributes)
      {
        attr.Value = attr.Value.Replace(field, value);
      }

      // second, fix children (text and descendant of Element)
      foreach (XmlNode child in pNode.ChildNodes)
      {
        // Only Element and Text children are handled, so CDATA and comment content is left as it
        // is.
        switch (child.NodeType)
        {
          case XmlNodeType.Element:
            ScanAndReplaceFragmentXML((XmlElement)child, field, value);
            break;
          case XmlNodeType.Text:
            child.Value = child.Value.Replace(field, value);
            break;
        }
      }
    }
  }

  public interface IXmlParamBlock
  {
    IXmlParamBlock Instanciate(string name);
    IXmlParamBlock SetField(string field, string value);
    IXmlParamBlock SetField(string field, int value);
    IXmlParamBlock SetField(string field, float value);

    XmlParamBuilder paramBuilder { get; }
  }

}
