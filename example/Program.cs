/*
 * Fills the SetVariables request template with a header and two variables, removes the template
 * parts, then prints the XML.
 */
using System;
using CLIWrapperHelper;

var builder = XmlParamBuilder.GetTemplateNode("Project", "SetVariables", "request");
builder.root.SetField("id", 7).SetField("title", "Line 1");
builder.root.Instanciate("variable").SetField("name", "speed").SetField("value", 1500);
builder.root.Instanciate("variable").SetField("name", "mode").SetField("value", "auto");
builder.Finalize();
Console.WriteLine(builder.xmlText);
