/*
 * Serializable record naming the prefab of one stage enemy.
 */
using System;

[Serializable]
public class StageEnemy
{
    public string prefab;
}
