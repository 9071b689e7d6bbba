/*
 * End-to-end tests that drive the game through a Session on a device folder. Each test seeds saved
 * values, launches with scripted steps such as call, show, set, trigger, wait and frames, and then
 * checks the recorded shows, the saved sheet values, log lines and files the game wrote.
 * ServiceKit supplies the step lists and the seeding helpers. Go flattens nested step arrays and
 * prepends Session.Api22. Classes in the "InProcess" collection launch through InProcess.Launch so
 * steps can include Action callbacks, and xUnit runs that collection's tests one at a time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Xunit;
using static Tests.ServiceKit;

namespace Tests
{
    // Shared steps for the service tests: every launch skips the permission intro (API 22).
    static class ServiceKit
    {
        /// <summary>
        /// Leaderboard id written as the third column of every row Rivals writes, and expected in
        /// the rows the game adds to leaderboard.tsv.
        /// </summary>
        public const string Board = "YOUR_LEADERBOARD_ID_SCORE";
        /// <summary>
        /// Opening step list shared by most launches; arrays like this are nested inside Go's steps
        /// and flattened there.
        /// </summary>
        public static readonly string[] Title = { "wait 8" };
        // A run; Over: the next ball falls behind the player (under 400 points: no continue).
        public static readonly string[] Run = { "call UIManager.ReadyGame", "call TouchManager.StartGame", "frames 1" };
        public static readonly string[] Over = { "trigger Judge Ball", "trigger Stumble Ball", "wait 1.5" };
        /// <summary>
        /// One perfect touch. In the runs below, one Kick ends with score 10 and a perfect count of
        /// 1 on the board, and two Kicks reach 20.
        /// </summary>
        public static readonly string[] Kick = { "trigger Judge Ball", "trigger Perfect Ball", "call TouchManager.BallTouch", "frames 30" };
        /// <summary>
        /// Restarts the game and waits two seconds so the next Run starts from a fresh round.
        /// </summary>
        public static readonly string[] Retry = { "call GameManager.ReStart", "wait 2" };

        /// <summary>
        /// Each Go is a new launch on the same device folder, so values saved by one launch are
        /// what the next one loads. Returning the session lets the call be chained onto new
        /// Session().
        /// </summary>
        public static Session Go(this Session s, params object[] steps) => s.Launch(Flat(steps).Prepend(Session.Api22).ToArray());

        /// <summary>
        /// Recursive flattening: a string is kept as it is, and anything else is cast to object[],
        /// which a string[] satisfies through array covariance. Example: Flat("a", new[]{"b","c"},
        /// new object[]{ new[]{"d"} }) gives a, b, c, d. Any other object fails the cast, so Action
        /// callbacks have to be added after flattening.
        /// </summary>
        public static string[] Flat(params object[] steps) =>
            steps.SelectMany(x => x is string t ? new[] { t } : Flat((object[])x)).ToArray();

        // A device that has been started once, with these saved values changed before the next launch.
        public static Session Device(params string[] keyValues)
        {
            // The first launch lets the game create its save sheets, which Set then edits in
            // place.
            var s = new Session().Go("wait 1");
            // Arguments come in key and value pairs, all written to RW_SaveData. An odd count
            // indexes past the end and throws.
            for (int i = 0; i < keyValues.Length; i += 2) Set(s, "RW_SaveData", keyValues[i], keyValues[i + 1]);
            return s;
        }

        /// <summary>
        /// Edits one saved value in a sheet file. The edit is picked up by the next launch, not by
        /// a running one.
        /// </summary>
        public static void Set(Session s, string sheet, string key, string value)
        {
            string path = Path.Combine(s.Device, sheet + ".macaron");
            var lines = File.ReadAllText(path).Split('\n');
            var row = lines[1].Split('\t');
            // The key's column in the header picks the value to replace. An unknown key gives
            // index -1, which throws.
            row[Array.IndexOf(lines[0].Split('\t'), key)] = value;
            lines[1] = string.Join("\t", row);
            File.WriteAllText(path, string.Join("\n", lines));
        }

        /// <summary>
        /// Overwrites leaderboard.tsv with one row per rival in the given order, as id, name, Board
        /// and score, with no header line.
        /// </summary>
        public static void Rivals(Session s, params (string id, string name, int score)[] rows) =>
            File.WriteAllLines(Path.Combine(s.Device, "leaderboard.tsv"), rows.Select(r => r.id + "\t" + r.name + "\t" + Board + "\t" + r.score));

    }

    public class ServiceRatingTests
    {
        /// <summary>
        /// Builds n game overs, with Retry between them, and reads the popup state after each one.
        /// Shows therefore yields n values. Example n = 2: Title, Run, Over, show, Retry, Run,
        /// Over, show.
        /// </summary>
        static object[] GameOvers(int n)
        {
            var steps = new List<object> { Title };
            for (int i = 0; i < n; i++)
            {
                if (i > 0) steps.Add(Retry);
                steps.Add(Run); steps.Add(Over);
                steps.Add("show PopupManager.ratingPopupTextManager.gameObject.activeSelf");
            }
            return steps.ToArray();
        }

        [Fact]
        public void Job18_RatingPromptOpensOnEverySeventhGameOver()
        {
            using var s = Device("tutorial", "True");
            // After the seventh game over, the popup title is read and the market link is opened
            // from the popup.
            s.Go(GameOvers(7), "show PopupManager.ratingPopupTextManager.titleText.text", "call UIManager.OpenMarketURL");
            var shown = s.Shows("PopupManager.ratingPopupTextManager.gameObject.activeSelf");
            // Six hidden states and then a shown one: the prompt waits for the seventh game over
            // and not for any earlier one.
            Assert.Equal(new[] { "False", "False", "False", "False", "False", "False", "True" }, shown);
            // The saved death counter counts all seven game overs.
            Assert.Equal("7", s.Saved("RW_SaveData", "dead"));
            Assert.NotEqual("", s.Show("PopupManager.ratingPopupTextManager.titleText.text"));
            // s.Tail is passed as the failure message, so a failed check prints the end of the
            // log.
            Assert.True(s.Logged("[Log] OpenURL https://play.google.com/store/apps/details?id="), s.Tail);
            // Opening the market link turns the prompt off in the saved data.
            Assert.Equal("False", s.Saved("RW_SaveData", "rating_show"));
            s.NoException();
        }

        [Fact]
        public void Rating_NoMoreRatingTurnsThePromptOffFromTheNextLaunch()
        {
            using var s = Device("tutorial", "True");
            // The choice is saved at once, before any game over.
            s.Go(Title, "call UIManager.NoMoreRating");
            Assert.Equal("False", s.Saved("RW_SaveData", "rating_show"));
            // A second launch on the same device, which loads rating_show as False.
            s.Go(GameOvers(7));
            Assert.All(s.Shows("PopupManager.ratingPopupTextManager.gameObject.activeSelf"), v => Assert.Equal("False", v));
            // The count check keeps Assert.All from passing on an empty list of shows.
            Assert.Equal(7, s.Shows("PopupManager.ratingPopupTextManager.gameObject.activeSelf").Length);
            s.NoException();
        }
    }

    public class ServiceShopTests
    {
        /// <summary>
        /// Opens the shop popup; each shop test starts from it after Title.
        /// </summary>
        const string Shop = "call UIManager.ShowShopPopup";

        [Fact]
        public void Job20_CostumeShopSellsUniformsAtTheSharedPriceAndRestoresOnLoad()
        {
            // With 1200 coins, the first uniform costs 300, leaving 900.
            using var s = Device("coin", "1200");
            // Prices are read before and after the purchase to see the price ladder move from 300
            // to 700.
            s.Go(Title, Shop, "call ShopManager.ClickUniformTap", "show ShopManager.uniformLockerPriceTexts[1].text",
                "call ShopManager.ClickUniformItem 1", "show ShopManager.uniformLockerPriceTexts[2].text",
                "show ShopManager.coinText.text", "show UIManager.coinText.text");
            Assert.Equal("300", s.Show("ShopManager.uniformLockerPriceTexts[1].text"));
            Assert.Equal("700", s.Show("ShopManager.uniformLockerPriceTexts[2].text"));
            // The shop's coin text carries an "x " prefix that the main UI's coin text does not.
            Assert.Equal("x 900", s.Show("ShopManager.coinText.text"));
            Assert.Equal("900", s.Show("UIManager.coinText.text"));
            Assert.Equal("900", s.Saved("RW_SaveData", "coin"));
            // The saved shared price has moved to the next step, 700.
            Assert.Equal("700", s.Saved("RW_SaveData", "costume_price"));
            // Buying uniform 1 puts it on (germany True) and takes off the default costume (normal
            // False).
            Assert.Equal("False", s.Saved("RW_CostumeData", "normal"));
            Assert.Equal("True", s.Saved("RW_CostumeData", "germany"));
            s.NoException();

            // A fresh launch checks that the bought uniform, its type and the coins are loaded
            // back from the save.
            s.Go(Title, "show ShopManager.curCostume", "show ShopManager.costumeType", "show UIManager.coinText.text");
            Assert.Equal("1", s.Show("ShopManager.curCostume"));
            Assert.Equal("NORMAL", s.Show("ShopManager.costumeType"));
            Assert.Equal("900", s.Show("UIManager.coinText.text"));
            s.NoException();
        }

        [Fact]
        public void Job21_BallShopSellsBallsAndTheEasterEggGivesBallOne()
        {
            // With 600 coins, the first ball costs 500, leaving 100.
            using var s = Device("coin", "600");
            // Ten easter egg taps come after the purchase, with 100 coins left.
            s.Go(Title, Shop, "call ShopManager.ClickBallTap", "show ShopManager.ballLockerPriceTexts[2].text",
                "call ShopManager.ClickBallItem 2", "show ShopManager.ballLockerPriceTexts[3].text",
                "show BallEffectManager.smallEffectObjs[2].transform.parent.name",
                Enumerable.Repeat("call ShopManager.EasterEggClick", 10).ToArray(),
                "show PopupManager.advanceReservationObj.activeSelf", "show ShopManager.curBall",
                "show BallEffectManager.smallEffectObjs[1].transform.parent.name");
            Assert.Equal("500", s.Show("ShopManager.ballLockerPriceTexts[2].text"));
            Assert.Equal("1000", s.Show("ShopManager.ballLockerPriceTexts[3].text"));
            Assert.Equal("Ball", s.Show("BallEffectManager.smallEffectObjs[2].transform.parent.name"));
            Assert.Equal("True", s.Show("PopupManager.advanceReservationObj.activeSelf"));
            Assert.Equal("1", s.Show("ShopManager.curBall"));
            Assert.Equal("Ball", s.Show("BallEffectManager.smallEffectObjs[1].transform.parent.name"));
            // Only the 500 for the bought ball is taken; the easter egg costs nothing.
            Assert.Equal("100", s.Saved("RW_SaveData", "coin"));
            // The saved ball price is 1500, one step past the 1000 shown after the purchase, so
            // the ball the egg gives also moves the ladder.
            Assert.Equal("1500", s.Saved("RW_SaveData", "ball_price"));
            Assert.Equal("True", s.Saved("RW_SaveData", "easteregg_unlock"));
            // The egg's ball 1 is worn, and the bought ball 2 is owned but not worn.
            Assert.Equal("True", s.Saved("RW_BallShopData", "ball1"));
            Assert.Equal("False", s.Saved("RW_BallShopData", "ball2"));
            Assert.Equal("False", s.Saved("RW_BallShopData", "normal"));
            s.NoException();
        }

        [Fact]
        public void Shop_PriceLaddersGoldItemsEquipAndTooFewCoins()
        {
            // The 100 left at the end fits 4100 − 300 − 700 − 1000 for three uniforms, − 1500 for
            // the special and − 500 for the first ball.
            using var s = Device("coin", "4100");
            // After three uniforms, the next uniform and the special shown both cost 1500. Uniform
            // 0 is the one read here.
            s.Go(Title, Shop, "call ShopManager.ClickUniformTap",
                "call ShopManager.ClickUniformItem 1", "call ShopManager.ClickUniformItem 2", "call ShopManager.ClickUniformItem 3",
                "show ShopManager.uniformLockerPriceTexts[0].text",
                "call ShopManager.ClickSpecialTap", "show ShopManager.specialPriceTexts[2].text", "show ShopManager.priceCoinImageObjs[2].activeSelf",
                "show ShopManager.priceCoinImageObjs[0].activeSelf", "call ShopManager.ClickSpecialItem 2",
                "call ShopManager.ClickBallTap", "call ShopManager.ClickBallItem 1",
                // 100 coins left: a ball (1000), a uniform (1500) and a gold special (3000) are all too dear
                "call ShopManager.ClickBallItem 2", "call ShopManager.ClickUniformTap", "call ShopManager.ClickUniformItem 4",
                "call ShopManager.ClickSpecialTap", "call ShopManager.ClickSpecialItem 3",
                "show ShopManager.coinText.text");
            Assert.Equal("1500", s.Show("ShopManager.uniformLockerPriceTexts[0].text"));
            // The special item shares the uniform ladder's current price.
            Assert.Equal("1500", s.Show("ShopManager.specialPriceTexts[2].text"));
            // The coin icon is shown for the coin-priced special 2 and hidden for special 0, which
            // is not sold for coins.
            Assert.Equal("True", s.Show("ShopManager.priceCoinImageObjs[2].activeSelf"));
            Assert.Equal("False", s.Show("ShopManager.priceCoinImageObjs[0].activeSelf"));
            Assert.Equal("x 100", s.Show("ShopManager.coinText.text"));
            Assert.Equal("100", s.Saved("RW_SaveData", "coin"));
            Assert.Equal("1500", s.Saved("RW_SaveData", "costume_price"));
            Assert.Equal("1000", s.Saved("RW_SaveData", "ball_price"));
            // The saved states are threefold: Off for never bought, False for owned but not worn,
            // and True for worn. Only the unaffordable cote stays Off.
            Assert.Equal(new[] { "False", "False", "False", "False", "Off" },
                new[] { "normal", "germany", "italy", "brazil", "cote" }.Select(k => s.Saved("RW_CostumeData", k)));
            // Buying the special leaves it worn, so no uniform is True.
            Assert.Equal("True", s.Saved("RW_SpecialShopData", "devileater"));
            Assert.Equal("Off", s.Saved("RW_SpecialShopData", "perguson"));
            Assert.Equal("True", s.Saved("RW_BallShopData", "ball1"));
            Assert.Equal("Off", s.Saved("RW_BallShopData", "ball2"));
            s.NoException();

            // owned ones are equipped for free, and only one costume is worn
            s.Go(Title, Shop, "call ShopManager.ClickUniformTap", "call ShopManager.ClickUniformItem 2",
                "show ShopManager.costumeType", "call ShopManager.ClickBallTap", "call ShopManager.ClickBallItem 0");
            // Equipping an owned uniform sets the type back to NORMAL, takes the special off and
            // costs no coins.
            Assert.Equal("NORMAL", s.Show("ShopManager.costumeType"));
            Assert.Equal("100", s.Saved("RW_SaveData", "coin"));
            Assert.Equal("True", s.Saved("RW_CostumeData", "italy"));
            Assert.Equal("False", s.Saved("RW_SpecialShopData", "devileater"));
            Assert.Equal("True", s.Saved("RW_BallShopData", "normal"));
            Assert.Equal("False", s.Saved("RW_BallShopData", "ball1"));
            s.NoException();
        }

        [Fact]
        public void Shop_EasterEggNeedsTenTapsInFiveSecondsAndPaysOnce()
        {
            // Ten tap steps; halves of this array are used to test the time window.
            var taps = Enumerable.Repeat("call ShopManager.EasterEggClick", 10).ToArray();
            using var s = Device("coin", "500");
            // Ball 1 is bought first, spending all 500 coins. Then five taps, a 5.1 second wait
            // and five more taps must not count as ten. Two later rounds of ten taps check the
            // payout and that it is paid only once.
            s.Go(Title, Shop, "call ShopManager.ClickBallTap", "call ShopManager.ClickBallItem 1",
                "call ShopManager.ClickBallTap", taps.Take(5).ToArray(), "wait 5.1", taps.Take(5).ToArray(),
                "show PopupManager.advanceReservationObj.activeSelf", "show UIManager.coinText.text",
                "call ShopManager.ClickBallTap", taps, "show UIManager.coinText.text",
                "call PopupManager.ClosePopup", "call ShopManager.ClickBallTap", taps, "show UIManager.coinText.text");
            var coins = s.Shows("UIManager.coinText.text");
            Assert.Equal("False", s.Show("PopupManager.advanceReservationObj.activeSelf"));
            // 0 after the split taps, 500 after the first full ten taps, and still 500 after the
            // second ten once the popup is closed.
            Assert.Equal(new[] { "0", "500", "500" }, coins);
            Assert.Equal("True", s.Saved("RW_SaveData", "easteregg_unlock"));
            Assert.Equal("500", s.Saved("RW_SaveData", "coin"));
            // The egg pays coins here because ball 1 is already owned, so the ball ladder stays at
            // 1000.
            Assert.Equal("1000", s.Saved("RW_SaveData", "ball_price"));
            s.NoException();
        }
    }

    public class ServiceStoreTests
    {
        [Fact]
        public void Store_UnpaidPurchasesEndCancelledAndGrantNothing()
        {
            // Nothing is marked as paid here, so every purchase the store starts ends without
            // payment.
            using var s = Device();
            // Two purchases are started: no-ads, and special item 0 from the shop.
            s.Go(Title, "call UIManager.BuyNoAds", "show UIManager.loadingObj.activeSelf", "show PopupManager.isBlockBackKey",
                "call UIManager.ShowShopPopup", "call ShopManager.ClickSpecialItem 0", "show UIManager.loadingObj.activeSelf",
                // the host reaches no paid item past the store
                "call IAPManager.NoAds true", "call ShopManager.BuyCashSpecialItem " + ProductAssets.COACH_PRODUCT_ID,
                "set ShopManager.costumeType SPECIAL", "show UIManager.noAdsButtonObj.activeSelf", "show UIManager.proVersionObj.activeSelf", "show ShopManager.costumeType");
            // One start for each of the two purchases.
            Assert.Equal(2, s.Count("[Log] [IAPManager] onMarketPurchaseStarted"));
            Assert.True(s.Logged("Store: purchase of " + ProductAssets.NO_ADS_PRODUCT_ID + " not paid"), s.Tail);
            Assert.True(s.Logged("Store: purchase of " + ProductAssets.COACH_PRODUCT_ID + " not paid"), s.Tail);
            // This is a whole-line match against each line, so the Started lines counted above do
            // not count against it.
            Assert.DoesNotContain("[Log] [IAPManager] onMarketPurchase", s.Lines);
            // Each of the three host steps after the purchases is refused, so none of them changes
            // any state.
            Assert.Equal(3, s.Count("[Host] refused: "));
            // The loading cover is off again after each unpaid purchase.
            Assert.Equal(new[] { "False", "False" }, s.Shows("UIManager.loadingObj.activeSelf"));
            Assert.Equal("False", s.Show("PopupManager.isBlockBackKey"));
            Assert.Equal("True", s.Show("UIManager.noAdsButtonObj.activeSelf"));
            Assert.Equal("False", s.Show("UIManager.proVersionObj.activeSelf"));
            Assert.Equal("NORMAL", s.Show("ShopManager.costumeType"));
            Assert.Equal("False", s.Saved("RW_SaveData", "no_ads"));
            Assert.Equal("Off", s.Saved("RW_SpecialShopData", "manager"));
            Assert.Equal("True", s.Saved("RW_CostumeData", "normal"));
            s.NoException();
        }
    }

    [Collection("InProcess")]
    public class ServicePaidStoreTests
    {
        /// <summary>
        /// Builds a callback that invokes the named hook on the store inventory type with a product
        /// id, between launch steps.
        /// </summary>
        static Action<InProcess> Store(string hook, string id) => c => c.Internal("Soomla.Store.StoreInventory", hook, id);

        [Fact]
        public void Job22_PaidNoAdsAndCostumesAreGrantedRestoredAndRefunded()
        {
            using var s = Device();
            // The steps are built by hand, with Api22 added first, because Flat cannot carry
            // Action callbacks.
            var steps = new List<object> { Session.Api22 };
            steps.AddRange(Flat(Title));
            // Payment is marked before the purchase step that needs it.
            steps.Add(Store("MarkPaid", ProductAssets.NO_ADS_PRODUCT_ID));
            steps.AddRange(new[] { "call UIManager.BuyNoAds", "show UIManager.noAdsButtonObj.activeSelf", "show UIManager.proVersionObj.activeSelf",
                "show UIManager.loadingObj.activeSelf", "call UIManager.ShowShopPopup" });
            steps.Add(Store("MarkPaid", ProductAssets.COACH_PRODUCT_ID));
            steps.AddRange(new[] { "call ShopManager.ClickSpecialItem 0", "show ShopManager.curCostume", "show ShopManager.costumeType" });
            // Ownership is granted outside a purchase so that Restore has something to bring back.
            steps.Add(Store("GiveOwned", ProductAssets.SUPERSAIYAN_PRODUCT_ID));
            steps.Add("call UIManager.Restore");
            steps.Add("show UIManager.loadingObj.activeSelf");
            // InProcess.Launch runs the callbacks in order among the string steps.
            InProcess.Launch(s, steps.ToArray());
            Assert.True(s.Logged("Store: purchase of " + ProductAssets.NO_ADS_PRODUCT_ID + " paid"), s.Tail);
            // A paid no-ads purchase hides its button and shows the pro version mark.
            Assert.Equal("False", s.Show("UIManager.noAdsButtonObj.activeSelf"));
            Assert.Equal("True", s.Show("UIManager.proVersionObj.activeSelf"));
            Assert.Equal(new[] { "False", "False" }, s.Shows("UIManager.loadingObj.activeSelf"));
            Assert.Equal("0", s.Show("ShopManager.curCostume"));
            Assert.Equal("SPECIAL", s.Show("ShopManager.costumeType"));
            Assert.Equal("True", s.Saved("RW_SaveData", "no_ads"));
            // The paid special is worn and replaces the default costume.
            Assert.Equal("True", s.Saved("RW_SpecialShopData", "manager"));
            // The restored item is owned but not worn, because the paid special stays on.
            Assert.Equal("False", s.Saved("RW_SpecialShopData", "supersaiyan"));
            Assert.Equal("False", s.Saved("RW_CostumeData", "normal"));
            s.NoException();

            // the market refunds the worn costume: it is taken back and the shop falls back to the first uniform
            steps = new List<object> { Session.Api22, "wait 8", "show UIManager.noAdsButtonObj.activeSelf",
                Store("Refund", ProductAssets.COACH_PRODUCT_ID), "call UIManager.ShowShopPopup", "show ShopManager.costumeType" };
            // Here the Title steps are written out inline; no-ads is read before the refund to
            // check that it survived the relaunch.
            InProcess.Launch(s, steps.ToArray());
            Assert.Equal("False", s.Show("UIManager.noAdsButtonObj.activeSelf"));
            Assert.Equal("NORMAL", s.Show("ShopManager.costumeType"));
            // The refunded special goes back to Off, as if it had never been bought.
            Assert.Equal("Off", s.Saved("RW_SpecialShopData", "manager"));
            Assert.Equal("True", s.Saved("RW_CostumeData", "normal"));
            s.NoException();
        }
    }

    public class ServiceSalesmanTests
    {
        /// <summary>
        /// Ends a run, reads the salesman before and after the ad, and then reads the countdown
        /// that starts.
        /// </summary>
        static readonly string[] AdAtGameOver = Flat(Title, Run, Over, "show UIManager.salesmanObj.activeSelf",
            "call UIManager.ShowSalesmanAd", "frames 5", "show UIManager.salesmanObj.activeSelf", "show UIManager.rechargeTimeObj.activeSelf",
            "show UIManager.rechargeTimeText.text");

        [Fact]
        public void Job23_SalesmanAdGivesCoinsAndStartsTheCountdown()
        {
            // With 250 coins, the ad adds 100.
            using var s = Device("tutorial", "True", "coin", "250");
            // Taken before launch, so the saved due time lies about 180 seconds after the ad plus
            // the time the launch takes.
            DateTime before = DateTime.Now;
            s.Go(AdAtGameOver, "show UIManager.coinText.text", "show UIManager.getAdCoinObj.activeSelf");
            Assert.Equal(new[] { "True", "False" }, s.Shows("UIManager.salesmanObj.activeSelf"));
            Assert.Equal("True", s.Show("UIManager.rechargeTimeObj.activeSelf"));
            // 03:00 is the full three-minute countdown, read right after the ad.
            Assert.Equal("03:00", s.Show("UIManager.rechargeTimeText.text"));
            Assert.Equal("350", s.Show("UIManager.coinText.text"));
            Assert.Equal("True", s.Show("UIManager.getAdCoinObj.activeSelf"));
            Assert.Equal("350", s.Saved("RW_SaveData", "coin"));
            // The due time is saved as text in a fixed format, so it is parsed with the invariant
            // culture.
            var due = DateTime.ParseExact(s.Saved("RW_SaveData", "recharge_time"), "MM/dd/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
            // The range allows for the launch time before the ad and for the seconds lost to the
            // saved format.
            Assert.InRange((due - before).TotalSeconds, 175, 240);
            s.NoException();
        }

        [Fact]
        public void Salesman_CountdownStopsWhilePausedAndTheSalesmanReturnsAfterThreeMinutes()
        {
            using var s = Device("tutorial", "True");
            // Countdown readings: at once, after 2 s, after a 5 s pause, 1.1 s after resuming and
            // 2 s after that. A 200 s wait then outlasts the countdown before another game over.
            s.Go(AdAtGameOver, "wait 2", "show UIManager.rechargeTimeText.text", "pause", "wait 5", "show UIManager.rechargeTimeText.text",
                "resume", "wait 1.1", "show UIManager.rechargeTimeText.text", "wait 2", "show UIManager.rechargeTimeText.text",
                "show SalesmanManager.AppearSalesman", "wait 200", "show SalesmanManager.AppearSalesman", "show UIManager.rechargeTimeObj.activeSelf",
                Retry, Run, Over, "show UIManager.salesmanObj.activeSelf", "show UIManager.rechargeTimeObj.activeSelf");
            var t = s.Shows("UIManager.rechargeTimeText.text");
            Assert.Equal("03:00", t[0]);
            // Two seconds after the ad, the countdown reads 02:58.
            Assert.Equal("02:58", t[1]);
            // The 5 s spent paused does not move the countdown.
            Assert.Equal(t[1], t[2]);
            // The countdown moves again once play has resumed.
            Assert.NotEqual(t[3], t[4]);
            Assert.StartsWith("0", t[4]);
            // The salesman is not due during the countdown, and is due once the 200 s have passed.
            Assert.Equal(new[] { "False", "True" }, s.Shows("SalesmanManager.AppearSalesman"));
            Assert.Equal("True", s.Show("UIManager.salesmanObj.activeSelf"));
            Assert.Equal("False", s.Show("UIManager.rechargeTimeObj.activeSelf"));
            s.NoException();
        }
    }

    public class ServicePlayGamesTests
    {
        [Fact]
        public void Job24_PlayGamesSignsInShowsViewsAndReportsScores()
        {
            using var s = Device("tutorial", "True");
            // The game centre panel is toggled open and shut. One run with a single Kick is then
            // scored, and the achievements and leaderboard views are opened.
            s.Go(Title, "show PlayGameCenter.isLogIn", "call UIManager.ToggleGameCenter", "show UIManager.inGameCenterObj.activeSelf",
                "call UIManager.ToggleGameCenter", "show UIManager.inGameCenterObj.activeSelf",
                Run, Kick, Over, "call UIManager.ShowAchievementUI", "call UIManager.ShowLeaderboardUI", Retry);
            Assert.True(s.Logged("[Log] Google Play Games Log in success"), s.Tail);
            Assert.Equal("True", s.Show("PlayGameCenter.isLogIn"));
            Assert.Equal(new[] { "True", "False" }, s.Shows("UIManager.inGameCenterObj.activeSelf"));
            // The view log lists the achievements unlocked up to that point.
            Assert.True(s.Logged("[Log] Achievements view: YOUR_ACHIEVEMENT_ID_01, YOUR_ACHIEVEMENT_ID_07"), s.Tail);
            Assert.True(s.Logged("[Log] Leaderboard view: all leaderboards"), s.Tail);
            // The game appends its own rows to the file Rivals writes, with "local" and "Player"
            // as id and name.
            var board = File.ReadAllLines(Path.Combine(s.Device, "leaderboard.tsv"));
            Assert.Contains("local\tPlayer\tYOUR_LEADERBOARD_ID_PERFECT\t1", board);
            Assert.Contains("local\tPlayer\t" + Board + "\t10", board);
            s.NoException();
        }

        [Fact]
        public void Achievements_UnlockAtExactCountsAndOneTimeFlagsOnlyOnce()
        {
            // Each counter is seeded one below a threshold: dead 9, dribble 9 and shoot 99.
            using var s = Device("dead", "9", "dribble", "9", "shoot", "99");
            // DEAD, DRIBBLE, DEAD_FRONT and KILL_BOSS_1 are each called twice, to see a second
            // call unlock nothing.
            string[] calls = { "DEAD", "DEAD", "DRIBBLE", "DRIBBLE", "SHOOT", "DEAD_FRONT", "DEAD_FRONT", "KILL_BOSS_1", "KILL_BOSS_1" };
            s.Go(Title, calls.Select(c => "call PlayGameCenter.CheckAchieve " + c).ToArray());
            var unlocked = File.ReadAllLines(Path.Combine(s.Device, "achievements.tsv"));
            // Five lines in call order, one for each kind. The second calls that move dead and
            // dribble to 11 add no line.
            Assert.Equal(new[] { "02", "08", "13", "06", "16" }.Select(n => "local\tYOUR_ACHIEVEMENT_ID_" + n), unlocked);
            // The success log for a one-time flag appears once, though the flag was sent twice.
            Assert.Equal(1, s.Count("success ahievementId - YOUR_ACHIEVEMENT_ID_06"));
            Assert.Equal(1, s.Count("success ahievementId - YOUR_ACHIEVEMENT_ID_16"));
            // Counters keep counting past the threshold: 9 + 2 = 11 and 99 + 1 = 100.
            Assert.Equal("11", s.Saved("RW_SaveData", "dead"));
            Assert.Equal("11", s.Saved("RW_SaveData", "dribble"));
            Assert.Equal("100", s.Saved("RW_SaveData", "shoot"));
            Assert.Equal("True", s.Saved("RW_SaveData", "dead_front"));
            Assert.Equal("False", s.Saved("RW_SaveData", "dead_back"));
            Assert.Equal("True", s.Saved("RW_SaveData", "kill_boss_1"));
            s.NoException();
        }
    }

    [Collection("InProcess")]
    public class ServiceRankingTests
    {
        [Fact]
        public void Job25_ChallengeARivalWinCoinsAndSubmitTheNewBest()
        {
            // The saved best of 5 sits between Bo (12) and Ed (3).
            using var s = Device("tutorial", "True", "high_score", "5");
            Rivals(s, ("r1", "Aki", 900), ("r2", "Bo", 12), ("r3", "Ed", 3));
            // Bo's row is challenged. Two Kicks then go from 10, below Bo's 12, to 20, above it.
            // After the game over, the board is opened while it is loading, and the new best is
            // submitted.
            s.Go(Title, "call RankingManager.ClickRankingButton", "show RankingManager.idTexts[1].text",
                "call RankingManager.SelectChallenge 1", "show PopupManager.rankingPopupObj.activeSelf", "show RankingManager.rankingButtonObj.activeSelf",
                "show RankingManager.rankingBoardObj.activeSelf", "show RankingManager.rankingBoardChallengeScoreText.text",
                Run, Kick, "show RankingManager.rankingBoardLightObj.activeSelf", "show RankingManager.rankingBoardSuccessObj.activeSelf",
                Kick, "show RankingManager.rankingBoardLightObj.activeSelf", "show RankingManager.rankingBoardSuccessObj.activeSelf",
                "show StaticContainer.isChallengeMode", Over,
                "call RankingManager.ClickRankingButton", "show RankingManager.errorText.text", "show RankingManager.userInfoGroupObj.activeSelf",
                "call PopupManager.ClosePopup", "call RankingManager.SubmitRanking", "show PopupManager.newRecordDonePopupObj.activeSelf",
                "show UIManager.coinText.text");
            Assert.Equal("Bo", s.Show("RankingManager.idTexts[1].text"));
            Assert.Equal("False", s.Show("PopupManager.rankingPopupObj.activeSelf"));
            Assert.Equal("False", s.Show("RankingManager.rankingButtonObj.activeSelf"));
            Assert.Equal("True", s.Show("RankingManager.rankingBoardObj.activeSelf"));
            // The challenge target is the chosen rival's score.
            Assert.Equal("12", s.Show("RankingManager.rankingBoardChallengeScoreText.text"));
            // Lit while behind the target after one Kick, and switched off once the score passes
            // it.
            Assert.Equal(new[] { "True", "False" }, s.Shows("RankingManager.rankingBoardLightObj.activeSelf"));
            Assert.Equal(new[] { "False", "True" }, s.Shows("RankingManager.rankingBoardSuccessObj.activeSelf"));
            Assert.Equal("False", s.Show("StaticContainer.isChallengeMode"));
            // Opened straight after the run, the board shows the fixed loading message and hides
            // the user rows.
            Assert.StartsWith("サーバーからスコアを読み込んでいます", s.Show("RankingManager.errorText.text"));
            Assert.Equal("False", s.Show("RankingManager.userInfoGroupObj.activeSelf"));
            Assert.Equal("True", s.Show("PopupManager.newRecordDonePopupObj.activeSelf"));
            Assert.Equal("200", s.Show("UIManager.coinText.text"));
            Assert.Equal("200", s.Saved("RW_SaveData", "coin"));
            // The submitted best is the run's 20, replacing the saved 5.
            Assert.Contains("local\tPlayer\t" + Board + "\t20", File.ReadAllLines(Path.Combine(s.Device, "leaderboard.tsv")));
            s.NoException();
        }

        [Fact]
        public void Ranking_RowsAboveAndBelowThePlayerWithMedalsColoursAndNames()
        {
            // A best of 250 ranks 5th among 900, 700, 500, 300, 200, 100 and 50.
            using var s = Device("high_score", "250");
            Rivals(s, ("r1", "Aki", 900), ("r2", "Bo", 700), ("r3", "Cy", 500), ("r4", "Di", 300),
                ("r5", "Ed", 200), ("r6", "Fu", 100), ("r7", "Gi", 50));
            // Builds 7 × 5 = 35 show steps: three texts and two objects for each row index from 0
            // to 6.
            var rows = Enumerable.Range(0, 7).SelectMany(i => new[] { "rankTexts", "idTexts", "scoreValueTexts" }
                .Select(f => "show RankingManager." + f + "[" + i + "].text")
                .Concat(new[] { "show RankingManager.userInfoObjs[" + i + "].activeSelf", "show RankingManager.challengeButtonObjs[" + i + "].activeSelf" })).ToArray();
            s.Go(Title, "show StaticContainer.gamecenterRank", "call RankingManager.ClickRankingButton", rows,
                "show RankingManager.firstGradeMedalObj.activeSelf", "show RankingManager.secondGradeMedalObj.activeSelf",
                "show RankingManager.thirdGradeMedalObj.activeSelf", "show RankingManager.meObjs[3].activeSelf",
                "show RankingManager.scoreTitleTexts[0].color", "show RankingManager.scoreTitleTexts[2].color", "show RankingManager.scoreTitleTexts[3].color",
                "show RankingManager.userInfoBgImages[0].sprite.name", "show RankingManager.userInfoBgImages[2].sprite.name",
                "show RankingManager.profileImages[0].sprite.name", "show RankingManager.errorText.text");
            // Field names ending in "Objs" are read as activeSelf and the rest as text, matching
            // the show steps built above.
            string Row(int i, string f) => s.Show("RankingManager." + f + "[" + i + "]" + (f.EndsWith("Objs") ? ".activeSelf" : ".text"));
            Assert.Equal("5", s.Show("StaticContainer.gamecenterRank"));
            // Six rows show ranks 2 to 7 around the player's rank 5, so rank 1 is left off.
            Assert.Equal(new[] { "2", "3", "4", "5", "6", "7" }, Enumerable.Range(0, 6).Select(i => Row(i, "rankTexts")));
            // The player's own row sits at index 3, between the rivals above and below.
            Assert.Equal(new[] { "Bo", "Cy", "Di", "Player", "Ed", "Fu" }, Enumerable.Range(0, 6).Select(i => Row(i, "idTexts")));
            Assert.Equal(new[] { "700", "500", "300", "250", "200", "100" }, Enumerable.Range(0, 6).Select(i => Row(i, "scoreValueTexts")));
            // Challenge buttons appear only on the rows of rivals above the player.
            Assert.Equal(new[] { "True", "True", "True", "False", "False", "False" }, Enumerable.Range(0, 6).Select(i => Row(i, "challengeButtonObjs")));
            // Row 6 is hidden and row 5 is shown: six rows are filled here.
            Assert.Equal("False", Row(6, "userInfoObjs"));
            Assert.Equal("True", Row(5, "userInfoObjs"));
            // No first-place medal, because rank 1 is not on screen; ranks 2 and 3 in rows 0 and 1
            // get theirs.
            Assert.Equal("False", s.Show("RankingManager.firstGradeMedalObj.activeSelf"));
            Assert.Equal("True", s.Show("RankingManager.secondGradeMedalObj.activeSelf"));
            Assert.Equal("True", s.Show("RankingManager.thirdGradeMedalObj.activeSelf"));
            Assert.Equal("True", s.Show("RankingManager.meObjs[3].activeSelf"));
            Assert.Equal("RGBA(0.024, 0.455, 0.576, 1.000)", s.Show("RankingManager.scoreTitleTexts[0].color"));
            Assert.Equal("RGBA(0.008, 0.196, 0.478, 1.000)", s.Show("RankingManager.scoreTitleTexts[2].color"));
            Assert.Equal("RGBA(0.306, 0.659, 0.863, 1.000)", s.Show("RankingManager.scoreTitleTexts[3].color"));
            Assert.Equal("secondGradeBgSprite", s.Show("RankingManager.userInfoBgImages[0].sprite.name"));
            Assert.Equal("defaultGradeBgSprite", s.Show("RankingManager.userInfoBgImages[2].sprite.name"));
            // Row 0 shows a loaded picture instead of the default one.
            Assert.NotEqual("defaultProfileSprite", s.Show("RankingManager.profileImages[0].sprite.name"));
            Assert.Equal("", s.Show("RankingManager.errorText.text"));
            // the pictures load one after another, in row order
            var loaded = s.Lines.Where(l => l.StartsWith("[Log] name ==>")).Select(l => l.Split(' ').Last()).ToArray();
            // Pictures load for rivals only, skipping the player's row, in row order.
            Assert.Equal(new[] { "Bo", "Cy", "Di", "Ed", "Fu" }, loaded);
            s.NoException();
        }

        [Fact]
        public void Ranking_ARowWhoseUserIsNotFoundIsFetchedAgainOnTheNextOpening()
        {
            // A best of 5 puts both rivals above the player, with Bo in row 1.
            using var s = Device("high_score", "5");
            Rivals(s, ("r1", "Aki", 900), ("r2", "Bo", 12));
            string board = Path.Combine(s.Device, "leaderboard.tsv"), bo = File.ReadAllLines(board)[1];
            string[] open = { "call RankingManager.ClickRankingButton", "show RankingManager.idTexts[1].text", "call PopupManager.ClosePopup" };
            // Bo's row is removed before the first opening and written back before the second. The
            // callbacks run between the string steps.
            InProcess.Launch(s, Flat(Session.Api22, Title).Append<object>((Action<InProcess>)(_ => File.WriteAllLines(board, File.ReadAllLines(board).Where(l => l != bo))))
                .Concat(open).Append((Action<InProcess>)(_ => File.AppendAllLines(board, new[] { bo }))).Concat(open).ToArray());
            // The missing user stays at the placeholder text and is fetched again on the next
            // opening.
            Assert.Equal(new[] { "Loading...", "Bo" }, s.Shows("RankingManager.idTexts[1].text"));
            s.NoException();
        }
    }

    public class ServiceShareTests
    {
        [Fact]
        public void Job26_RecordingRunsPerRunPausesForAnAdAndIsShared()
        {
            using var s = Device("tutorial", "True");
            // The calls to Everyplay members are recorded under the member name, like shows. The
            // score is set to 450 so that the game over offers a continue. The stumble after the
            // continue ad ends that run, the sharing view is opened, and recording is switched off
            // before the last run.
            s.Go(Title, Run, Over, Retry, "call Everyplay.IsRecording", Run, "set GameManager.score 450", Over,
                "show PopupManager.continuePopupObj.activeSelf", "call UIManager.ShowContinueAd", "call Everyplay.IsPaused", "frames 5",
                "call Everyplay.IsPaused", "call Everyplay.IsRecording", "trigger Stumble Ball", "wait 1.5", "call UIManager.OpenEveryPlay",
                "call Everyplay.IsRecording", "call UIManager.ToggleEveryPlayOnOff", Retry, Run, "call Everyplay.IsRecording");
            Assert.Equal("True", s.Show("PopupManager.continuePopupObj.activeSelf"));
            // Recording pauses while the continue ad runs and resumes within five frames.
            Assert.Equal(new[] { "True", "False" }, s.Shows("Everyplay.IsPaused"));
            // False before the second run starts, True during it, False after its game over, and
            // False in the last run with recording switched off.
            Assert.Equal(new[] { "False", "True", "False", "False" }, s.Shows("Everyplay.IsRecording"));
            // Two runs are recorded; the last run, with recording off, starts none.
            Assert.Equal(2, s.Count("[Log] Everyplay recording started"));
            Assert.Equal(2, s.Count("[Log] Everyplay recording stopped"));
            Assert.True(s.Logged("[Log] Everyplay sharing view with the last recording"), s.Tail);
            s.NoException();
        }

        [Fact]
        public void Job27_ShareSendsTheScreenAndTheScore()
        {
            using var s = Device("tutorial", "True");
            // One Kick gives a best score of 10 to share.
            s.Go(Title, Run, Kick, Over, "call UIManager.FacebookShare", "call UIManager.TwitterShare", "frames 1");
            // Each share line reads as target, then " | " text, then " | " image size.
            var shares = s.Lines.Where(l => l.StartsWith("[Log] Share intent (")).ToArray();
            Assert.Equal(2, shares.Length);
            Assert.StartsWith("[Log] Share intent (facebook.katana): ", shares[0]);
            Assert.StartsWith("[Log] Share intent (twi): ", shares[1]);
            // Split(" | ")[1] is the share text, which must carry the best score 10.
            Assert.All(shares, l => Assert.Contains("ベストスコア 10 だよ！", l.Split(" | ")[1]));
            Assert.All(shares, l => Assert.EndsWith(" | image 1280x720", l));
            s.NoException();
        }

        [Fact]
        public void Job28_LinksOpenTheirPages()
        {
            using var s = Device();
            // Four link steps are taken, after the in-house URL has been read.
            s.Go(Title, "show SolviriaInhouse.inhouseURL", "call UIManager.Noti", "call UIManager.OpenMarketURL",
                "call UIManager.OpenInhouseURL", "call UIManager.ShowMoreGames");
            // Substring(14) drops the "[Log] OpenURL " prefix: 5 + 1 + 7 + 1 = 14 characters.
            var urls = s.Lines.Where(l => l.StartsWith("[Log] OpenURL ")).Select(l => l.Substring(14)).ToArray();
            // Three of the four steps open a page.
            Assert.Equal(3, urls.Length);
            Assert.Equal("https://fansite.example/", urls[0]);
            Assert.StartsWith("https://play.google.com/store/apps/details?id=", urls[1]);
            Assert.Equal(s.Show("SolviriaInhouse.inhouseURL"), urls[2]);
            // Opening the market page also turns the rating prompt off here.
            Assert.Equal("False", s.Saved("RW_SaveData", "rating_show"));
            s.NoException();
        }
    }

    public class ServiceLibraryTests
    {
        [Fact]
        public void Job30_OneSdkObjectAcrossLoadsAndOneLazySingleton()
        {
            using var s = Device("tutorial", "True");
            // The SDK object and the logger are read before and after restarts. The logger is
            // parented under UIManager so that the next Retry takes it away with that scene.
            s.Go(Title, Run, Over, Retry, "show SDK.name", "show SDK[1].name", "show SDKGroup.instance.gameObject.name",
                "show IAPManager.Instance.gameObject.name", "show PlayGameCenter.instance.isLogIn",
                "show ISN_Logger.Instance.gameObject.name", "set ISN_Logger.transform.parent UIManager", Retry,
                "show ISN_Logger.IsDestroyed", "show ISN_Logger.Instance", "show SDK.name");
            Assert.Equal("SDK", s.Show("SDK.name"));
            // The host finds no second object named SDK.
            Assert.True(s.Logged("[Host] unknown: SDK[1]"), s.Tail);
            Assert.Equal("SDK", s.Show("SDKGroup.instance.gameObject.name"));
            Assert.Equal("SDK", s.Show("IAPManager.Instance.gameObject.name"));
            Assert.Equal("True", s.Show("PlayGameCenter.instance.isLogIn"));
            // the logger goes with the scene; after that Instance warns and gives null, and the run goes on
            Assert.Equal("ISN_Logger", s.Show("ISN_Logger.Instance.gameObject.name"));
            // The reparented logger was destroyed with the scene on Retry.
            Assert.Equal("True", s.Show("ISN_Logger.IsDestroyed"));
            Assert.Equal("null", s.Show("ISN_Logger.Instance"));
            Assert.True(s.Logged("[Warning] [ISN_Logger] is already destroyed. Returning null."), s.Tail);
            // SDK is still found after the scene reloads.
            Assert.Equal(2, s.Shows("SDK.name").Length);
            s.NoException();

            // made on first use, the same one after, gone once destroyed
            Assert.False(ISN_Logger.HasInstance);
            ISN_Logger first = ISN_Logger.Instance;
            Assert.Same(first, ISN_Logger.Instance);
            Assert.Equal("ISN_Logger", first.gameObject.name);
            Assert.True(ISN_Logger.HasInstance);
            // Destroy takes effect once a frame has run, so the frame is run before the checks.
            UnityEngine.Object.Destroy(first.gameObject);
            UnityEngine.Engine.RunFrame(0.02f);
            // The destroyed object compares equal to null through its == operator, although the
            // reference itself is still held.
            Assert.True(first == null);
            Assert.True(ISN_Logger.IsDestroyed);
        }

        [Fact]
        public void Isn_ErrorParsesCodeAndTextAndResultsFailOnAnyError()
        {
            // The text is split at '|' into a numeric code and a description.
            var e = new ISN_Error("5|Timeout");
            Assert.Equal(5, e.Code);
            Assert.Equal("Timeout", e.Description);
            // An empty part after the bar gives an empty description.
            Assert.Equal("", new ISN_Error("7|").Description);
            // A code that is not a number throws FormatException.
            Assert.Throws<FormatException>(() => new ISN_Error("x|Timeout"));
            // Without a bar there is no second part, so indexing it throws.
            Assert.Throws<IndexOutOfRangeException>(() => new ISN_Error("5"));

            Assert.True(new ISN_Result(true).IsSucceeded);
            Assert.Null(new ISN_Result(true).Error);
            Assert.True(new ISN_Result(false).IsFailed);
            // A result built from error text is failed and carries the parsed error.
            var r = new ISN_Result("3|Oops");
            Assert.True(r.IsFailed);
            Assert.Equal(3, r.Error.Code);
            Assert.Equal("Oops", r.Error.Description);
            var ok = new ISN_Result(true);
            // Setting a null error still marks the result failed, so success does not depend on an
            // error object being present.
            ok.SetError(null);
            Assert.False(ok.IsSucceeded);
            // The error passed in is kept as the same object.
            Assert.Same(e, new ISN_Result(e).Error);
        }
    }
}
