/*
 * Parses a Tiled polyline: the first child's points attribute is split into alternating x and y
 * tokens, and each pair is offset by the object's own x and y and world-scaled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Globalization;

public class TmxPath {


	public TmxPath(XmlNode nodeData) { 
	
        this.Parse(nodeData);
	}


    public List<Vector2> Points
    {
        get;
        private set;
    }



    public void Parse(XmlNode nodeData)
    {
        float xPos = float.Parse(nodeData.Attributes["x"].InnerText, CultureInfo.InvariantCulture);

        float yPos = float.Parse(nodeData.Attributes["y"].InnerText, CultureInfo.InvariantCulture);
        
        // Set up points

        this.Points = new List<Vector2>();

        XmlNode node = nodeData.FirstChild;


        string[] points = node.Attributes["points"].InnerText.Split(new char[] { ',', ' ' });


        // Example: points "0,0 10,5" on an object at (100, 50) give (100, 50) and (110, 55) before
        // scaling.
        for (int i = 0, n = points.Length; i < n; i += 2)
        {
			Vector2 pos = new Vector2(float.Parse(points[i], CultureInfo.InvariantCulture) + xPos, float.Parse(points[i + 1], CultureInfo.InvariantCulture) + yPos);

            this.Points.Add(TiledUtils.WorldScale(pos));
        }

        
      
    }
}
