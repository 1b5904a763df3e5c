// The host's part of the example: what the Unity editor's scenes and prefabs hold, built in code.
// Only layout and Inspector values live here; every rule is the game's own.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Prefab templates that MakePrefabs fills and that the scene builders below wire into scene
    /// components.
    /// </summary>
    static GameObject platformPrefab, powerupPrefab, coinPrefab, fxPrefab, wingsPrefab, menuPagePrefab, scorePagePrefab, wardrobePagePrefab;

    /// <summary>
    /// Parenting uses worldPositionStays false, so position and scale set afterwards are local to
    /// the parent.
    /// </summary>
    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name, components);
        if (parent != null) { g.transform.SetParent(parent, false); }
        return g;
    }

    /// <summary>
    /// Always adds a RectTransform ahead of the given components; x and y are local offsets within
    /// the parent, and width and height become its sizeDelta.
    /// </summary>
    static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] components)
    {
        var g = Obj(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());
        g.transform.localPosition = new Vector3(x, y, 0);
        g.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
        return g;
    }

    /// <summary>
    /// Every label is 600 by 100 at its parent's origin; its text defaults to empty.
    /// </summary>
    static Text Label(string name, Transform parent, string text = "")
    {
        var t = Ui(name, parent, 0, 0, 600, 100, typeof(Text)).GetComponent<Text>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Adds a label whose CurrencyTotalComponent writes into that same label's Text.
    /// </summary>
    static void Currency(Transform parent)
    {
        Text text = Label("Currency", parent);
        text.gameObject.AddComponent<CurrencyTotalComponent>().textCurrency = text;
    }

    /// <summary>
    /// A root canvas placed at the screen centre and sized to the full screen, for example at 540,
    /// 960 for a 1080 by 1920 screen.
    /// </summary>
    static GameObject Canvas(string name, params Type[] components)
    {
        return Ui(name, null, Screen.width / 2f, Screen.height / 2f, Screen.width, Screen.height, new[] { typeof(Canvas) }.Concat(components).ToArray());
    }

    /// <summary>
    /// A BoxCollider's default size is one unit, so scale is also the collider's size in world
    /// units; layer numbers are the ones named in Register.
    /// </summary>
    static GameObject Box(string name, Transform parent, Vector3 position, Vector3 scale, int layer = 0)
    {
        var g = Obj(name, parent, typeof(BoxCollider));
        g.transform.localPosition = position;
        g.transform.localScale = scale;
        g.layer = layer;
        return g;
    }

    // A pager over a scroll view whose content holds the pages.
    static T Pager<T>(Transform parent) where T : Component
    {
        // Both the scroll view and its content are screen sized; callers still set the pager's
        // scrollRect field themselves.
        var pager = Ui("Pager", parent, 0, 0, Screen.width, Screen.height, typeof(ScrollRect), typeof(T));
        pager.GetComponent<ScrollRect>().content = Ui("Content", pager.transform, 0, 0, Screen.width, Screen.height).GetComponent<RectTransform>();
        return pager.GetComponent<T>();
    }

    public static void Register()
    {
        // Numbers 8, 9 and 10 match the layer arguments given to Box and to the platform prefab
        // below.
        Host.SetLayer(0, "Default");
        Host.SetLayer(8, "Player");
        Host.SetLayer(9, "Platform");
        Host.SetLayer(10, "Wall");
        // Scene builders read the prefab fields that MakePrefabs fills.
        Host.MakePrefabs(MakePrefabs);
        // Each scene name maps to the builder the host uses for that scene; IntroScene is the one
        // Commands.Start loads.
        Host.RegisterScene("IntroScene", () => Canvas("IntroCanvas", typeof(IntroUIManager)));
        Host.RegisterScene("LevelScene", LevelScene);
        Host.RegisterScene("MenuScene", MenuScene);
        Host.RegisterScene("SettingsScene", SettingsScene);
        Host.RegisterScene("UserNameScene", UserNameScene);
        Host.RegisterScene("LeaderboardScene", LeaderboardScene);
        Host.RegisterScene("WardrobeScene", WardrobeScene);
        Host.RegisterScene("ExchangeScene", ExchangeScene);
        Host.RegisterScene("SpinnerScene", SpinnerScene);
        Host.RegisterScene("GameOverScene", () => Label("GameOver", Canvas("GameOverCanvas").transform, "GAME OVER"));
        // The three tutorial scenes register with builders that create nothing.
        foreach (var tutorial in new[] { "TutorialPowerupScene", "TutorialEagleModeScene", "TutorialCandidatesScene" }) {
            Host.RegisterScene(tutorial, () => { });
        }
    }

    static void MakePrefabs()
    {
        // One particle object serves as every effect prefab in the wiring below.
        fxPrefab = Obj("Fx", null, typeof(ParticleSystem));
        // Builds three brick variants, Brick1 to Brick3. Each is a 0.7 by 0.35 by 0.35 box on
        // layer 9 with its own kinematic Rigidbody, so each brick receives its own collisions for
        // Brick to pass on to its Platform.
        var bricks = Enumerable.Range(1, 3).Select(i => {
            var brick = Box("Brick" + i, null, Vector3.zero, new Vector3(0.7f, 0.35f, 0.35f), 9);
            brick.AddComponent<Rigidbody>().isKinematic = true;
            brick.AddComponent<Renderer>();
            brick.AddComponent<Brick>();
            return brick;
        }).ToArray();
        // The platform is tagged and layered Platform and gets the brick array, plus the shared
        // effect for all four of its effect fields.
        platformPrefab = Obj("Platform", null, typeof(Platform));
        platformPrefab.tag = "Platform";
        platformPrefab.layer = 9;
        var platform = platformPrefab.GetComponent<Platform>();
        platform.prefab = bricks;
        platform.bounceXSFxPrefab = platform.bounceSFxPrefab = platform.bounceMFxPrefab = platform.breakFxPrefab = fxPrefab;

        // Powerups and coins are trigger boxes with BottomBoundings; only the coin carries a tag.
        powerupPrefab = Box("Powerup", null, Vector3.zero, new Vector3(0.8f, 0.8f, 1));
        powerupPrefab.GetComponent<BoxCollider>().isTrigger = true;
        powerupPrefab.AddComponent<Powerup>();
        powerupPrefab.AddComponent<BottomBoundings>();
        coinPrefab = Box("Coin", null, Vector3.zero, new Vector3(0.6f, 0.6f, 1));
        coinPrefab.tag = "Coin";
        coinPrefab.GetComponent<BoxCollider>().isTrigger = true;
        coinPrefab.AddComponent<BottomBoundings>();

        // Wings holds two animated children named Wing_Left and Wing_Right.
        wingsPrefab = Obj("Wings", null);
        Obj("Wing_Left", wingsPrefab.transform, typeof(Animator));
        Obj("Wing_Right", wingsPrefab.transform, typeof(Animator));

        // Registers ten skins under Skins/Skin0 to Skins/Skin9.
        for (int i = 0; i < 10; i++) { Host.RegisterAsset("Skins/Skin" + i, Obj("Skin" + i, null, typeof(Animator))); }
        // Each enemy is a box tagged Enemy with an Animator, registered under Skins/ plus its
        // name; the boss box is 2 by 2 and the others are 1 by 1.
        foreach (var name in new[] { "EnemyLight", "EnemyDark", "Alien", "Boss" }) {
            var enemy = Box(name, null, Vector3.zero, name == "Boss" ? new Vector3(2, 2, 1) : Vector3.one);
            enemy.tag = "Enemy";
            enemy.AddComponent<Animator>();
            Host.RegisterAsset("Skins/" + name, enemy);
            // Only the alien gets a looping sound, which is loaded from Resources.
            if (name == "Alien") {
                var sound = enemy.AddComponent<SoundEffectHandler>();
                sound.soundEffect = Resources.Load<AudioClip>("Audio/GameSoundEffects/EagleMode");
                sound.isLoopSound = true;
            }
        }

        // The menu page is a screen-sized rect with side lines at x -500 and 500, 10 wide and 1920
        // tall. Its background and foreground images are 1080 by 1920 and kept in proportion by
        // AspectRatioFitter.
        menuPagePrefab = Ui("MenuPage", null, 0, 0, Screen.width, Screen.height, typeof(MenuPage));
        var menuPage = menuPagePrefab.GetComponent<MenuPage>();
        menuPage.leftLine = Ui("LeftLine", menuPagePrefab.transform, -500, 0, 10, 1920, typeof(Image)).GetComponent<Image>();
        menuPage.rightLine = Ui("RightLine", menuPagePrefab.transform, 500, 0, 10, 1920, typeof(Image)).GetComponent<Image>();
        menuPage.imageBackground = Ui("Background", menuPagePrefab.transform, 0, 0, 1080, 1920, typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>();
        menuPage.imageForground = Ui("Foreground", menuPagePrefab.transform, 0, 0, 1080, 1920, typeof(Image), typeof(AspectRatioFitter)).GetComponent<Image>();
        menuPage.textName = Label("StageName", menuPagePrefab.transform);
        menuPage.textScore = Label("StageTopScore", menuPagePrefab.transform);

        // Score rows are 900 by 100 with position, name and score labels; the list's Scores
        // content starts 0 tall.
        var itemPrefab = Ui("ScoreListItem", null, 0, 0, 900, 100, typeof(ScoreListItem));
        var item = itemPrefab.GetComponent<ScoreListItem>();
        item.textPosition = Label("Position", itemPrefab.transform);
        item.textName = Label("PlayerName", itemPrefab.transform);
        item.textScore = Label("PlayerScore", itemPrefab.transform);
        scorePagePrefab = Ui("ScoreListPage", null, 0, 0, Screen.width, Screen.height, typeof(ScoreList));
        var list = scorePagePrefab.GetComponent<ScoreList>();
        list.listItemPrefab = itemPrefab;
        list.contentView = Ui("Scores", scorePagePrefab.transform, 0, 0, 900, 0).transform;
        list.textTitle = Label("Title", scorePagePrefab.transform);
        list.textRank = Label("Rank", scorePagePrefab.transform);
        list.textTopScore = Label("TopScore", scorePagePrefab.transform);
        list.textUsername = Label("Username", scorePagePrefab.transform);
        list.loadingIndicator = Ui("Loading", scorePagePrefab.transform, 0, 0, 100, 100);
        // The loading indicator starts inactive.
        list.loadingIndicator.SetActive(false);

        // The 600 by 800 wardrobe page matches the PageSize rect that WardrobeScene gives its
        // pager.
        wardrobePagePrefab = Ui("WardrobePage", null, 0, 0, 600, 800, typeof(Text));
        Label("Cost", wardrobePagePrefab.transform);
    }

    static void LevelScene()
    {
        // Tagged MainCamera so that Camera.main resolves to it.
        var camera = Obj("Main Camera", null, typeof(Camera), typeof(CameraFollow));
        camera.tag = "MainCamera";
        // The ground box spans y -5 to -4, and the player box, 1 tall at y -3.5, spans -4 to -3,
        // so the player starts resting on the ground's top.
        Box("Ground", null, new Vector3(0, -4.5f, 0), new Vector3(2, 1, 10)).AddComponent<GroundLaunchInput>();
        // Walls at x -3.3125 and 3.3125, one unit thick, leave inner faces at -2.8125 and 2.8125;
        // each is 100000 units tall.
        Box("WallLeft", null, new Vector3(-3.3125f, 0, 0), new Vector3(1, 100000, 10), 10);
        Box("WallRight", null, new Vector3(3.3125f, 0, 0), new Vector3(1, 100000, 10), 10);

        var player = Box("Player", null, new Vector3(0, -3.5f, 0), new Vector3(0.8f, 1, 1), 8);
        // The Player tag is what CameraFollow searches for in Start.
        player.tag = "Player";
        player.AddComponent<Rigidbody>();
        var component = player.AddComponent<PlayerComponent>();
        player.AddComponent<FlightMode>();
        player.AddComponent<ItemDetector>().collectFxPrefab = fxPrefab;
        player.AddComponent<BottomBoundings>();
        component.wingsPrefab = wingsPrefab;
        component.flyingTrailFx = Obj("FlyingTrail", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        component.flyingAuraFx = Obj("FlyingAura", player.transform, typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        var creator = Obj("PlatformCreator", null, typeof(PlatformCreator)).GetComponent<PlatformCreator>();
        creator.prefab = platformPrefab;
        // Creator and generator start disabled, and the level manager receives references to both.
        creator.enabled = false;
        var generator = Obj("ItemGenerator", null, typeof(ItemGenerator)).GetComponent<ItemGenerator>();
        generator.prefabPowerup = powerupPrefab;
        generator.prefabCoin = coinPrefab;
        generator.enabled = false;

        var loader = Obj("SectionLoader", null, typeof(SectionLoader)).GetComponent<SectionLoader>();
        // Each difficulty gets a one-element array loaded from Resources at Sections/ plus the
        // name.
        Func<string, TextAsset[]> sections = name => new[] { Resources.Load<TextAsset>("Sections/" + name) };
        loader.veryEasySections = sections("VeryEasy1");
        loader.easySections = sections("Easy1");
        loader.mediumSecions = sections("Medium1");
        loader.hardSections = sections("Hard1");
        loader.veryHardSections = sections("VeryHard1");
        // All three boss stages share the Boss1 section.
        loader.stage1BossSections = loader.stage2BossSections = loader.stage3BossSections = sections("Boss1");
        // Stage 1's curve is 0 at time 0, 0.3 at 0.8 and 1 at 1; the stage 2 and 3 curves go from
        // 0.2 and 0.4 at time 0 to 1 at time 1.
        loader.stage1Curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.8f, 0.3f), new Keyframe(1, 1));
        loader.stage2Curve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(1, 1));
        loader.stage3Curve = new AnimationCurve(new Keyframe(0, 0.4f), new Keyframe(1, 1));
        // The boss layer is a child of the camera, so it moves with it.
        loader.bossLayer = Obj("BossLayer", camera.transform);

        var hudObject = Canvas("Hud", typeof(Hud));
        var hud = hudObject.GetComponent<Hud>();
        hud.textScore = Label("Score", hudObject.transform);
        // Both HUD sliders share one position at y 800; the flying one starts hidden, and the
        // whole HUD starts inactive.
        hud.sliderJumping = Ui("JumpingSlider", hudObject.transform, 0, 800, 600, 50, typeof(Slider)).GetComponent<Slider>();
        hud.sliderFlying = Ui("FlyingSlider", hudObject.transform, 0, 800, 600, 50, typeof(Slider)).GetComponent<Slider>();
        hud.sliderFlying.gameObject.SetActive(false);
        hudObject.SetActive(false);

        // Hud and LevelManager hold references to each other, and both are set here.
        var manager = Obj("LevelManager", null, typeof(LevelManager)).GetComponent<LevelManager>();
        manager.platformCreator = creator;
        manager.itemGenerator = generator;
        manager.hud = hudObject;
        hud.levelManager = manager;
        Obj("FPSDisplay", null, typeof(FPSDisplay));
    }

    static void MenuScene()
    {
        var canvas = Canvas("MenuCanvas", typeof(MenuUIManager));
        var menu = canvas.GetComponent<MenuUIManager>();
        // The start swipe area is 1080 by 1000 at y -400.
        menu.rectStartSwipe = Ui("StartSwipeArea", canvas.transform, 0, -400, 1080, 1000).GetComponent<RectTransform>();
        // The menu pager is a screen-sized HorizontalPager whose page field is the menu page
        // prefab.
        menu.pager = Pager<HorizontalPager>(canvas.transform);
        menu.pager.scrollRect = menu.pager.GetComponent<ScrollRect>();
        menu.page = menuPagePrefab;
        menu.textLocked = Label("TextLocked", Ui("LockedPanel", canvas.transform, 0, 0, 800, 200).transform);
        menu.imageLogo = Ui("Logo", canvas.transform, 0, 700, 600, 200, typeof(SVGImporter.SVGImage)).GetComponent<SVGImporter.SVGImage>();
        menu.spriteAltLogo = new SVGImporter.SVGAsset { name = "AltLogo" };
        menu.arrowPrompt = Ui("ArrowPrompt", canvas.transform, 450, 0, 100, 100);
        Ui("MainButtons", canvas.transform, 0, -850, 1080, 150, typeof(MainButtonPanel));
        Currency(canvas.transform);
        var spinner = Ui("SpinnerButton", canvas.transform, 450, 850, 150, 150, typeof(SVGImporter.SVGImage), typeof(SpinnerButton)).GetComponent<SpinnerButton>();
        spinner.buttonImage = spinner.GetComponent<SVGImporter.SVGImage>();
        // Adds six segment assets, Segment0 to Segment5, and a badge at 50, 50 from the button's
        // centre with its own number label.
        spinner.segmentAssets = Enumerable.Range(0, 6).Select(i => new SVGImporter.SVGAsset { name = "Segment" + i }).ToArray();
        spinner.badge = Ui("Badge", spinner.transform, 50, 50, 50, 50, typeof(Badge)).GetComponent<Badge>();
        spinner.badge.textBadge = Label("BadgeNumber", spinner.badge.transform);
    }

    static void SettingsScene()
    {
        var canvas = Canvas("SettingsCanvas", typeof(SettingsUIManager));
        var settings = canvas.GetComponent<SettingsUIManager>();
        // The sound slider is at y 200 and the music slider at y 0.
        settings.sliderSound = Ui("SoundSlider", canvas.transform, 0, 200, 600, 50, typeof(Slider)).GetComponent<Slider>();
        settings.sliderMusic = Ui("MusicSlider", canvas.transform, 0, 0, 600, 50, typeof(Slider)).GetComponent<Slider>();
    }

    static void UserNameScene()
    {
        var canvas = Canvas("UserNameCanvas", typeof(UserNameUIManager));
        var form = canvas.GetComponent<UserNameUIManager>();
        // The inputs are named NameInput and EmailInput, which are the names the type command
        // finds.
        form.inputName = Ui("NameInput", canvas.transform, 0, 200, 600, 80, typeof(InputField)).GetComponent<InputField>();
        form.inputEmail = Ui("EmailInput", canvas.transform, 0, 0, 600, 80, typeof(InputField)).GetComponent<InputField>();
        form.textError = Label("Error", canvas.transform);
    }

    static void LeaderboardScene()
    {
        var canvas = Canvas("LeaderboardCanvas", typeof(LeaderboardUIManager));
        var board = canvas.GetComponent<LeaderboardUIManager>();
        board.pager = Pager<HorizontalPager>(canvas.transform);
        board.pager.scrollRect = board.pager.GetComponent<ScrollRect>();
        // Leaderboard pages use the score list page prefab.
        board.page = scorePagePrefab;
    }

    static void WardrobeScene()
    {
        var canvas = Canvas("WardrobeCanvas", typeof(WardrobeUIManager));
        var wardrobe = canvas.GetComponent<WardrobeUIManager>();
        wardrobe.page = wardrobePagePrefab;
        // The wardrobe uses a ContinuousPager with a 600 by 800 PageSize rect.
        wardrobe.pager = Pager<ContinuousPager>(canvas.transform);
        wardrobe.pager.scrollRect = wardrobe.pager.GetComponent<ScrollRect>();
        wardrobe.pager.pageSize = Ui("PageSize", canvas.transform, 0, 0, 600, 800).GetComponent<RectTransform>();
        Currency(canvas.transform);
    }

    static void ExchangeScene()
    {
        // The IAP service sits on the same canvas object as the exchange manager.
        var canvas = Canvas("ExchangeCanvas", typeof(ExchangeUIManager), typeof(IAPService));
        var exchange = canvas.GetComponent<ExchangeUIManager>();
        exchange.service = canvas.GetComponent<IAPService>();
        exchange.textTier1 = Label("Tier1Price", canvas.transform);
        exchange.textTier2 = Label("Tier2Price", canvas.transform);
        exchange.textTier3 = Label("Tier3Price", canvas.transform);
        Currency(canvas.transform);
    }

    static void SpinnerScene()
    {
        var canvas = Canvas("SpinnerCanvas", typeof(SpinnerUIManager));
        var manager = canvas.GetComponent<SpinnerUIManager>();
        manager.spinner = Ui("Wheel", canvas.transform, 0, 0, 800, 800, typeof(SpinnerComponent)).GetComponent<SpinnerComponent>();
        // The prize panel holds five 100 by 100 images at its origin and starts inactive.
        var panelObject = Ui("SpinnerPrizePanel", canvas.transform, 0, 0, 800, 600, typeof(SpinnerPrizePanel));
        var panel = manager.prizePanel = panelObject.GetComponent<SpinnerPrizePanel>();
        panel.textWonTitle = Label("WonTitle", panelObject.transform);
        panel.textPrize = Label("Prize", panelObject.transform);
        panel.imgSmallCoins = Ui("SmallCoins", panelObject.transform, 0, 0, 100, 100);
        panel.imgMediumCoins = Ui("MediumCoins", panelObject.transform, 0, 0, 100, 100);
        panel.imgLargeCoins = Ui("LargeCoins", panelObject.transform, 0, 0, 100, 100);
        panel.imgSkull = Ui("Skull", panelObject.transform, 0, 0, 100, 100);
        panel.imgFree = Ui("FreeSpin", panelObject.transform, 0, 0, 100, 100);
        panelObject.SetActive(false);
        Currency(canvas.transform);
    }
}
