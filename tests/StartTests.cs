/*
 * End-to-end tests of the example's start-up: building and migrating the sheet store in the device
 * folder, the permission intro, the logo scene, and the title screen with its boost purchases and
 * settings. StartKit builds the expected sheet text from the bundled resource sheets, seeds a
 * Session's folder before a launch and reads the stored files back afterwards. A test often
 * launches the example several times on the same Session, so a later launch sees the files an
 * earlier one wrote; that reuse is how the tests check what persists between launches. Results
 * come from printed show lines, log lines and the .macaron files left in the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Helpers shared by the test classes; the bundled sheets are read from
    /// Resources/NewDataStorage under the test output folder.
    /// </summary>
    static class StartKit
    {
        /// <summary>
        /// Sheet names, one per line of the DataSheetList resource, read once on first use of the
        /// class; Job01 expects nine of them.
        /// </summary>
        public static readonly string[] Sheets = Bundle("DataSheetList").Split('\n');

        public static string Bundle(string sheet) =>
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "NewDataStorage", sheet + ".txt"));

        // The bundled one-row sheet with some values changed (same layout), as text.
        public static string Layout(string sheet, params string[] keyValues)
        {
            // Only the header and the first value row are used, so a bundled sheet with more rows
            // yields just its first data row.
            string[] lines = Bundle(sheet).Split('\n');
            string[] keys = lines[0].Split('\t'), values = lines[1].Split('\t');
            // Arguments come as key then value: Layout("RW_SaveData", "coin", "300") puts 300 in
            // the coin column. A key missing from the header gives index -1 and throws, and an odd
            // argument count throws on the missing value, so a typo fails the test instead of
            // being ignored.
            for (int i = 0; i < keyValues.Length; i += 2) values[Array.IndexOf(keys, keyValues[i])] = keyValues[i + 1];
            // Rejoined with tabs and one newline, with no trailing newline, which is the exact
            // text the tests compare stored files against.
            return lines[0] + "\n" + string.Join("\t", values);
        }

        /// <summary>
        /// Written before launch, so the example finds an existing file with the bundled sheet's
        /// keys and line count; Rule_SameLayout shows such a file is kept as written.
        /// </summary>
        public static void Seed(Session s, string sheet, params string[] keyValues) => s.Write(sheet + ".macaron", Layout(sheet, keyValues));

        /// <summary>
        /// Raw text, so a comparison also catches changed line endings, key order or an extra row.
        /// </summary>
        public static string Stored(Session s, string sheet) => File.ReadAllText(Path.Combine(s.Device, sheet + ".macaron"));

        // Old .pdd table: a header with saveValue, one row per value.
        public static string Pdd(params string[] values) => "key\tsaveValue" + string.Concat(values.Select((v, i) => "\nk" + i + "\t" + v));

        /// <summary>
        /// Api22 goes first so the permission intro is skipped, and ToTitle waits until the title
        /// scene; the given commands run only after both.
        /// </summary>
        public static Session Title(Session s, params string[] then) =>
            s.Launch(new[] { Session.Api22, Session.ToTitle }.Concat(then).ToArray());
    }

    /// <summary>
    /// Checks the sheet store: creation on first launch, replacing or merging changed sheets, and
    /// moving old .pdd saves in.
    /// </summary>
    public class StartStoreTests
    {
        [Fact]
        public void Job01_FirstLaunchCreatesTheStoreFromTheSheetsAndSetRewritesIt()
        {
            using var s = new Session();
            // The show lines run before ReadyGame, so they reflect a store built only from the
            // bundled sheets.
            StartKit.Title(s, "show GameManager.bestScoreText.text", "show UIManager.coinText.text", "call UIManager.ReadyGame");
            s.NoException();
            Assert.Equal("0", s.Show("GameManager.bestScoreText.text"));
            Assert.Equal("0", s.Show("UIManager.coinText.text"));
            Assert.Equal(9, StartKit.Sheets.Length);
            // RW_SaveData is left out because ReadyGame changed it; it is checked on its own
            // below.
            foreach (string sheet in StartKit.Sheets.Where(n => n != "RW_SaveData"))
                Assert.Equal(StartKit.Bundle(sheet), StartKit.Stored(s, sheet));
            // ReadyGame's SetSaveData rewrote the whole file in the sheet's layout.
            Assert.Equal(StartKit.Layout("RW_SaveData", "tutorial", "True"), StartKit.Stored(s, "RW_SaveData"));
        }

        [Fact]
        public void Job02_AnUpdateReplacesChangedRSheetsAndMergesRWSheets()
        {
            using var s = new Session();
            // This file has an extra legacy key and lacks keys the bundled sheet has, so its
            // layout differs and the merge runs.
            s.Write("RW_SaveData.macaron", "high_score\tsound_onoff\tlegacy\tcoin\ttutorial\n120\tOff\tx\t750\tTrue");
            // An R_ sheet whose text differs from the bundle; it is replaced outright, as the
            // check on R_TextData below shows.
            s.Write("R_TextData.macaron", "jap\nold text");
            StartKit.Title(s, "show GameManager.bestScoreText.text", "show UIManager.coinText.text", "show UIManager.soundText.text");
            s.NoException();
            // R_ and RW_ changes are logged with different wording, so each assert matches its own
            // exact text.
            Assert.True(s.Logged("[Warning]  TSV File Change (R_) : R_TextData"), s.Tail);
            Assert.True(s.Logged("[Warning]  TSV File Change : (RW_) RW_SaveData"), s.Tail);
            Assert.Equal(StartKit.Bundle("R_TextData"), StartKit.Stored(s, "R_TextData"));
            // Old values kept, new keys at their defaults, the dropped key gone.
            Assert.Equal(StartKit.Layout("RW_SaveData", "high_score", "120", "sound_onoff", "Off", "coin", "750", "tutorial", "True"),
                StartKit.Stored(s, "RW_SaveData"));
            // The title reads the merged file, so 120 and 750 from the old save reach the screen.
            Assert.Equal("120", s.Show("GameManager.bestScoreText.text"));
            Assert.Equal("750", s.Show("UIManager.coinText.text"));
            // The sound label shows the Off text because sound_onoff kept its saved Off.
            Assert.Equal("サウンド 切", s.Show("UIManager.soundText.text"));
        }

        [Fact]
        public void Rule_SameLayoutPlayerFilesStayAndUnchangedSheetsAreNotTouched()
        {
            using var s = new Session();
            // Values change but the keys do not, so the file keeps the bundled key count and line
            // count.
            string costumes = StartKit.Layout("RW_CostumeData", "normal", "On", "germany", "True");
            s.Write("RW_CostumeData.macaron", costumes);
            StartKit.Title(s, "show ShopManager.curCostume");
            s.NoException();
            // Same key and line counts: no merge, even though the values differ from the sheet.
            Assert.DoesNotContain("TSV File Change", s.Output);
            Assert.Equal(costumes, StartKit.Stored(s, "RW_CostumeData"));
            // The shop reads the seeded file, giving curCostume 1 from these values.
            Assert.Equal("1", s.Show("ShopManager.curCostume"));
            // A second launch on the same folder with nothing changed logs no change, and
            // R_StageData still equals the bundle.
            StartKit.Title(s);
            Assert.DoesNotContain("TSV File Change", s.Output);
            Assert.Equal(StartKit.Bundle("R_StageData"), StartKit.Stored(s, "R_StageData"));
        }

        [Fact]
        public void Rule_MergeReadsAFileEndingWithANewlineAndKeepsSavedRowsTheSheetLacks()
        {
            using var s = new Session();
            string costumes = StartKit.Layout("RW_CostumeData", "normal", "On", "germany", "True");
            // extraRow is a second data row that the bundled sheet does not have.
            string balls = StartKit.Layout("RW_BallShopData", "normal", "On", "ball2", "True"), extraRow = "\nOn\tOff\tTrue\tOff\tOff\tOff\tOff";
            // The trailing newline leaves an empty last line; afterwards the stored text equals
            // costumes without it, so the file was rewritten without that line.
            s.Write("RW_CostumeData.macaron", costumes + "\n");
            s.Write("RW_BallShopData.macaron", balls + extraRow);
            StartKit.Title(s, "show ShopManager.curCostume", "show ShopManager.curBall");
            s.NoException();
            Assert.Equal(costumes, StartKit.Stored(s, "RW_CostumeData"));
            // The extra saved row is still there after the launch.
            Assert.Equal(balls + extraRow, StartKit.Stored(s, "RW_BallShopData"));
            // Both indexes come from the saved values, so both files were still read correctly.
            Assert.Equal("1", s.Show("ShopManager.curCostume"));
            Assert.Equal("2", s.Show("ShopManager.curBall"));
        }

        [Fact]
        public void Job03_OldSavesMoveIntoTheStoreOnceAndAreDeleted()
        {
            using var s = new Session();
            // Pdd writes a key/saveValue table with keys k0, k1 and so on; the expected layout
            // below puts the first values 420, Off and 9 into high_score, sound_onoff and dead.
            s.Write("PDSaveData.pdd", StartKit.Pdd("420", "Off", "9", "True", "False", "33", "12", "True", "False", "False", "False", "True", "15", "False"));
            // The first two costume values, 850 and 600, become coin and costume_price in
            // RW_SaveData; On and True show up as normal and germany in the costume sheet.
            s.Write("PDCostumeData.pdd", StartKit.Pdd("850", "600", "On", "True", "Off", "Off", "Off", "Off", "Off", "Off", "Off", "Off", "Off"));
            // A malformed old file; it raises no exception and is deleted with the others.
            s.Write("PDStageData.pdd", "x");
            StartKit.Title(s, "show UIManager.coinText.text", "show ShopManager.curCostume");
            s.NoException();
            // OLD_GLMANAGER is logged when the migration runs.
            Assert.True(s.Logged("[Log] OLD_GLMANAGER"), s.Tail);
            Assert.Equal(StartKit.Layout("RW_SaveData", "high_score", "420", "sound_onoff", "Off", "dead", "9", "dead_front", "True",
                "dribble", "33", "shoot", "12", "kill_boss_1", "True", "tutorial", "True", "high_perfect", "15", "rating_show", "False",
                "coin", "850", "costume_price", "600"), StartKit.Stored(s, "RW_SaveData"));
            Assert.Equal(StartKit.Layout("RW_CostumeData", "normal", "On", "germany", "True"), StartKit.Stored(s, "RW_CostumeData"));
            Assert.Equal("850", s.Show("UIManager.coinText.text"));
            Assert.Equal("1", s.Show("ShopManager.curCostume"));
            // No .pdd file remains in the folder after the first launch.
            Assert.Empty(Directory.GetFiles(s.Device, "*.pdd"));

            // The second launch logs no migration and still shows 850, so the moved values stay in
            // the store.
            StartKit.Title(s, "show UIManager.coinText.text");
            Assert.False(s.Logged("OLD_GLMANAGER"), s.Tail);
            Assert.Equal("850", s.Show("UIManager.coinText.text"));
        }

        [Fact]
        public void Rule_MigrationWithoutACostumeFileIsNoError()
        {
            using var s = new Session();
            // A save file but no costume file; its first value, 70, becomes the best score.
            s.Write("PDSaveData.pdd", StartKit.Pdd("70", "On", "1", "False", "False", "2", "3", "False", "False", "False", "False", "True", "4", "True"));
            StartKit.Title(s, "show UIManager.coinText.text", "show GameManager.bestScoreText.text");
            s.NoException();
            Assert.True(s.Logged("[Log] OLD_GLMANAGER"), s.Tail);
            Assert.Equal("70", s.Show("GameManager.bestScoreText.text"));
            // With no costume file, coin stays 0, costume_price reads 300 and the costume sheet
            // equals the bundled one.
            Assert.Equal("0", s.Show("UIManager.coinText.text"));
            Assert.Equal("300", s.Saved("RW_SaveData", "costume_price"));
            Assert.Equal(StartKit.Bundle("RW_CostumeData"), StartKit.Stored(s, "RW_CostumeData"));
            Assert.False(File.Exists(Path.Combine(s.Device, "PDSaveData.pdd")));
        }
    }

    public class StartIntroTests
    {
        /// <summary>
        /// The loaded scene's name; each show of it records the current scene, so Shows gives the
        /// scene order.
        /// </summary>
        const string Level = "Application.loadedLevelName";

        [Fact]
        public void Job04_PermissionIntroRunsOnceThenGoesToLogo()
        {
            using var s = new Session();
            // Without the Api22 line the intro runs. At 3.5 s the board popup is still hidden and
            // one second later it shows; one frame after the permission request the scene is still
            // the intro, and 1.5 s later it is the logo.
            s.Launch("wait 3.5", "show MarshmallowManager.whiteImage.gameObject.activeSelf", "show Player.transform.position",
                "show MarshmallowManager.boardPopupObj.activeSelf", "wait 1", "show MarshmallowManager.boardPopupObj.activeSelf",
                "call MarshmallowManager.RequestPermissionButton", "frames 1", "show " + Level, "wait 1.5", "show " + Level);
            s.NoException();
            Assert.Equal("False", s.Show("MarshmallowManager.whiteImage.gameObject.activeSelf"));
            Assert.Equal("(-4.81, -3.10, 0.00)", s.Show("Player.transform.position"));
            Assert.Equal(new[] { "False", "True" }, s.Shows("MarshmallowManager.boardPopupObj.activeSelf"));
            Assert.Equal(new[] { "Marshmallow", "Logo" }, s.Shows(Level));

            // Same folder: the intro is not shown again, so its completion was saved there.
            s.Launch("frames 2", "show " + Level);
            Assert.Equal("Logo", s.Show(Level));
        }

        [Fact]
        public void Rule_PermissionDenySettingsAndPlayButtonBranches()
        {
            using var s = new Session();
            // While denied, the request logs the denial and opens the warning popup, and asking
            // for detail settings leaves the scene on the intro. Only after granted is set to true
            // does the same call reach the logo, so Shows(Level) has exactly two entries.
            s.Launch("set MacaronPermission.granted false", "wait 4.5", "call MarshmallowManager.RequestPermissionButton",
                "show MarshmallowManager.warningPopupObj.activeSelf", "call MarshmallowManager.RequestDetailSettings", "wait 1.5",
                "show " + Level, "set MacaronPermission.granted true", "call MarshmallowManager.RequestDetailSettings", "wait 1.5", "show " + Level);
            s.NoException();
            Assert.True(s.Logged("Permission dialog WRITE_EXTERNAL_STORAGE: denied"), s.Tail);
            Assert.Equal("True", s.Show("MarshmallowManager.warningPopupObj.activeSelf"));
            Assert.Equal(new[] { "Marshmallow", "Logo" }, s.Shows(Level));

            using var p = new Session();
            // A second folder: after a denial, PlayGameButton still reaches the logo, and the next
            // launch goes straight to the logo, so this path also saves the intro as done.
            p.Launch("set MacaronPermission.granted false", "wait 4.5", "call MarshmallowManager.RequestPermissionButton",
                "call MarshmallowManager.PlayGameButton", "wait 1.5", "show " + Level);
            Assert.Equal("Logo", p.Show(Level));
            p.Launch("frames 2", "show " + Level);
            Assert.Equal("Logo", p.Show(Level));
        }

        [Fact]
        public void Rule_PermissionIntroIsSkippedBelowApi23WithoutMarkingItDone()
        {
            using var s = new Session();
            // Below API 23 the logo scene loads directly.
            s.Launch(Session.Api22, "frames 2", "show " + Level);
            s.NoException();
            Assert.Equal("Logo", s.Show(Level));
            // The next launch without Api22 runs the intro again, so the skip did not save it as
            // done.
            s.Launch("frames 2", "show " + Level, "wait 4.5", "show MarshmallowManager.boardPopupObj.activeSelf");
            Assert.Equal("Marshmallow", s.Show(Level));
            Assert.Equal("True", s.Show("MarshmallowManager.boardPopupObj.activeSelf"));
        }

        [Fact]
        public void Job05_LogoFadesWithMusicLoadsGameAndTogglesTheExitPopup()
        {
            const string popup = "LogoSceneChange.exitPopupTextManager";
            using var s = new Session();
            // Escape opens the exit popup and a later key K leaves it hidden one frame on. At 1.5
            // s the logo is fully opaque white, at 3 s the loading object is hidden and the scene
            // is still the logo, and one second later the game scene has loaded.
            s.Launch(Session.Api22, "frames 3", "show LogoSceneChange.audioSource.isPlaying", "key Escape", "frames 1",
                "show " + popup + ".gameObject.activeSelf", "show " + popup + ".titleText.text", "show " + popup + ".contentText.text",
                "show " + popup + ".button2Text.text", "key K", "frames 1", "show " + popup + ".gameObject.activeSelf",
                "wait 1.5", "show LogoSceneChange.logoSprite.color", "wait 1.5", "show LogoSceneChange.loadingObj.activeSelf",
                "show " + Level, "wait 1", "show " + Level);
            s.NoException();
            Assert.Equal("True", s.Show("LogoSceneChange.audioSource.isPlaying"));
            Assert.Equal(new[] { "True", "False" }, s.Shows(popup + ".gameObject.activeSelf"));
            Assert.Equal("ゲーム終了", s.Show(popup + ".titleText.text"));
            // The content text holds a line break, so its show line spans two output lines and
            // Show would only see the first; the check runs on the whole output with carriage
            // returns removed.
            Assert.Contains(popup + ".contentText.text = ゲームを\n終了しますか？", s.Output.Replace("\r", ""));
            Assert.Equal("いいえ", s.Show(popup + ".button2Text.text"));
            Assert.Equal("RGBA(1.000, 1.000, 1.000, 1.000)", s.Show("LogoSceneChange.logoSprite.color"));
            Assert.Equal("False", s.Show("LogoSceneChange.loadingObj.activeSelf"));
            Assert.Equal(new[] { "Logo", "Game" }, s.Shows(Level));

            // After ExitGame logs the quit, the following show prints no scene line, so
            // Shows(Level) is empty.
            s.Launch(Session.Api22, "frames 3", "call LogoSceneChange.ExitGame", "show " + Level);
            Assert.True(s.Logged("[Log] Application.Quit"), s.Tail);
            Assert.Empty(s.Shows(Level));
        }
    }

    public class StartTitleTests
    {
        const string Coins = "UIManager.coinText.text";

        [Fact]
        public void Job06_TitleShowsTheSaveThenStartButtonsAndOnRetryThePlayerRunsIn()
        {
            using var s = new Session();
            StartKit.Seed(s, "RW_SaveData", "high_score", "50", "coin", "300", "tutorial", "True");
            // This run waits 4.5 s itself instead of using ToTitle, so it can catch the start
            // buttons before they turn interactable 3 s later.
            s.Launch(Session.Api22, "wait 4.5", "show GameManager.bestScoreText.text", "show " + Coins, "show TouchManager.isTutorial",
                "show UIManager.soundText.text", "show UIManager.isEveryPlayOnOff", "show UIManager.startButtons[0].interactable",
                "wait 3", "show UIManager.startButtons[1].interactable", "show RankingManager.rankingButtonObj.activeSelf",
                "call TouchManager.StartGame", "call GameManager.ReStart", "frames 2", "show UIManager.startButtons[0].interactable",
                "wait 1.5", "show UIManager.startButtons[1].interactable", "show RankingManager.rankingButtonObj.activeSelf",
                "show Player.transform.position");
            s.NoException();
            Assert.Equal("50", s.Show("GameManager.bestScoreText.text"));
            Assert.Equal("300", s.Show(Coins));
            Assert.Equal("True", s.Show("TouchManager.isTutorial"));
            Assert.Equal("サウンド 入", s.Show("UIManager.soundText.text"));
            Assert.Equal("True", s.Show("UIManager.isEveryPlayOnOff"));
            Assert.True(s.Logged("[Log] play bgm - bace"), s.Tail);
            // First start: buttons after the START direction; retry: after the player ran in.
            Assert.Equal(new[] { "False", "False" }, s.Shows("UIManager.startButtons[0].interactable"));
            Assert.Equal(new[] { "True", "True" }, s.Shows("UIManager.startButtons[1].interactable"));
            Assert.Equal(new[] { "False", "True" }, s.Shows("RankingManager.rankingButtonObj.activeSelf"));
            // Where the player stands once the retry run-in is over.
            Assert.Equal("(-6.00, -3.10, -1.00)", s.Show("Player.transform.position"));
            Assert.True(s.Logged("[Log] play bgm - ingame"), s.Tail);
        }

        [Fact]
        public void Job07_ReadyOpensTheTutorialOnceThenTheBoostPopup()
        {
            const string tutorial = "PopupManager.tutorialPopupTextManager.gameObject.activeSelf", boost = "PopupManager.boostItemPopupObj.activeSelf";
            using var s = new Session();
            // On a fresh folder the first ReadyGame opens the tutorial; after ClosePopup the
            // second opens the boost popup.
            StartKit.Title(s, "call UIManager.ReadyGame", "show " + tutorial, "show " + boost, "show PopupManager.tutorialPopupTextManager.titleText.text",
                "call PopupManager.ClosePopup", "call UIManager.ReadyGame", "show " + tutorial, "show " + boost);
            s.NoException();
            Assert.Equal(new[] { "True", "False" }, s.Shows(tutorial));
            Assert.Equal(new[] { "False", "True" }, s.Shows(boost));
            Assert.Equal("遊び方", s.Show("PopupManager.tutorialPopupTextManager.titleText.text"));
            // tutorial is saved as True, so the next launch on this folder goes straight to the
            // boost popup.
            Assert.Equal("True", s.Saved("RW_SaveData", "tutorial"));

            StartKit.Title(s, "call UIManager.ReadyGame", "show " + tutorial, "show " + boost);
            Assert.Equal("False", s.Show(tutorial));
            Assert.Equal("True", s.Show(boost));
        }

        [Fact]
        public void Job08_BoostItemsAreBoughtAgainstTheShownCoins()
        {
            const string b2 = "BoostItemManager.infoBalloonObjs[2].activeSelf", b3 = "BoostItemManager.infoBalloonObjs[3].activeSelf";
            const string price = "BoostItemManager.priceButtonObjs[2].activeSelf";
            using var s = new Session();
            StartKit.Seed(s, "RW_SaveData", "coin", "300", "tutorial", "True");
            // Opening balloon 3 hides balloon 2 and SetUse 2 hides balloon 3. Boost 2 costs all
            // 300 shown coins; RefundCoin returns them, clears its use, shows its price button
            // again and closes the popup.
            StartKit.Title(s, "call UIManager.ReadyGame", "call BoostItemManager.ShowInfoBallon 2", "show " + b2, "call BoostItemManager.ShowInfoBallon 3",
                "show " + b2, "show " + b3, "call BoostItemManager.SetUse 2", "show " + b3, "show " + Coins, "show " + price,
                "show BoostItemManager.uncheckButtonObjs[2].activeSelf", "call BoostItemManager.RefundCoin", "show " + Coins,
                "show BoostItemManager.itemInfos[2].IsUse", "show " + price, "show PopupManager.boostItemPopupObj.activeSelf");
            s.NoException();
            Assert.Equal(new[] { "True", "False" }, s.Shows(b2));
            Assert.Equal(new[] { "True", "False" }, s.Shows(b3));
            Assert.Equal(new[] { "0", "300" }, s.Shows(Coins));
            Assert.Equal(new[] { "False", "True" }, s.Shows(price));
            Assert.Equal("True", s.Show("BoostItemManager.uncheckButtonObjs[2].activeSelf"));
            Assert.Equal("False", s.Show("BoostItemManager.itemInfos[2].IsUse"));
            Assert.Equal("False", s.Show("PopupManager.boostItemPopupObj.activeSelf"));
            // The saved coin is still 300 once the refund has run.
            Assert.Equal("300", s.Saved("RW_SaveData", "coin"));
        }

        [Fact]
        public void Rule_BoostPricesAreTakenFromAndReturnedToTheShownCoins()
        {
            using var s = new Session();
            StartKit.Seed(s, "RW_SaveData", "coin", "1499", "tutorial", "True");
            var steps = new List<string> { "call UIManager.ReadyGame" };
            // Each SetUse is followed by a show, so Shows(Coins) holds one value per call plus one
            // after RefundCoin: eight in all.
            foreach (int i in new[] { 0, 1, 2, 3, 4, 1, 4 }) steps.AddRange(new[] { "call BoostItemManager.SetUse " + i, "show " + Coins });
            steps.AddRange(new[] { "show BoostItemManager.itemInfos[1].IsUse", "call BoostItemManager.RefundCoin", "show " + Coins,
                "show BoostItemManager.itemInfos[4].IsUse", "show BoostItemManager.uncheckButtonObjs[4].activeSelf" });
            StartKit.Title(s, steps.ToArray());
            s.NoException();
            // 200, 200, 300, 300; 500 > 499 is refused; boost 1 comes back (+200); then 500 is affordable.
            Assert.Equal(new[] { "1299", "1099", "799", "499", "499", "699", "199", "1499" }, s.Shows(Coins));
            // Boost 1 is off after its second SetUse.
            Assert.Equal("False", s.Show("BoostItemManager.itemInfos[1].IsUse"));
            // RefundCoin takes the coins from 199 back to 1499, returning 1300, the sum 200 + 300
            // + 300 + 500 of boosts 0, 2, 3 and 4 still in use.
            Assert.Equal("False", s.Show("BoostItemManager.itemInfos[4].IsUse"));
            Assert.Equal("False", s.Show("BoostItemManager.uncheckButtonObjs[4].activeSelf"));
            Assert.Equal("1499", s.Saved("RW_SaveData", "coin"));
        }

        [Fact]
        public void Job09_StartGameSavesTheShownCoinsAndAppliesBoostsAndCostume()
        {
            using var s = new Session();
            StartKit.Seed(s, "RW_SaveData", "coin", "700", "tutorial", "True");
            // The special shop sheet is seeded with supersaiyan True, which the energy object
            // check below depends on.
            StartKit.Seed(s, "RW_SpecialShopData", "supersaiyan", "True");
            // Boosts 1 and 2 cost 200 and 300, as the rule test above shows, so StartGame saves
            // 700 - 500 = 200.
            StartKit.Title(s, "call UIManager.ReadyGame", "call BoostItemManager.SetUse 1", "call BoostItemManager.SetUse 2", "call TouchManager.StartGame",
                "show TouchManager.perfectCount", "show BoostItemManager.boostEffectObjs[1].activeSelf", "show BoostItemManager.curshieldCount",
                "show BoostItemManager.shieldCountObj.activeSelf", "show BoostItemManager.boostUIObjs[2].activeSelf",
                "show BallManager.bRigidbody.velocity", "show UIManager.startButtons[0].interactable", "show PopupManager.boostItemPopupObj.activeSelf",
                "show PlayerManager.superSaiyanEnergyObj.activeSelf", "show EnemyManager.curStage", "show EnemyManager.cha1Speed",
                "frames 2", "show Bottom.EnemyStat.isUse");
            s.NoException();
            Assert.Equal("200", s.Saved("RW_SaveData", "coin"));
            Assert.Equal("10", s.Show("TouchManager.perfectCount"));
            Assert.Equal("True", s.Show("BoostItemManager.boostEffectObjs[1].activeSelf"));
            Assert.Equal("3", s.Show("BoostItemManager.curshieldCount"));
            Assert.Equal("True", s.Show("BoostItemManager.shieldCountObj.activeSelf"));
            Assert.Equal("True", s.Show("BoostItemManager.boostUIObjs[2].activeSelf"));
            Assert.True(s.Logged("[Log] Everyplay recording started"), s.Tail);
            // The ball's velocity right after StartGame.
            Assert.Equal("(6.00, 5.00)", s.Show("BallManager.bRigidbody.velocity"));
            Assert.Equal("False", s.Show("UIManager.startButtons[0].interactable"));
            Assert.Equal("False", s.Show("PopupManager.boostItemPopupObj.activeSelf"));
            Assert.Equal("True", s.Show("PlayerManager.superSaiyanEnergyObj.activeSelf"));
            Assert.Equal("1", s.Show("EnemyManager.curStage"));
            Assert.Equal("-3", s.Show("EnemyManager.cha1Speed"));
            // Two frames after the start the bottom enemy is in use.
            Assert.Equal("True", s.Show("Bottom.EnemyStat.isUse"));
        }

        [Fact]
        public void Job19_SoundAndEveryplaySettingsAreSavedAndAppliedOnTheNextLaunch()
        {
            using var s = new Session();
            // Both toggles take effect at once: sound_onoff is saved as Off, both audio sources go
            // to volume 0 and the recording toggle turns off.
            StartKit.Title(s, "call UIManager.ToggleSoundOnOff", "call UIManager.ToggleEveryPlayOnOff", "show UIManager.soundText.text",
                "show UIManager.audioSource[0].volume", "show UIManager.audioSource[1].volume", "show UIManager.isEveryPlayOnOff");
            s.NoException();
            Assert.Equal("Off", s.Saved("RW_SaveData", "sound_onoff"));
            Assert.Equal("サウンド 切", s.Show("UIManager.soundText.text"));
            Assert.Equal("0", s.Show("UIManager.audioSource[0].volume"));
            Assert.Equal("0", s.Show("UIManager.audioSource[1].volume"));
            Assert.Equal("False", s.Show("UIManager.isEveryPlayOnOff"));

            // A second launch on the same folder: the logo music does not play, the BGM volume is
            // 0 and the recording toggle stays off, so StartGame logs no recording. Toggling sound
            // again sets volume 1 and saves On.
            s.Launch(Session.Api22, "frames 3", "show LogoSceneChange.audioSource.isPlaying", Session.ToTitle, "show UIManager.soundText.text",
                "show BGMManager.audioSource.volume", "show UIManager.isEveryPlayOnOff", "call UIManager.ReadyGame", "call UIManager.ReadyGame",
                "call TouchManager.StartGame", "call UIManager.ToggleSoundOnOff", "show UIManager.audioSource[0].volume");
            s.NoException();
            Assert.Equal("False", s.Show("LogoSceneChange.audioSource.isPlaying"));
            Assert.Equal("サウンド 切", s.Show("UIManager.soundText.text"));
            Assert.Equal("0", s.Show("BGMManager.audioSource.volume"));
            Assert.Equal("False", s.Show("UIManager.isEveryPlayOnOff"));
            Assert.False(s.Logged("Everyplay recording started"), s.Tail);
            Assert.Equal("1", s.Show("UIManager.audioSource[0].volume"));
            Assert.Equal("On", s.Saved("RW_SaveData", "sound_onoff"));
        }
    }
}
