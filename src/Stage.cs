/*
 * Describes one stage as loaded from JSON or the binary save, with its unlock rules and a top
 * score. A raised top score is stored locally and uploaded through ParseService. Stages are
 * identified by name, ignoring case.
 */
using UnityEngine;

[System.Serializable]
public class Stage
{
    public string name;
    public string background;
    public int unlocks_at;
    public string unlock_text;
    public int top_score;

    public bool unlocked;
    public bool Unlocked { 
        get { return unlocked; }
        set {
            // Raises StageUnlockEvent only on a change from false to true; the value is stored
            // whatever it is.
            if (!unlocked && value) {
                BRIREVAN.Events.EventManager.Instance.Raise(new StageUnlockEvent(this));
            }
            unlocked = value;
        }
    }
    public string enemy1_light;
    public string enemy1_dark;
    public string enemy2;
    public string boss;

    /// <summary>
    /// Defaults to true so that a stage with no new best score has nothing pending.
    /// </summary>
    public bool savedToCloud = true;

    public int TopScore {
        get { return top_score; }
        set {
            // Only a higher score is kept; it is saved to disk and marked as pending upload.
            if (value > top_score)  {
                top_score = value;
                savedToCloud = false;
                Stages.Save(this);
            }

            // This also runs for lower or equal values, so any set retries a pending upload.
            if (!savedToCloud) {
                ParseService.SaveScore(this);
            }
        }
    }

    public string LeaderBoardName() {
        // For example, "NEW DORK" becomes "NEW_DORK_leaderboard".
        string replacedName = name.Replace(" ", "_");
        return replacedName+"_leaderboard";
    }

    public string BackgroundFilePath() {
        // LasVegas reuses the Washington back image; its foreground path is not remapped.
        if (background.Equals("LasVegas", System.StringComparison.OrdinalIgnoreCase)) {
            return "StartingBackgrounds/Washington_Back";
        }
        return string.Format("StartingBackgrounds/{0}_Back", background);
    }

    public string ForegroundFilePath() {
        return string.Format("StartingBackgrounds/{0}_Front", background);
    }

    public static string FilePath()
    {
        return Application.persistentDataPath + "/stages21.dat";
    }

    public override bool Equals(object obj)
    {
        if (obj is Stage)
            return ((Stage)obj).name.Equals(name, System.StringComparison.OrdinalIgnoreCase);
        return base.Equals (obj);
    }
    public override int GetHashCode()
    {
        return name.GetHashCode();
    }

    public void CanUnlock(Stage stage)
    {
        if (name.Equals("NEW DORK", System.StringComparison.OrdinalIgnoreCase)) {
            // Each rule needs the named previous stage with a score strictly above its threshold,
            // so exactly 3000 leaves NEW DORK locked. Unlocked is assigned either way.
            Unlocked = stage.name.Equals("WALLYTOWN DC", System.StringComparison.OrdinalIgnoreCase) && stage.TopScore > 3000;
        }
        else if (name.Equals("FOLLYWOOD", System.StringComparison.OrdinalIgnoreCase)) {
            Unlocked = stage.name.Equals("NEW DORK", System.StringComparison.OrdinalIgnoreCase) && stage.TopScore > 5000;
        }
    }

    static private Stage CreateFromJson(string json)
    {
        return JsonUtility.FromJson<Stage> (json);
    }
}
