/*
 * Checks that player data, stage scores and unlocked skins come back after a restart, and that
 * loading a save of another type throws and leaves the session as it was. It also checks the sound
 * kit's volumes and music start, how a looped sound is shared between objects, the frame-time
 * overlay, exact-type event dispatch and the enemy sets for each stage. Each test runs on a fresh
 * profile and reaches game state through Info, Stages and ShopItems. Game output is read back
 * through Log(). Persistence tests write values first, then quit or pause, and then call Restart
 * so the game reloads from the same device folder.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using BRIREVAN.Events;
using UnityEngine;
using Xunit;

public class DataTests : GameTest
{
    [Fact]
    public void PlayerStagesAndSkinsSurviveARestart()
    {
        Info.playerName = "Ann";
        Info.CurrencyTotal = 120;
        Info.canSpin = false;
        // TopScore is written here but top_score is read back after the reload, so the test
        // expects both names to hold the same persisted value.
        Stages.All()[0].TopScore = 700;
        ShopItems.All()[2].Unlocked = true;
        // The quit and Restart reload the game from the same device folder, so the asserts below
        // read values that were stored, not the ones still in memory.
        Run("quit");
        Restart();
        Assert.Equal("Ann", Info.playerName);
        Assert.Equal(120, Info.CurrencyTotal);
        Assert.False(Info.canSpin);
        Assert.Equal(700, Stages.All()[0].top_score);
        Assert.True(ShopItems.All()[2].Unlocked);
        Info.CurrencyTotal = 7;
        // A pause without a quit must also store the profile: the 7 set after the first restart is
        // expected back after the second.
        Host.Pause(true);
        Restart();
        Assert.Equal(7, Info.CurrencyTotal);
    }

    [Fact] // a save holding another type is refused
    public void RestoreRefusesASaveOfAnotherType()
    {
        PlayerInfo before = Info;
        // Overwrites the player save with a well-formed BinaryFormatter stream of a stage array,
        // so Restore has to fail on the stored type and not on damaged bytes.
        using (FileStream file = File.Create(PlayerInfo.FilePath())) { new BinaryFormatter().Serialize(file, Stages.All()); }
        Assert.Throws<SerializationException>(() => Singleton<PlayerSession>.Instance.Restore());
        // After the refused restore, the session still holds the very same PlayerInfo object.
        Assert.Same(before, Info);
    }

    [Fact]
    public void SoundsPlayAtTheSessionVolumeAndMusicStartsOnce()
    {
        Info.soundVolume = 0.5f;
        OpenMenu();
        Run("click MenuCanvas OnClickExchange", "click ExchangeCanvas OnClickTier1", "click ExchangeCanvas OnClickBack",
            "click WardrobeCanvas OnClickBack", "wait 0.2");
        string log = Log();
        // Music plays at volume 1 while effects use the session's 0.5. The round trip through
        // exchange and wardrobe must log exactly one music start.
        Assert.Single(Regex.Matches(log, @"\[sound\] backgroundMusic \(volume 1, looped\)"));
        Assert.Contains("[sound] MenuClick (volume 0.5)", log);
        SoundKit.instance.backgroundSound.audioSource.Stop();
        // With the music stopped, the same round trip is expected to log exactly one new
        // backgroundMusic start: the track restarts once and is not doubled.
        Run("click MenuCanvas OnClickExchange", "click ExchangeCanvas OnClickBack", "click WardrobeCanvas OnClickBack", "wait 0.2");
        Assert.Single(Regex.Matches(Log(), @"\[sound\] backgroundMusic"));
        SoundManager.PlaySound("NoSuchClip");
        // A missing clip is reported in the log under its Resources path, and the test goes on
        // without an exception.
        Assert.Contains("Load Sound Error: Audio/GameSoundEffects/NoSuchClip", Log());
    }

    [Fact] // a looped sound is shared by objects with its clip and tag, and handed on
    public void LoopedSoundIsSharedAndHandedOn()
    {
        // Two instances of the same skin prefab share one looped sound. Only the first gets an
        // AudioSource, and the source moves to a survivor when its holder is destroyed.
        GameObject prefab = Resources.Load<GameObject>("Skins/Alien");
        GameObject a = Object.Instantiate(prefab), b = Object.Instantiate(prefab);
        Run("wait 0.1");
        // A single EagleMode line for two objects shows that the loop started once.
        Assert.Single(Regex.Matches(Log(), "EagleMode"));
        Assert.Null(b.GetComponent<AudioSource>());
        Object.Destroy(a);
        Run("wait 0.1");
        Assert.NotNull(b.GetComponent<AudioSource>());
        GameObject c = Object.Instantiate(prefab);
        Run("wait 0.1");
        // A newcomer gets no source while b still holds the loop; it takes the source only after b
        // is destroyed.
        Assert.Null(c.GetComponent<AudioSource>());
        Object.Destroy(b);
        Run("wait 0.1");
        Assert.NotNull(c.GetComponent<AudioSource>());
    }

    [Fact]
    public void FpsOverlayShowsFrameTimeAndRate()
    {
        OpenMenu();
        Run("wait 2");
        // At 60 frames a second, 1000 / 60 = 16.67 ms, which is shown to one decimal next to the
        // rate.
        Assert.Contains("16.7 ms (60 fps)", Host.GuiLabels);
    }

    /// <summary>
    /// The counters are instance fields, and xUnit creates a new test-class instance for each test,
    /// so they start at zero here.
    /// </summary>
    class Ping : Event { }
    class SubPing : Ping { }
    int pings, subPings;
    void OnPing(Ping e) { pings++; }
    void OnSubPing(SubPing e) { subPings++; }

    [Fact]
    public void EventsGoOncePerDelegateToTheirExactType()
    {
        EventManager events = EventManager.Instance;
        events.AddListener<Ping>(OnPing);
        // The same delegate is added twice, yet it must still be called once per Raise.
        events.AddListener<Ping>(OnPing);
        events.AddListener<SubPing>(OnSubPing);
        events.Raise(new Ping());
        // A SubPing must reach only SubPing listeners and not the Ping listener of its base type,
        // so each counter ends at 1.
        events.Raise(new SubPing());
        Assert.Equal(1, pings);
        Assert.Equal(1, subPings);
        events.RemoveListener<Ping>(OnPing);
        // A second removal of an already removed delegate must not throw. After the removals,
        // neither Raise changes the counts.
        events.RemoveListener<Ping>(OnPing);
        events.RemoveListener<SubPing>(OnSubPing);
        events.Raise(new Ping());
        events.Raise(new SubPing());
        Assert.Equal(1, pings);
        Assert.Equal(1, subPings);
    }

    [Fact]
    public void EachStageHasItsEnemySet()
    {
        StageEnemies[] all = StageEnemies.All();
        // There must be one enemy set per stage, and every prefab a set names must load from
        // Resources/Skins.
        Assert.Equal(Stages.All().Length, all.Length);
        foreach (StageEnemies set in all) {
            Assert.NotNull(Resources.Load<GameObject>("Skins/" + set.enemy1.prefab));
            Assert.NotNull(Resources.Load<GameObject>("Skins/" + set.enemy2.prefab));
        }
        // Current() follows Info.stage, so stage 2 selects the third set.
        Info.stage = 2;
        Assert.Equal(all[2].enemy1.prefab, StageEnemies.Current().enemy1.prefab);
    }
}
