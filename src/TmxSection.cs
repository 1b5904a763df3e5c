using UnityEngine;
using System.Xml;
using System.Collections.Generic;
using UEx;

public class TmxSection{

    public TmxSection(){

    }

    public List<TmxEnemy> Enemies
    {
        get;
        private set;
    }

    public float Height
    {
        get;
        set;
    }


    /// <summary>
    /// Height must be set before parsing, because the Y flip uses it.
    /// </summary>
    public void Parse(XmlNode nodeData)
    {
        Enemies = Enemies ?? new List<TmxEnemy>();
        int first = Enemies.Count;

        // Parse all <object> nodes from the file

        

        foreach (XmlNode node in nodeData.ChildNodes)
        {
            // A Path node attaches to the enemy just before it in this group; a Path that comes
            // first is skipped.
            if (node.Attributes["name"].InnerText.Equals("Path"))
            {
                // Set path for last enemy
                if (Enemies.Count == first)
                {
                    continue;
                }

                Enemies[Enemies.Count - 1].path = new TmxPath(node);

                continue;
            }



            TmxEnemy enemy = new TmxEnemy(node);
            
            Enemies.Add(enemy);
        }

        // Correct the flipped y since Tiled y 0 is at the top

        foreach (TmxEnemy enemy in Enemies.GetRange(first, Enemies.Count - first))
        { 
			// Tiled's y axis points down, so y becomes Height − y; positions are already
			// world-scaled at this point.
			enemy.position = enemy.position.WithY(Height - enemy.position.y);

			if (enemy.path == null) continue;
			
			
			// Correct the path as well
			List<Vector2> points = enemy.path.Points;
			// Points is the same list the path holds, so it is updated in place.
			int count = points.Count;



			for(int i = 0; i < count; i++)
			{
				// Flip each path point
                points[i] = points[i].WithY(Height - points[i].y);

			}
        } 
    
    }

}
