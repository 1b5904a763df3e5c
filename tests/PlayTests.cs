/*
 * Plays runs through the host and checks gameplay. It covers the intro pan, the stage menu,
 * drawing platforms, bounces and their strength, scoring, the camera, power-ups and flight, coins,
 * reading Tiled sections, enemy spawning and contact, the boss, and how a run ends and what it
 * saves. The helpers read the player's rigidbody and animators, and they poll in 0.02 s steps
 * until a condition holds. They also drop power-ups from the item generator's prefab onto the
 * player and spawn skins with an enemy component chosen by type. Most tests call StartRun, which
 * leaves a touch held after drawing the first platform, so the next command is usually the
 * matching up.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Xml;
using BRIREVAN.Events;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayTests : GameTest
{
    static Rigidbody Body { get { return Player.GetComponent<Rigidbody>(); } }
    static GameObject[] Named(string name) { return Host.Objects.Where(g => g.name == name).ToArray(); }

    static void WaitUntil(Func<bool> condition)
    {
        // It waits at most 600 steps of 0.02 s, which is 12 s of game time. The final assert then
        // fails the test if the condition still does not hold.
        for (int i = 0; i < 600 && !condition(); i++) { Run("wait 0.02"); }
        Assert.True(condition());
    }

    /// <summary>
    /// Only the current state of animator layer 0 is checked.
    /// </summary>
    static bool Playing(string model, string state) { return Find(model).GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }
    static bool ModelIs(string state) { return Player.GetComponentInChildren<PlayerModel>().GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(state); }

    // Power-ups from the item generator's own prefab, dropped where the player is.
    static void Collect(int powerups)
    {
        // The item generator's own prefab is used, so collection goes through the same detection
        // as generated power-ups.
        var prefab = Find("ItemGenerator").GetComponent<ItemGenerator>().prefabPowerup;
        for (int i = 0; i < powerups; i++) {
            UnityEngine.Object.Instantiate(prefab, Player.transform.position, Quaternion.identity);
            Run("wait 0.05");
        }
    }

    static GameObject Spawn(string skin, TmxEnemy.TmxSkinType type, Vector3 at)
    {
        // Spawn loads the skin from Resources/Skins and then adds the enemy component for the
        // given type, so one prefab can be spawned as different kinds of enemy.
        var enemy = UnityEngine.Object.Instantiate((GameObject)Resources.Load("Skins/" + skin), at, Quaternion.identity);
        EnemyComponent.CreateComponent(enemy, type);
        return enemy;
    }

    [Fact]
    public void IntroPanOpensLevelScene()
    {
        // The down and move of the pan are enough to swap the intro for LevelScene, without the
        // wait that OpenMenu adds.
        Run("down 540 900", "move 540 1000");
        Assert.Contains("LevelScene", Host.LoadedScenes);
        Assert.DoesNotContain("IntroScene", Host.LoadedScenes);
    }

    [Fact]
    public void StageMenuShowsAPageAStageAndOpensOnTheStoredStage()
    {
        // Stage 2 is still locked on a fresh profile, so the menu opens on it with the unlock hint
        // and without a start area.
        Info.stage = 2;
        Info.skin = 9;
        OpenMenu();
        Assert.Contains("MenuScene", Host.LoadedScenes);
        Assert.Equal(new[] { "WALLYTOWN DC", "NEW DORK", "FOLLYWOOD" }, Texts("StageName"));
        Assert.Equal(new[] { "0", "0", "0" }, Texts("StageTopScore"));
        // Each page has its own background; the third stage uses the same sprite as the first.
        Assert.Equal(new[] { "Washington_Back", "NewYork_Back", "Washington_Back" }, Named("Background").Select(g => g.GetComponent<Image>().sprite.name));
        Assert.Equal("SCORE 5000 IN NEW DORK TO UNLOCK", TextOf("TextLocked"));
        Assert.Null(Find("StartSwipeArea"));
        Assert.Null(Find("ArrowPrompt"));
        Assert.True(Info.swipeToLastStage);
        Assert.Equal("AltLogo", Find("Logo").GetComponent<SVGImporter.SVGImage>().vectorGraphics.name);
        Assert.Contains("[sound] backgroundMusic", Log());
    }

    [Fact]
    public void PanInTheStartAreaStartsARunOnTheFirstPlatform()
    {
        StartRun();
        Assert.DoesNotContain("MenuScene", Host.LoadedScenes);
        Assert.NotNull(Find("Hud"));
        Assert.True(Find("PlatformCreator").GetComponent<PlatformCreator>().enabled);
        Assert.True(Find("ItemGenerator").GetComponent<ItemGenerator>().enabled);
        Assert.Equal(new Vector3(0, -1, 0), Find("Platform(Clone)").transform.position);
        Assert.Equal(0, Info.stage);
        // The chosen skin is instantiated as a child of the player.
        Assert.Equal(Player.transform, Find("Skin0(Clone)").transform.parent);
    }

    [Fact]
    public void ALockedStageStartsNothing()
    {
        // Stage 1 is locked, so the same start pan leaves the menu up and creates no platform.
        Info.stage = 1;
        OpenMenu();
        Run("down 540 768", "move 650 768", "move 800 768");
        Assert.Contains("MenuScene", Host.LoadedScenes);
        Assert.Null(Find("Hud"));
        Assert.Empty(Named("Platform(Clone)"));
    }

    [Fact]
    public void AStrokeGrowsAPlatformAlongItAndANewStrokeRemovesAnUnbouncedOne()
    {
        StartRun();
        // The up ends the first stroke. The new stroke runs from the left edge to the right and
        // replaces the first platform, which was never bounced on.
        Run("up 800 768", "down 0 1000", "move 540 1250", "move 1080 1500");
        var platform = Assert.Single(Named("Platform(Clone)"));
        // Compared as strings, so the match holds at the precision that Vector3.ToString prints.
        Assert.Equal(new Vector3(-2.8125f, 0.2083f, 0).ToString(), platform.transform.position.ToString());
        // The platform has 15 bricks along the stroke, turned to about 294.8 degrees.
        Assert.Equal(15, platform.transform.childCount);
        Assert.Equal(294.8f, platform.transform.eulerAngles.z, 1);
    }

    [Fact]
    public void ALandingIsHeldThenThrownAlongTheNormalAndTheNextSectionLoads()
    {
        StartRun();
        Run("up 800 768");
        // On landing, the body is held kinematic with zero velocity.
        WaitUntil(() => Body.isKinematic);
        Assert.Equal(Vector3.zero, Body.velocity);
        Assert.Matches(@"\[sound\] (Great|Amazing|Tremendous)", Log());
        Assert.True(Player.GetComponent<PlayerComponent>().flyingTrailFx.isPlaying);
        float heldAt = Time.time;
        WaitUntil(() => !Body.isKinematic);
        // The player is held for about 0.175 s and then thrown upward at about 29 units/s.
        Assert.Equal(0.175f, Time.time - heldAt, 1);
        Assert.Equal(29, Body.velocity.y, 0);
        // The jump makes the next section load, placing one light enemy above y 40.
        var enemy = Assert.Single(Named("EnemyLight(Clone)"));
        Assert.True(enemy.transform.position.y > 40);
        Assert.Contains("JumpBreakPlatform", Log());
        Run("wait 3.5");
        // After 3.5 s the bounced platform has been removed.
        Assert.Empty(Named("Platform(Clone)"));
    }

    [Fact]
    public void MoreBricksBounceLessAndOnlyThreeOrFewerSuperBounce()
    {
        OpenMenu();
        // This long stroke builds five bricks. The throw is weaker than the one-brick first
        // platform's (25 against 29), with no praise sound and no trail.
        Run("down 540 768", "move 980 768", "move 990 768", "up 990 768");
        Assert.Equal(5, Find("Platform(Clone)").transform.childCount);
        WaitUntil(() => Body.isKinematic);
        WaitUntil(() => !Body.isKinematic);
        Assert.Equal(25, Body.velocity.y, 0);
        Assert.False(Player.GetComponent<PlayerComponent>().flyingTrailFx.isPlaying);
        Assert.DoesNotMatch(@"Great|Amazing|Tremendous", Log());
    }

    [Fact]
    public void ATouchEndThrowsThePlayerTowardThePlatformOnlyWhenItHasBricks()
    {
        OpenMenu();
        // A 60-pixel stroke makes no bricks, so its up leaves the player still. The second stroke
        // does make bricks and throws the player.
        Run("down 540 768", "move 600 768", "up 600 768");
        Assert.Equal(Vector3.zero, Body.velocity);
        Run("down 700 768", "move 900 768", "up 900 768");
        // The throw goes toward the platform: 10 up, with a small part along x.
        Assert.Equal(new Vector3(0.8333f, 10, 0).ToString(), Body.velocity.ToString());
        Assert.True(ModelIs("Land"));
    }

    [Fact]
    public void TheScoreIsTenTimesTheHighestHeight()
    {
        StartRun();
        Run("up 800 768");
        float highest = Player.transform.position.y;
        // Eighty frames of about 1/60 s track the peak. The player must be past it and falling
        // before the score is compared.
        for (int i = 0; i < 80; i++) {
            Run("wait 0.0167");
            highest = Mathf.Max(highest, Player.transform.position.y);
        }
        Assert.True(Player.transform.position.y < highest);
        // The score is ten times the peak, truncated. For example, a peak of 12.34 shows 123.
        Assert.Equal(((int)(highest * 10)).ToString(), TextOf("Score"));
    }

    [Fact]
    public void TheCameraRisesWithTheBouncingPlayerOnlyAndAFallBelowItEndsTheRun()
    {
        StartRun();
        Run("up 800 768");
        float highest = 0;
        // The loop steps until the log shows the death. At every step the camera must sit at x 0
        // and at the highest height reached so far.
        for (int i = 0; i < 600 && !Log().Contains("player death"); i++) {
            Run("wait 0.02");
            highest = Mathf.Max(highest, Player.transform.position.y);
            Assert.Equal(new Vector3(0, highest, 0).ToString(), Camera.main.transform.position.ToString());
        }
        // One more step lets GameOverScene load.
        Run("wait 0.02");
        Assert.True(highest > 10);
        Assert.Contains("GameOverScene", Host.LoadedScenes);
    }

    [Fact]
    public void PowerupsFillTheSliderAndTheFifthStartsFlying()
    {
        StartRun();
        // The section loader is switched off so that no enemy interferes.
        Find("SectionLoader").SetActive(false);
        // The player is thrown up by hand until a generated power-up appears above y 5, which
        // shows the generator is running.
        Body.velocity = new Vector3(0, 30, 0);
        WaitUntil(() => Named("Powerup(Clone)").Any(p => p.transform.position.y > 5));
        Collect(1);
        // One power-up fills one slider step and opens its tutorial.
        Assert.Equal(1, Find("JumpingSlider").GetComponent<Slider>().value);
        Assert.Contains("TutorialPowerupScene", Host.LoadedScenes);
        Collect(4);
        // After five power-ups, the jumping slider is either gone or empty, and flight is on.
        Assert.Equal(0, Find("JumpingSlider")?.GetComponent<Slider>().value ?? 0);
        Assert.True(Player.GetComponent<FlightMode>().enabled);
        Assert.Contains("TutorialEagleModeScene", Host.LoadedScenes);
        Assert.Contains("EagleCollect", Log());
    }

    [Fact]
    public void ACoinIsCountedNotPoweredUp()
    {
        StartRun();
        var coin = Find("ItemGenerator").GetComponent<ItemGenerator>().prefabCoin;
        UnityEngine.Object.Instantiate(coin, Player.transform.position, Quaternion.identity);
        Run("wait 0.05");
        // A coin goes to the coin count, not to the power-up slider, and it is removed.
        Assert.Equal(1, Player.GetComponent<ItemDetector>().GetCoinCount());
        Assert.Equal(0, Find("JumpingSlider").GetComponent<Slider>().value);
        Assert.Empty(Named("Coin(Clone)"));
    }

    [Fact]
    public void FlightRisesForSevenSecondsTowardTheTouchThenJumpsAgain()
    {
        StartRun();
        Find("SectionLoader").SetActive(false); // no enemy ends this flight early
        Run("up 800 768", "wait 1");
        Collect(5);
        Assert.True(Playing("Wing_Left", "Fly"));
        Assert.True(Player.GetComponent<PlayerComponent>().flyingAuraFx.isPlaying);
        Assert.False(Find("PlatformCreator").GetComponent<PlatformCreator>().enabled);
        // Flight starts with 7 s on its slider, and drawing platforms is switched off during it.
        Assert.Equal(7, Find("FlyingSlider").GetComponent<Slider>().value, 0);
        Run("down 1000 960", "move 1000 960");
        // While the touch is held, the player rises at 10 and moves right, toward the touch right
        // of centre.
        Assert.Equal(10, Body.velocity.y);
        Assert.True(Body.velocity.x > 0);
        Run("wait 1.3");
        // Coins appear during flight.
        Assert.NotEmpty(Named("Coin(Clone)"));
        // The release and the final wait come 1.3 + 5.8 = 7.1 s after the touch, past the 7 s of
        // flight. Jumping and drawing must then be back.
        Run("up 1000 960", "wait 5.8");
        Assert.False(Player.GetComponent<FlightMode>().enabled);
        Assert.True(Playing("Wing_Left", "CloseWing"));
        Assert.NotNull(Find("JumpingSlider"));
        Assert.True(Find("PlatformCreator").GetComponent<PlatformCreator>().enabled);
    }

    [Fact]
    public void AnEnemyHitEndsFlightEarly()
    {
        StartRun();
        Run("up 800 768", "wait 1");
        Collect(5);
        // An enemy 0.8 above the flying player.
        Spawn("EnemyLight", TmxEnemy.TmxSkinType.TYPE1, Player.transform.position + new Vector3(0, 0.8f, 0));
        Run("wait 0.1");
        Assert.False(Player.GetComponent<FlightMode>().enabled);
        Assert.True(ModelIs("Hit"));
    }

    [Fact]
    public void ATiledSectionIsReadCentredFlippedAndScaledToTheCameraWidth()
    {
        StartRun();
        // The section is read from its map asset without spawning anything.
        TmxSection section = TmxSectionReader.LoadSection(Resources.Load<TextAsset>("Sections/Medium1"));
        // One map unit is 5.625 / 100 world units, so the map's 20 units give a height of 1.125.
        float unit = 5.625f / 100;
        Assert.Equal(20 * unit, section.Height, 3);
        TmxEnemy alien = section.Enemies[0];
        Assert.Equal(TmxEnemy.EnemyType.PATH, alien.enemyType);
        Assert.Equal(TmxEnemy.TmxSkinType.TYPE3, alien.skinType);
        Assert.Equal(3, alien.speed);
        // x is scaled and shifted left by half of 5.625, and y is measured down from the map's
        // top. For example, x 15 gives 15 × 0.05625 − 2.8125 = −1.96875, and y 10 gives (20 − 10)
        // × 0.05625 = 0.5625.
        Assert.Equal(new Vector2(15 * unit - 2.8125f, (20 - 10) * unit).ToString(), alien.position.ToString());
        Assert.Equal(new Vector2(85 * unit - 2.8125f, (20 - 10) * unit).ToString(), alien.path.Points[1].ToString());
        // The second enemy has no path.
        Assert.Null(section.Enemies[1].path);
    }

    [Fact] // a map's object groups all count, and its decimals are dots whatever the device's locale
    public void EveryObjectGroupIsReadAndDecimalsAreDotsOnACommaLocale()
    {
        StartRun();
        CultureInfo locale = CultureInfo.CurrentCulture;
        // The de-DE culture uses a comma as its decimal separator, so reading the map's dotted
        // numbers, such as speed 2.5, has to ignore the current culture.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try {
            TmxSection section = TmxSectionReader.LoadSection(Resources.Load<TextAsset>("Sections/TwoGroups"));
            float unit = 5.625f / 100;
            Assert.Equal(2, section.Enemies.Count);
            Assert.Equal(2.5f, section.Enemies[0].speed);
            Assert.Equal(new Vector2(15.5f * unit - 2.8125f, (20 - 10) * unit).ToString(), section.Enemies[0].position.ToString());
            Assert.Equal(new Vector2(85 * unit - 2.8125f, (20 - 10.5f) * unit).ToString(), section.Enemies[0].path.Points[1].ToString());
            Assert.Equal(new Vector2(65 * unit - 2.8125f, (20 - 17) * unit).ToString(), section.Enemies[1].position.ToString());
        } finally {
            // The culture is restored in finally, so a failed assert does not leave other tests on
            // the comma locale.
            CultureInfo.CurrentCulture = locale;
        }
    }

    [Fact]
    public void APathBeforeAnyEnemyIsSkipped()
    {
        var doc = new XmlDocument();
        // The Path object comes first, when there is no enemy for it to attach to, and the one
        // enemy after it must still be read.
        doc.LoadXml("<objectgroup><object name='Path' x='0' y='0'><polyline points='0,0'/></object>" +
            "<object name='E' x='0' y='0' width='2' height='2'><properties><property name='EnemyType' value='1'/>" +
            "<property name='SkinType' value='1'/><property name='Speed' value='0'/></properties></object></objectgroup>");
        StartRun();
        // Height is set directly, because Parse is called here without LoadSection.
        var section = new TmxSection { Height = 1 };
        section.Parse(doc.DocumentElement);
        Assert.Single(section.Enemies);
    }

    [Fact]
    public void SpawnedEnemiesMoveAsTheirSectionSaysAndLeaveBelowTheScreen()
    {
        StartRun();
        Run("wait 0.1");
        var loader = Find("SectionLoader").GetComponent<SectionLoader>();
        // The only very easy section is Hard1, so the spawned enemies are known in advance.
        loader.veryEasySections = new[] { Resources.Load<TextAsset>("Sections/Hard1") };
        // A jump event raised by hand triggers a section load.
        EventManager.Instance.Raise(new JumpEvent(10, 30));
        // The section is expected to yield two falling enemies and one alien that follows a path.
        Assert.Equal(2, Host.Objects.Count(g => g.GetComponent<Falling>() != null));
        var alien = Assert.Single(Host.Objects, g => g.GetComponent<FollowPath>() != null);
        Assert.IsType<AlienComponent>(alien.GetComponent<EnemyComponent>());
        Assert.All(Host.Objects.Where(g => g.CompareTag("Enemy")), g => Assert.NotNull(g.GetComponent<BottomBoundings>()));
        Vector3 start = alien.transform.position;
        Run("wait 0.5");
        Assert.NotEqual(start, alien.transform.position);
        // Moved far below the screen, the alien must be destroyed within 1.1 s.
        alien.transform.position = new Vector3(0, -20, 0);
        Run("wait 1.1");
        // A destroyed Unity object tests false, so this yields null only once it is gone.
        Assert.Null(alien ? alien : null);
    }

    [Fact]
    public void TheThirdStageNeverDrawsVeryEasySections()
    {
        Stage[] stages = Stages.All();
        stages[2].unlocked = true;
        Stages.Save(stages);
        Info.stage = 2;
        OpenMenu();
        var loader = Find("SectionLoader").GetComponent<SectionLoader>();
        // The lists are swapped so that a very easy draw on stage 3 would spawn the boss, and a
        // boss draw would spawn an easy section.
        loader.veryEasySections = loader.stage3BossSections;
        loader.stage3BossSections = new[] { Resources.Load<TextAsset>("Sections/Easy1") };
        Run("down 540 768", "move 650 768", "wait 0.1");
        // Ten jump events are raised at heights from 100 to 1000.
        for (int i = 1; i <= 10; i++) { EventManager.Instance.Raise(new JumpEvent(10, 100 * i)); }
        Assert.Empty(Named("Boss(Clone)"));
        // At least 20 enemies show that sections were loaded.
        Assert.True(Host.Objects.Count(g => g.CompareTag("Enemy")) >= 20);
    }

    [Fact]
    public void EnemyContactHitsBouncesKillsOrAbducts()
    {
        StartRun();
        Run("up 800 768", "wait 0.2");
        // An enemy above the rising player hits it.
        Spawn("EnemyLight", TmxEnemy.TmxSkinType.TYPE1, Player.transform.position + new Vector3(0, 0.8f, 0));
        Run("wait 0.05");
        Assert.True(ModelIs("Hit"));

        // Falling onto a dark enemy below bounces the player up, faster than 9.
        Body.velocity = new Vector3(0, -2, 0);
        Spawn("EnemyDark", TmxEnemy.TmxSkinType.TYPE2, Player.transform.position + new Vector3(0, -0.8f, 0));
        Run("wait 0.02");
        Assert.True(ModelIs("Land"));
        Assert.True(Body.velocity.y > 9);

        // An alien beside the player abducts it. After 1.1 s the player is inactive or gone and
        // the run is over.
        Spawn("Alien", TmxEnemy.TmxSkinType.TYPE3, Player.transform.position + new Vector3(0.5f, 0, 0));
        Run("wait 0.02");
        Assert.True(ModelIs("Abduction"));
        Run("wait 1.1");
        // The player may already be destroyed, so the Unity truth test guards the activeSelf read.
        Assert.False(Player ? Player.activeSelf : false);
        Assert.Contains("GameOverScene", Host.LoadedScenes);
    }

    [Fact]
    public void ABossHitExplodesAndDropsThePlayerThroughWithTheCandidatesTutorial()
    {
        StartRun();
        Spawn("Boss", TmxEnemy.TmxSkinType.BOSS, Player.transform.position + new Vector3(1.2f, 0, 0));
        Run("wait 0.2");
        Assert.True(ModelIs("HitCandidate"));
        // Touching the boss switches off collisions, so the player falls through and ends below y
        // −5.
        Assert.False(Body.detectCollisions);
        Assert.True(Info.tutorialCandidatesShown);
        Assert.Contains("TutorialCandidatesScene", Host.LoadedScenes);
        Assert.Contains("CandidateExplosion", Log());
        Run("wait 0.5");
        Assert.True(Player.transform.position.y < -5);
    }

    [Fact]
    public void FallingOutEndsTheRunKeepsTheTopScoreAndUnlocksTheNextStage()
    {
        Info.playerName = "Ann";
        // The player is named and signed up so that the run's top score can be saved to the
        // server.
        ParseService.SignUp();
        StartRun();
        Run("up 800 768");
        var coin = Find("ItemGenerator").GetComponent<ItemGenerator>().prefabCoin;
        UnityEngine.Object.Instantiate(coin, Player.transform.position, Quaternion.identity);
        Run("wait 0.05");
        // At a height of 300.1, the tenfold score is 3001, just above the 3000 needed to unlock
        // the second stage.
        Player.transform.position = new Vector3(0, 300.1f, 0);
        Run("wait 0.05");
        // The player is then dropped below the camera to end the run.
        Player.transform.position = new Vector3(2, -20, 0);
        // After two waits, exactly one death line must be in the log.
        Run("wait 2.1", "wait 2");
        Assert.Single(Log().Split('\n'), l => l.Contains("player death"));
        Assert.Contains("GameOverScene", Host.LoadedScenes);
        Assert.Null(Find("Hud"));
        Assert.False(Find("PlatformCreator").GetComponent<PlatformCreator>().enabled);
        Stage[] stages = Stages.All();
        Assert.Equal(Find("LevelManager").GetComponent<LevelManager>().Score, stages[0].TopScore);
        Assert.True(stages[0].TopScore > 3000);
        Assert.True(stages[1].Unlocked);
        // The single coin collected earlier adds 1 to the currency.
        Assert.Equal(1, Info.CurrencyTotal);
        var row = Assert.Single(Parse.ParseObject.GetQuery(stages[0].LeaderBoardName()).FindAsync().Result);
        Assert.Equal(stages[0].TopScore, row.Get<int>("score"));
        Assert.Equal("Ann", row.Get<string>("playername"));
    }

    [Fact]
    public void StagesUnlockOnlyStrictlyAboveTheirThresholds()
    {
        StartRun();
        // The second stage unlocks above 3000 and the third above 5000. A score equal to the
        // threshold is not enough.
        Stages.All()[0].TopScore = 3000;
        Assert.False(Stages.All()[1].Unlocked);
        Stages.All()[0].TopScore = 3001;
        Assert.True(Stages.All()[1].Unlocked);
        Stages.All()[1].TopScore = 5000;
        Assert.False(Stages.All()[2].Unlocked);
        Stages.All()[1].TopScore = 5001;
        Assert.True(Stages.All()[2].Unlocked);
    }
}
