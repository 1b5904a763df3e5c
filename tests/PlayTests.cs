using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
    [Fact] // Job 1: Intro
    public void IntroPanOpensLevelScene()
    {
        Assert.Equal(new[] { "IntroScene" }, Host.LoadedScenes.Where(s => s != "").ToArray());
        Run("down 540 900", "move 540 1000");
        Assert.Contains("LevelScene", Host.LoadedScenes);
        Assert.DoesNotContain("IntroScene", Host.LoadedScenes);
    }
}
