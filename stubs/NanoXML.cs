// Stand-in for NanoXML (a small XML parser library): the parsing is handed to System.Xml.
using System.Collections.Generic;
using System.Xml;

public class NanoXMLDocument
{
    public NanoXMLNode RootNode { get; private set; }

    public NanoXMLDocument(string xml)
    {
        XmlDocument doc = new XmlDocument();
        doc.LoadXml(xml);
        RootNode = new NanoXMLNode(doc.DocumentElement);
    }
}

public class NanoXMLNode
{
    public string Name { get; private set; }
    public List<NanoXMLNode> SubNodes { get; private set; }
    public List<NanoXMLAttribute> Attributes { get; private set; }

    internal NanoXMLNode(XmlElement element)
    {
        Name = element.Name;
        SubNodes = new List<NanoXMLNode>();
        Attributes = new List<NanoXMLAttribute>();
        foreach (XmlAttribute attribute in element.Attributes)
            Attributes.Add(new NanoXMLAttribute(attribute.Name, attribute.Value));
        foreach (XmlNode child in element.ChildNodes)
        {
            if (child is XmlElement)
                SubNodes.Add(new NanoXMLNode((XmlElement)child));
        }
    }

    public NanoXMLAttribute GetAttribute(string name)
    {
        foreach (NanoXMLAttribute attribute in Attributes)
        {
            if (attribute.Name == name)
                return attribute;
        }
        return null;
    }
}

public class NanoXMLAttribute
{
    public string Name { get; private set; }
    public string Value { get; private set; }

    internal NanoXMLAttribute(string name, string value)
    {
        Name = name;
        Value = value;
    }
}
