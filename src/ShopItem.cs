/*
 * Defines shop items and their storage: the catalog is kept as a binary array in persistent data
 * and is read from the "Shop Items" JSON resource until that file exists. Items are identified by
 * name, and setting Unlocked writes the item back through ShopItems.Save.
 */
using UnityEngine;

[System.Serializable]
public class ShopItem
{
    public const int GREAT_LEADER = 9;

    public string name;
    public string prefab;
    public bool unlocked;

    public bool Unlocked {
        get { return unlocked; }
        // Only a change from false to true is stored and saved; setting false, or true again, is
        // ignored.
        set {
            if (!unlocked && value) {
                unlocked = value;
                ShopItems.Save(this);
            }
        }
    }
    public bool purchaseable;
    public int purchase_cost;

    public string PrefabResourcePath() {
        return prefab;
    }

    public override bool Equals(object obj)
    {
        // Equality and hashing use the name alone, compared case-sensitively, and this is how Save
        // finds the stored copy.
        if (obj is ShopItem)
            return ((ShopItem)obj).name.Equals(name);
        return base.Equals (obj);
    }

    public override int GetHashCode()
    {
        return name.GetHashCode();
    }
}

public class ShopItems
{
    public static string FilePath()
    {
        return Application.persistentDataPath + "/shop_items20.dat";
    }

    public static void Save(ShopItem shopItem)
    {
        // Loads the whole catalog, swaps in the first item with the same name and rewrites the
        // file. If no item matches, nothing is written.
        var shopItems = ShopItems.All();
        for (int i=0; i < shopItems.Length; i++) {
            if (shopItems[i].Equals(shopItem)) {
                shopItems[i] = shopItem;
                ShopItems.Save(shopItems);
                break;
            }
        }
    }

    public static void Save(ShopItem[] shopItem)
    {
        if (shopItem == null) {
            return;
        }

        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = 
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        // File.Create truncates, so each save replaces the file with the full array.
        System.IO.FileStream file = System.IO.File.Create(FilePath());
        bf.Serialize(file, shopItem);
        file.Close();
    }

    public static ShopItem[] All()
    {
        if (System.IO.File.Exists(FilePath())) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = 
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            System.IO.FileStream file = System.IO.File.Open(FilePath(), System.IO.FileMode.Open);
            ShopItem[] items = (ShopItem[])bf.Deserialize(file);
            file.Close();
            return items;
        }

        // Without a saved file the defaults come from the JSON resource, so the first save writes
        // the whole default catalog to disk.
        TextAsset textAsset = Resources.Load<TextAsset>("Shop Items");        
        return JsonHelper<ShopItem>.getJsonArray(textAsset.text);
    }

    public static void CheckNewUnlocksForStage(Stage stage)
    {
        var unlockCount = 0;
        Singleton<PlayerSession>.Instance.Info.NewSkinsUnlocked += unlockCount;
    }
}
