/*
 * Keeps the array of all stages in a binary file, reading the "Stages" JSON resource until that
 * file is written. The current stage is picked by the session's stage index.
 */
using UnityEngine;

public class Stages
{
    public static void Save(Stage stageToSave)
    {
        // Saving one stage rewrites the whole array. The matching stage is replaced, and every
        // other locked stage checks whether the saved stage unlocks it.
        var stages = Stages.All();
        foreach (var stage in stages) {
            if (stage.Equals(stageToSave)) {
                // Arrays allow element assignment during foreach, so this replacement does not
                // break the loop.
                stages [System.Array.IndexOf (stages, stage)] = stageToSave;
            } else if (!stage.Unlocked) {
                stage.CanUnlock(stageToSave);
            }
        }
        Stages.Save(stages);
    }

    public static void Save(Stage[] stages)
    {
        if (stages == null) { 
            return;
        }

        System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = 
            new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
        System.IO.FileStream file = System.IO.File.Create(Stage.FilePath());
        bf.Serialize(file, stages);
        file.Close();    
    }

    public static Stage[] All()
    {
        if (System.IO.File.Exists(Stage.FilePath())) {
            System.Runtime.Serialization.Formatters.Binary.BinaryFormatter bf = 
                new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (System.IO.FileStream file = System.IO.File.Open(Stage.FilePath(), System.IO.FileMode.Open)) {
                return (Stage[])bf.Deserialize(file);
            }
        }

        TextAsset textAsset = Resources.Load<TextAsset>("Stages");        
        return JsonHelper<Stage>.getJsonArray(textAsset.text);
    }

    public static Stage Current()
    {
        // Reads the stages again on every call and throws if the session index is out of range.
        return All()[CurrentIndex()];
    }

    public static int CurrentIndex()
    {
        return Singleton<PlayerSession>.Instance.Info.stage;
    }
}
