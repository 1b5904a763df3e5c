/*
 * Reads one enemy placed as a Tiled map object node: behaviour, skin and speed come from its
 * custom properties, and its position is the object rectangle's centre converted by
 * TiledUtils.WorldScale.
 */
using UnityEngine;
using System.Xml;
using System.Globalization;

public class TmxEnemy 
{
    /// <summary>
    /// Values start at 1 and are cast directly from the integers stored in the map's properties.
    /// </summary>
    public enum EnemyType
    { 
        STATIONARY = 1,

        FALLING = 2, 
        
        PATH = 3
    }


    public enum TmxSkinType
    { 
        TYPE1 = 1,
        TYPE2 = 2,
        TYPE3 = 3,

        BOSS = 4
    }



	public TmxEnemy(XmlNode nodeData) {

        this.Parse(nodeData);
    }


    public Vector2 position
    {
        get;
        set;
    }

    public int varation
    {
        get;
        private set;
    }


    public EnemyType enemyType
    {
        get;
        private set;
    }



    public TmxSkinType skinType
    {
        get;
        private set;
    }


    public float speed
    {
        get;
        private set;
    }


    public TmxPath path
    {
        get;
        set;
    }




    public void Parse(XmlNode nodeData)
    {
        TmxPropertyDict dict = new TmxPropertyDict(nodeData);


        // Retrieve the properties

        enemyType = (EnemyType)int.Parse(dict["EnemyType"]);

        skinType = (TmxSkinType)int.Parse(dict["SkinType"]);

        // InvariantCulture keeps a dot decimal separator regardless of device locale.
        speed = float.Parse(dict["Speed"], CultureInfo.InvariantCulture);

        // Load position

        float xPos = float.Parse(nodeData.Attributes["x"].InnerText, CultureInfo.InvariantCulture);

        float yPos = float.Parse(nodeData.Attributes["y"].InnerText, CultureInfo.InvariantCulture);

        // Load size

        float width = float.Parse(nodeData.Attributes["width"].InnerText, CultureInfo.InvariantCulture);

        float height = float.Parse(nodeData.Attributes["height"].InnerText, CultureInfo.InvariantCulture);

        // Translate position so it is centered based on position + width or height

        this.position = TiledUtils.WorldScale(new Vector2(xPos + width / 2, yPos + height / 2));
    }


    public bool IsBoss()
    { 
        return this.skinType == TmxSkinType.BOSS;
    }
 }
