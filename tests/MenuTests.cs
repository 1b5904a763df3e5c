/*
 * Drives the menu screens through host commands and checks what they show and store. The screens
 * covered are the leaderboard pages fed by the Parse server, cloud score saving, the settings
 * volumes, account sign-up, wardrobe purchases, the exchange store, the prize wheel and the main
 * buttons. The helpers at the top read the host's object list for active objects, texts and score
 * rows. Other helpers seed the server or the local stage data before the menu opens. Most tests
 * open the menu, issue clicks, drags and waits, and then read results after a wait so that async
 * callbacks have run.
 */
using System;
using System.Linq;
using Parse;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MenuTests : GameTest
{
    static bool Loaded(string scene) { return Host.LoadedScenes.Contains(scene); }
    static Slider SliderOf(string name) { return Find(name).GetComponent<Slider>(); }
    /// <summary>
    /// Only objects active in the hierarchy count, so a hidden object with the same name is
    /// ignored.
    /// </summary>
    static bool Shown(string name) { return Host.Objects.Any(g => g.name == name && g.activeInHierarchy); }

    // The score rows listed on the leaderboard pages, in the order they were added.
    static string[] Rows(Func<ScoreListItem, Text> field)
    {
        // List items without a parent are left out. Rows come in the order of the host's object
        // list, so rows from later pages are appended after earlier ones.
        return Host.Objects.Select(g => g.GetComponent<ScoreListItem>())
            .Where(i => i != null && i.transform.parent != null).Select(i => field(i).text).ToArray();
    }

    /// <summary>
    /// Writes a row straight to the stage's board on the server, using the given name for both
    /// playername and username. The SaveAsync task is not awaited.
    /// </summary>
    static void Score(Stage stage, string name, int score)
    {
        var row = new ParseObject(stage.LeaderBoardName());
        row["playername"] = name;
        row["score"] = score;
        row["username"] = name;
        row.SaveAsync();
    }

    /// <summary>
    /// Sets the stored top scores of the first scores.Length stages and saves the whole array; the
    /// remaining stages keep their values.
    /// </summary>
    static void SetTopScores(params int[] scores)
    {
        Stage[] stages = Stages.All();
        for (int i = 0; i < scores.Length; i++) { stages[i].top_score = scores[i]; }
        Stages.Save(stages);
    }

    [Fact]
    public void LeaderboardListsTheShownStagesScores()
    {
        SetTopScores(150);
        Stage[] stages = Stages.All();
        Score(stages[0], "Ann", 300);
        // A row whose name is undefined is expected to be missing from the listed rows below.
        Score(stages[0], "undefined", 50);
        Score(stages[0], "Bob", 100);
        Score(stages[0], "Cy", 200);
        Score(stages[1], "Dee", 70);
        Info.playerName = "Me";
        OpenMenu();
        Run("click MainButtons OnClickLeaderboard", "wait 0.1");
        Assert.Equal(new[] { "TOP 100 WALLYTOWN DC", "TOP 100 NEW DORK", "TOP 100 FOLLYWOOD" }, Texts("Title"));
        // Only the first stage was given a top score (150); the other two have none and show 0M.
        Assert.Equal(new[] { "150M", "0M", "0M" }, Texts("TopScore"));
        Assert.Equal(new[] { "Me", "Me", "Me" }, Texts("Username"));
        // Only the shown page's stage is fetched, sorted by score from high to low. The other
        // stage's row is absent until its page is shown.
        Assert.Equal(new[] { "Ann", "Cy", "Bob" }, Rows(i => i.textName));
        Assert.Equal(new[] { "300", "200", "100" }, Rows(i => i.textScore));
        Assert.Equal(new[] { "1", "2", "3" }, Rows(i => i.textPosition));
        // The expected ranks match counting listed scores at or above the player's: 300 and 200
        // give 2 here, and in the restart test the player's own 400 row gives 1.
        Assert.Equal("RANK 2", Texts("Rank")[0]);
        Assert.False(Shown("Loading"));
        // Dragging one page width left shows the second stage. Its row is appended after the first
        // page's rows, so rows from all visited pages stay listed.
        Run("drag Pager -1080", "wait 0.1");
        Assert.Equal(new[] { "Ann", "Cy", "Bob", "Dee" }, Rows(i => i.textName));
        Run("click LeaderboardCanvas OnClickBack");
        Assert.True(Loaded("LevelScene"));
    }

    [Fact] // the server's rows and the device's signed-in user outlive a restart
    public void ASavedRowIsListedAfterARestart()
    {
        Info.playerName = "Ann";
        // The player is signed up before the first top score is set, so that score can reach the
        // server.
        ParseService.SignUp();
        Stages.All()[0].TopScore = 300;
        Run("wait 0.1", "quit");
        Restart();
        // The higher score after the restart must update the existing row and not add one, so
        // exactly one row shows 400.
        Stages.All()[0].TopScore = 400;
        OpenMenu();
        Run("click MainButtons OnClickLeaderboard", "wait 0.1");
        Assert.Equal(new[] { "Ann" }, Rows(i => i.textName));
        Assert.Equal(new[] { "400" }, Rows(i => i.textScore));
        Assert.Equal("RANK 1", Texts("Rank")[0]);
    }

    [Fact] // a page fetches its scores once; a failed fetch hides the loading mark
    public void ScoresAreFetchedOnceAndAFailureHidesLoading()
    {
        // The first and third stages get a top score of 10, and the second stays at 0.
        SetTopScores(10, 0, 10);
        Score(Stages.All()[0], "Ann", 300);
        OpenMenu();
        Run("click MainButtons OnClickLeaderboard", "wait 0.1");
        // This row is added after the first page has loaded. Revisiting the page must not show it,
        // because each page queries only once.
        Score(Stages.All()[0], "Bob", 200);
        Run("drag Pager -1080", "wait 0.1", "drag Pager 1080", "wait 0.1");
        Assert.Equal(new[] { "Ann" }, Rows(i => i.textName));
        ParseServer.Reachable = false;
        // With the server unreachable, dragging two page widths further shows the third page,
        // whose fetch fails. The loading mark must still be hidden and the rows already listed
        // stay.
        Run("drag Pager -2160", "wait 0.1");
        Assert.False(Shown("Loading"));
        Assert.Equal(new[] { "Ann" }, Rows(i => i.textName));
    }

    [Fact] // SaveScore needs a named, signed-in player and updates that player's row
    public void SaveScoreNeedsANamedSignedInPlayerAndUpdatesItsRow()
    {
        // Reads every row on the first stage's board directly from the server.
        Func<ParseObject[]> rows = () => ParseObject.GetQuery(Stages.All()[0].LeaderBoardName()).FindAsync().Result.ToArray();
        Info.playerName = "Ann";
        Stages.All()[0].TopScore = 300;
        Run("wait 0.1");
        // A named player who is not signed in gets no row.
        Assert.Empty(rows());
        Info.playerName = "";
        ParseService.SignUp();
        Stages.All()[0].TopScore = 400;
        Run("wait 0.1");
        // A signed-in player with an empty name gets no row either.
        Assert.Empty(rows());
        Info.playerName = "Ann";
        Stages.All()[0].TopScore = 500;
        Run("wait 0.1");
        Stages.All()[0].TopScore = 800;
        Run("wait 0.1");
        // Two saves by the same player leave one row that holds the later score, 800.
        ParseObject row = Assert.Single(rows());
        Assert.Equal(800, row.Get<int>("score"));
        Assert.Equal("Ann", row.Get<string>("playername"));
        // The stage is flagged as saved to the cloud once the upload has gone through.
        Assert.True(Stages.All()[0].savedToCloud);
    }

    [Fact]
    public void SettingsKeepAndApplyTheVolumes()
    {
        OpenMenu();
        Run("click MainButtons OnClickSettings");
        // On a fresh profile the sound slider starts at full volume.
        Assert.Equal(1f, SliderOf("SoundSlider").normalizedValue);
        Run("slide SoundSlider 0.4", "slide MusicSlider 0.3");
        Assert.Equal(0.4f, Info.soundVolume, 3);
        // A slider change is applied to the live sound kit at once, not only stored in the
        // profile.
        Assert.Equal(0.4f, SoundKit.instance.soundEffectVolume, 3);
        Assert.Equal(0.3f, Info.musicVolume, 3);
        Assert.Equal(0.3f, SoundKit.instance.backgroundSound.audioSource.volume, 3);
        Run("click SettingsCanvas OnClickAccountDetails");
        // Account details opens UserNameScene on top of SettingsScene, which stays loaded.
        Assert.True(Loaded("SettingsScene") && Loaded("UserNameScene"));
        Run("click SettingsCanvas OnClickBack", "wait 0.2");
        Assert.True(Loaded("LevelScene") && !Loaded("SettingsScene"));
        Run("click MainButtons OnClickSettings");
        // Reopening settings reads the stored volumes back into the sliders.
        Assert.Equal(0.4f, SliderOf("SoundSlider").normalizedValue, 3);
        Assert.Equal(0.3f, SliderOf("MusicSlider").normalizedValue, 3);
    }

    [Fact] // the volumes are kept on the device and applied at the next start
    public void KeptVolumesApplyAfterARestart()
    {
        OpenMenu();
        Run("click MainButtons OnClickSettings", "slide SoundSlider 0.4", "slide MusicSlider 0.2", "quit");
        Restart();
        OpenMenu();
        // After the restart, the music starts at the stored 0.2 and not at full volume.
        Assert.Contains("[sound] backgroundMusic (volume 0.2, looped)", Log());
        Assert.Equal(0.4f, SoundKit.instance.soundEffectVolume, 3);
        Run("click MainButtons OnClickSettings");
        Assert.Equal(0.2f, SliderOf("MusicSlider").normalizedValue, 3);
    }

    [Fact]
    public void AccountFormSignsUpTheDeviceUser()
    {
        OpenMenu();
        Run("click MainButtons OnClickSettings", "click SettingsCanvas OnClickAccountDetails",
            "type NameInput Alice", "type EmailInput alice@example.com", "click UserNameCanvas OnClickSubmit", "wait 0.1");
        Assert.Equal("Alice", Info.playerName);
        Assert.Equal("alice@example.com", Info.playerEmail);
        // The account's username is the device identifier and not the typed name.
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser.Username);
        Assert.False(Loaded("UserNameScene"));
        // A successful submit unloads the form and returns to settings.
        Assert.True(Loaded("SettingsScene"));
    }

    [Fact] // an empty name is refused; a device that has signed up logs in
    public void AccountRefusesAnEmptyNameAndLogsInAgain()
    {
        OpenMenu();
        Run("click MainButtons OnClickSettings", "click SettingsCanvas OnClickAccountDetails",
            "type NameInput", "click UserNameCanvas OnClickSubmit", "wait 0.1");
        // An empty name shows the error, keeps the form open and signs no one up.
        Assert.Equal("PLEASE ENTER A NAME", TextOf("Error"));
        Assert.True(Loaded("UserNameScene"));
        Assert.False(Info.HasEnteredUsername());
        Assert.Null(ParseUser.CurrentUser);
        Run("type NameInput Bob", "click UserNameCanvas OnClickSubmit", "wait 0.1");
        ParseUser first = ParseUser.CurrentUser;
        // A second submit on a device that has already signed up yields a new current-user object
        // with the same device username.
        Run("click SettingsCanvas OnClickAccountDetails", "type NameInput Rob", "click UserNameCanvas OnClickSubmit", "wait 0.1");
        Assert.Equal("Rob", Info.playerName);
        Assert.NotSame(first, ParseUser.CurrentUser);
        Assert.Equal(SystemInfo.deviceUniqueIdentifier, ParseUser.CurrentUser.Username);
    }

    [Fact]
    public void WardrobeChoosesAndBuysSkins()
    {
        Info.CurrencyTotal = 300;
        OpenMenu();
        Run("click MainButtons OnClickWardrobe", "wait 0.5");
        // Four skins are listed, and the classic skin has an empty cost label.
        Assert.Equal(new[] { "CLASSIC", "RED", "BLUE", "GOLD" }, Texts("WardrobePage(Clone)"));
        Assert.Equal(new[] { "", "100", "250", "500" }, Texts("Cost"));
        // The centred page is shown at scale 1.25.
        Assert.Equal(1.25f, Find("WardrobePage(Clone)").transform.localScale.x, 2);
        // A 600-unit drag brings the second skin to the centre. Browsing alone leaves the chosen
        // skin at 0.
        Run("drag Pager -600", "wait 0.5");
        Assert.Equal(0, Info.skin);
        Run("click WardrobeCanvas OnClickBuy");
        // The purchase costs 100 of the 300, leaving 200. It selects skin 1 and its prefab path,
        // unlocks the item and clears its cost label.
        Assert.Equal(200, Info.CurrencyTotal);
        Assert.Equal(1, Info.skin);
        Assert.Equal("Skins/Skin1", Info.skinPrefab);
        Assert.True(ShopItems.All()[1].Unlocked);
        Assert.Equal("", Texts("Cost")[1]);
        Run("click WardrobeCanvas OnClickBack");
        Assert.True(Loaded("LevelScene"));
    }

    [Fact] // a locked skin is not bought without enough currency
    public void WardrobeRefusesAPurchaseWithoutEnoughCurrency()
    {
        Info.CurrencyTotal = 99;
        OpenMenu();
        // A total of 99 is one short of the second skin's cost of 100.
        Run("click MainButtons OnClickWardrobe", "drag Pager -600", "click WardrobeCanvas OnClickBuy");
        Assert.Equal(99, Info.CurrencyTotal);
        Assert.Equal(0, Info.skin);
        Assert.False(ShopItems.All()[1].Unlocked);
        Assert.Equal("100", Texts("Cost")[1]);
    }

    [Fact]
    public void ExchangeTiersGoToTheStoreWhichDeclines()
    {
        OpenMenu();
        Run("click MenuCanvas OnClickExchange");
        Assert.Equal(new[] { "USD 0.99", "USD 3.99", "USD 9.99" }, new[] { TextOf("Tier1Price"), TextOf("Tier2Price"), TextOf("Tier3Price") });
        // This Log() call only discards earlier output, so the next read holds just the purchase
        // attempts.
        Log();
        Run("click ExchangeCanvas OnClickTier1", "click ExchangeCanvas OnClickTier2", "click ExchangeCanvas OnClickTier3");
        string log = Log();
        // Each tier maps to its product id. A store that does not pay reports every tier as a
        // failed purchase and credits nothing.
        foreach (string id in new[] { "consumable1000", "consumable5000", "consumable15000" }) {
            Assert.Contains("OnPurchaseFailed: " + id, log);
        }
        Assert.Equal(0, Info.CurrencyTotal);
        Run("click ExchangeCanvas OnClickBack");
        // Back from the exchange leads to WardrobeScene, not to the menu.
        Assert.True(Loaded("WardrobeScene"));
    }

    [Fact] // a paying store adds 1000, 5000 and 15000
    public void PaidTiersAddTheirCurrency()
    {
        StandInStore.Pays = true;
        OpenMenu();
        Run("click MenuCanvas OnClickExchange", "click ExchangeCanvas OnClickTier1");
        Assert.Equal(1000, Info.CurrencyTotal);
        Run("click ExchangeCanvas OnClickTier2");
        // Credits add up: 1000 plus 5000 makes 6000, and then plus 15000 makes 21000.
        Assert.Equal(6000, Info.CurrencyTotal);
        Run("click ExchangeCanvas OnClickTier3");
        Assert.Equal(21000, Info.CurrencyTotal);
        Assert.Equal("21000", TextOf("Currency"));
    }

    /// <summary>
    /// Prize labels are indexed by wheel segment. The label found after a spin gives the index used
    /// for the credit, title, image and angle checks.
    /// </summary>
    static readonly string[] Prizes = { "", "25 JRUMPLES", "-", "150 JRUMPLES", "FREE SPIN", "500 JRUMPLES" };

    [Fact]
    public void WheelCreditsThePrizeItShows()
    {
        OpenMenu();
        // A fresh profile has one spin due, shown by the badge and the Segment5 button image.
        Assert.Equal("1", TextOf("BadgeNumber"));
        Assert.Equal("Segment5", Find("SpinnerButton").GetComponent<SpinnerButton>().buttonImage.vectorGraphics.name);
        Run("click SpinnerButton OnClickSpinner", "click SpinnerCanvas OnClickSpin");
        Log();
        Run("wait 20");
        string prize = TextOf("Prize");
        int index = Array.IndexOf(Prizes, prize);
        // The credit is looked up by index. For example, 150 JRUMPLES is index 3 and credits 150
        // on top of the starting total of 0.
        Assert.Equal(new[] { 0, 25, 0, 150, 0, 500 }[index], Info.CurrencyTotal);
        Assert.Equal(index == 0 ? "YOU LOSE" : "YOU WON", TextOf("WonTitle"));
        // Only the free spin, index 4, leaves another spin available.
        Assert.Equal(index == 4, Info.canSpin);
        string[] images = { "Skull", "SmallCoins", "-", "MediumCoins", "FreeSpin", "LargeCoins" };
        Assert.Equal(new[] { images[index] }, images.Where(Shown));
        // The wheel must rest at (index + 3) mod 6 × 60 degrees, within 1.5. For example, index 3
        // gives 0 degrees and index 0 gives 180.
        Assert.InRange(Mathf.DeltaAngle(Find("Wheel").transform.eulerAngles.z, (index + 3) % 6 * 60), -1.5f, 1.5f);
        Assert.Contains(index == 0 ? "[sound] Winning Wheel - Skull" : "[sound] Cha-Ching", Log());
        DateTime last = Info.lastSpinTime;
        Run("click SpinnerCanvas OnClickSpin");
        // Unless a free spin was won, the second click is refused and the stored spin time does
        // not change.
        if (index != 4) { Assert.Equal(last, Info.lastSpinTime); }
        Run("click SpinnerCanvas OnClickBack");
        Assert.True(Loaded("LevelScene"));
    }

    [Fact] // a slow frame early in the spin still leaves the wheel on the prize it credits
    public void WheelStopsOnItsPrizeAfterASlowFrame()
    {
        // The test runs ten spins because the prize varies. Each pass opens the menu afresh.
        for (int spin = 0; spin < 10; spin++) {
            OpenMenu();
            Run("click SpinnerButton OnClickSpinner", "click SpinnerCanvas OnClickSpin");
            // A single slow 0.15 s frame comes right after the spin starts.
            Host.Frame(0.15f);
            Run("wait 20");
            int index = Array.IndexOf(Prizes, TextOf("Prize"));
            Assert.InRange(Mathf.DeltaAngle(Find("Wheel").transform.eulerAngles.z, (index + 3) % 6 * 60), -1.5f, 1.5f);
            Restart();
            // Restart reloads a profile in which the spin has been used, so canSpin is set again
            // for the next pass.
            Info.canSpin = true;
        }
    }

    [Fact] // a spin that is not due is refused
    public void WheelRefusesASpinThatIsNotDue()
    {
        Info.canSpin = false;
        DateTime last = Info.lastSpinTime = DateTime.UtcNow;
        OpenMenu();
        // With no spin due, the badge is hidden and the button shows Segment0.
        Assert.False(Shown("Badge"));
        Assert.Equal("Segment0", Find("SpinnerButton").GetComponent<SpinnerButton>().buttonImage.vectorGraphics.name);
        Run("click SpinnerButton OnClickSpinner", "click SpinnerCanvas OnClickSpin", "wait 10");
        Assert.Equal(last, Info.lastSpinTime);
        Assert.False(Shown("SpinnerPrizePanel"));
        // Moving the last spin 8 minutes back makes a spin due again, so the click is accepted and
        // stamps a newer time.
        Info.lastSpinTime = DateTime.UtcNow.AddMinutes(-8);
        Run("click SpinnerCanvas OnClickSpin");
        Assert.True(Info.lastSpinTime > last);
    }

    [Fact]
    public void CurrencyShowsTheTotalAndItsUpdates()
    {
        Info.CurrencyTotal = 40;
        OpenMenu();
        Assert.Equal("40", TextOf("Currency"));
        Info.CurrencyTotal = 65;
        // The label follows a change to the total made while the menu is open.
        Assert.Equal("65", TextOf("Currency"));
        Run("click MainButtons OnClickWardrobe");
        Assert.Equal("65", TextOf("Currency"));
    }

    [Fact]
    public void MainButtonsOpenTheirScreens()
    {
        OpenMenu();
        foreach (string name in new[] { "Settings", "Wardrobe", "Leaderboard" }) {
            Run("click MainButtons OnClick" + name);
            // Each main screen replaces both MenuScene and LevelScene, and its Back button is used
            // before the next one is tried.
            Assert.True(Loaded(name + "Scene") && !Loaded("MenuScene") && !Loaded("LevelScene"));
            Run("click " + name + "Canvas OnClickBack", "wait 0.2");
        }
    }
}
