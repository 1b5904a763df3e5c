/*
 * Holds one stage's two enemy entries; All reads and parses the Enemies JSON resource on every
 * call, and Current indexes that array by the session's stage number.
 */
using UnityEngine;

[System.Serializable]
public class StageEnemies
{
    public StageEnemy enemy1;
    public StageEnemy enemy2;


    public static StageEnemies[] All()
    {
        TextAsset enemies = Resources.Load<TextAsset>("Enemies");

        return JsonHelper<StageEnemies>.getJsonArray(enemies.text);
    }

    public static StageEnemies Current()
    {
        // Get all the current stage model files

        return StageEnemies.All()[Singleton<PlayerSession>.Instance.Info.stage];
    }
}
