/*
 * Builds a TmxSection from map XML: the root height attribute is scaled to world units, then each
 * objectgroup child is handed to Parse in document order.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class TmxSectionReader {
	public TmxSectionReader() {
	}

	public static TmxSection LoadSection(TextAsset asset) {
		var doc = new XmlDocument();
		doc.LoadXml(asset.text);
		XmlNodeList objectGroupNodes = doc.DocumentElement.ChildNodes;
		XmlNode rootNode = doc.DocumentElement;
		TmxSection section = new TmxSection();
		// InvariantCulture makes a decimal point parse the same under any device locale.
		section.Height = TiledUtils.WorldScale(float.Parse(rootNode.Attributes["height"].InnerText, CultureInfo.InvariantCulture));

		foreach (XmlNode node in objectGroupNodes)
		{
			if (node.Name != "objectgroup")
            {
				continue;
            }
			section.Parse(node);
		}
		return section;
	}
}
