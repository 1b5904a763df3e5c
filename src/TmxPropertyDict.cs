/*
 * Fills a string map from the name and value attributes of the children of the node's first child,
 * staying empty when the node has no children; a repeated name makes Add throw.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class TmxPropertyDict : Dictionary<string, string>
{
    public TmxPropertyDict(XmlNode parentNode)
    {
        if (!parentNode.HasChildNodes)
            return;

        foreach (XmlNode node in parentNode.FirstChild.ChildNodes)
        {
            string name = node.Attributes["name"].InnerText;
            string value = node.Attributes["value"].InnerText;
            Add(name, value);
        }
    }
}
