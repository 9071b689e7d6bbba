/*
 * Plays scripted game runs through a Session and then checks the values the run showed, the save
 * data it wrote and what it logged. PlaySteps builds the script pieces as string arrays, and Cmds
 * flattens any mix of strings and arrays into the one command list that Launch takes. Each test
 * reads values back by path with Show or Shows, and each expected array follows the order in which
 * the show commands for that path appear in the script. Some tests launch a second run on the same
 * session, and that run's expectations depend on what the first run saved. The ad fallback tests
 * put InProcess callbacks between commands to switch ad fill on and off partway through.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    // Command pieces for a run: the title without the permission intro, kicks, misses.
    static class PlaySteps
    {
        /// <summary>
        /// Every script in this file opens with these two commands. Most tests then send Start; the
        /// boost and continue tests first put coin grants and SetUse calls between Title and Start,
        /// and the popup tests never send Start at all.
        /// </summary>
        public static readonly string[] Title = { Session.Api22, "wait 4" };
        /// <summary>
        /// Tests send this after any GetCoin and SetUse calls. The restart sequences in the
        /// continue tests send it again after ReStart.
        /// </summary>
        public const string Start = "call TouchManager.StartGame";
        /// <summary>
        /// This has the judge trigger and the touch but no zone trigger between them, unlike Kick.
        /// The miss tests follow it with a wait of about one second before they check the popup,
        /// the revival or the time scale.
        /// </summary>
        public static readonly string[] Miss = { "trigger Judge Ball", "call TouchManager.BallTouch" };

        /// <summary>
        /// Builds three commands in a fixed order: the judge trigger, the zone trigger, then the
        /// touch. The zone defaults to Perfect. For example, Kick("GoodEarly") gives trigger Judge
        /// Ball, trigger GoodEarly Ball, call TouchManager.BallTouch, and the tests use GoodEarly
        /// and GoodLate to reset the combo.
        /// </summary>
        public static string[] Kick(string zone = "Perfect") =>
            new[] { "trigger Judge Ball", "trigger " + zone + " Ball", "call TouchManager.BallTouch" };

        /// <summary>
        /// Repeats the perfect kick n times, keeping the same order inside each kick. Kicks(3)
        /// gives nine commands. Kicks(0) gives an empty array, which Cmds adds as nothing.
        /// </summary>
        public static string[] Kicks(int n) => Enumerable.Range(0, n).SelectMany(_ => Kick()).ToArray();

        // A kick, then the ball reaches that enemy.
        public static string[] Hit(string enemy) => Kick().Concat(new[] { "trigger Ball " + enemy }).ToArray();

        /// <summary>
        /// Makes one show command per path, in the order given. Every expected array read with
        /// Shows counts these commands. Adding another show of a path that is already checked moves
        /// every later index for that path.
        /// </summary>
        public static string[] Show(params string[] paths) => paths.Select(p => "show " + p).ToArray();

        // The digit sprites of a bonus number, named as the art would be: n0 .. n9.
        public static string[] Digits(int stat) =>
            Enumerable.Range(0, 10).Select(i => $"set BonusManager.bonusStats[{stat}].numbers[{i}].name n{i}").ToArray();

        /// <summary>
        /// A string part is kept as a single command. Any other part is cast to
        /// IEnumerable&lt;string&gt; and added in order, so a part of any other type throws
        /// InvalidCastException. The string check must come first, because a string is an
        /// IEnumerable&lt;char&gt; and would fail that cast. For example, Cmds(Title, Start,
        /// Kick()) gives 2 + 1 + 3 = 6 commands.
        /// </summary>
        public static string[] Cmds(params object[] parts) =>
            parts.SelectMany(p => p is string s ? new[] { s } : (IEnumerable<string>)p).ToArray();

        /// <summary>
        /// Trims the parentheses, splits on commas and parses part i with the invariant culture, so
        /// the decimal point is read the same way on any machine. For "(6.00, 5.00)" with i = 1,
        /// the part is " 5.00"; float.Parse accepts the leading space by default and returns 5. An
        /// i past the last part throws IndexOutOfRangeException.
        /// </summary>
        public static float Num(string text, int i = 0) =>
            float.Parse(text.Trim('(', ')').Split(',')[i], CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Covers kick scoring, the combo count, when touch is open, how boosts and costumes change
    /// kicks, and the ball effects that follow the combo.
    /// </summary>
    public class PlayKickTests
    {
        /// <summary>
        /// These are the paths shown after each kick. The velocity is printed as two components.
        /// </summary>
        const string Score = "GameManager.score", Combo = "TouchManager.perfectCount", Velocity = "BallManager.bRigidbody.velocity";
        /// <summary>
        /// All three paths are shown together, so each use adds one entry to the Shows list of
        /// every one of them.
        /// </summary>
        static readonly string[] State = PlaySteps.Show(Score, Combo, Velocity);

        [Fact]
        public void Job10_PerfectAndGoodKicksScoreDribbleOrShootAndSaveTheBestCombo()
        {
            using var s = new Session();
            // The script makes three kicks, each followed by State: a perfect, a good-early, and a
            // perfect sent after the EnemyChecker trigger. Only that third kick gives the much
            // larger velocity and sets isShoot.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start,
                PlaySteps.Kick(), State, PlaySteps.Kick("GoodEarly"), State,
                "trigger EnemyChecker Bottom", PlaySteps.Kick(), State, "show TouchManager.isShoot"));
            // Each kick adds 10 points, whatever its zone: 10, 20, 30.
            Assert.Equal(new[] { "10", "20", "30" }, s.Shows(Score));
            // The good-early kick resets the combo to 0, and the perfect after it starts the combo
            // again at 1.
            Assert.Equal(new[] { "1", "0", "1" }, s.Shows(Combo));
            Assert.Equal(new[] { "(6.00, 5.00)", "(8.00, 6.00)", "(45.00, 3.00)" }, s.Shows(Velocity));
            Assert.Equal("True", s.Show("TouchManager.isShoot"));
            // The saved counts match the script: two kicks come before the EnemyChecker trigger
            // and one comes after it.
            Assert.Equal("2", s.Saved("RW_SaveData", "dribble"));
            Assert.Equal("1", s.Saved("RW_SaveData", "shoot"));
            // The best combo saved is 1, because no two perfects in this script are back to back.
            Assert.Equal("1", s.Saved("RW_SaveData", "high_perfect"));
            Assert.Equal("30", s.Saved("RW_SaveData", "high_score"));
            // The leaderboard file in the session's device folder receives a tab-separated line
            // ending in the best combo.
            Assert.Contains("local\tPlayer\tYOUR_LEADERBOARD_ID_PERFECT\t1", File.ReadAllText(Path.Combine(s.Device, "leaderboard.tsv")));
            s.NoException();
        }

        [Fact]
        public void KickRules_ClosedTouchShieldAutoModeAndSuperCostume()
        {
            using var s = new Session();
            // Score and combo are shown together, so every sc adds one entry to both lists.
            string[] sc = PlaySteps.Show(Score, Combo);
            // The coins are granted first so boost item 2 can be set for use before Start. The
            // first two shows capture its charge count and its indicator.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 300", "call BoostItemManager.SetUse 2", PlaySteps.Start,
                PlaySteps.Show("BoostItemManager.curshieldCount", "BoostItemManager.shieldCountObj.activeSelf"),
                "call TouchManager.BallTouch", sc,                        // touch closed during the opening kick
                PlaySteps.Kick("GoodEarly"), sc, "show BoostItemManager.shieldCountText.text",
                "call TouchManager.BallTouch", sc,                        // closed again after a kick
                "trigger Judge Ball", PlaySteps.Show("TouchManager.isCanTouch", "TouchManager.isMiss"),
                "trigger GoodLate Ball", "call TouchManager.BallTouch", sc,
                PlaySteps.Kick("GoodEarly"), sc,                          // last charge
                PlaySteps.Show("BoostItemManager.shieldCountObj.activeSelf", "BoostItemManager.itemInfos[2].IsUse"),
                PlaySteps.Kick("GoodEarly"), sc, "show " + Velocity,
                "set TouchManager.isAutoMode true", "trigger Judge Ball", "trigger Perfect Ball", sc));
            // The run starts with three charges. The script then uses all three on the GoodEarly,
            // GoodLate and GoodEarly kicks.
            Assert.Equal("3", s.Show("BoostItemManager.curshieldCount"));
            // The indicator is on at the start and off once the last charge is spent.
            Assert.Equal(new[] { "True", "False" }, s.Shows("BoostItemManager.shieldCountObj.activeSelf"));
            // This remaining-charge text is shown right after the first charge is used.
            Assert.Equal("x2", s.Show("BoostItemManager.shieldCountText.text"));
            Assert.Equal("False", s.Show("BoostItemManager.itemInfos[2].IsUse"));
            // These are shown after the judge trigger only. Touch is open and isMiss is already
            // True, but the GoodLate trigger that comes next still lets the touch score.
            Assert.Equal("True", s.Show("TouchManager.isCanTouch"));
            Assert.Equal("True", s.Show("TouchManager.isMiss"));
            // Trace of the seven sc shows: the closed touches leave 0 and 10 unchanged. The three
            // good kicks made while charges remain keep the combo going (1, 2, 3). The fourth good
            // kick, with no charge left, resets the combo to 0. The auto-mode perfect, sent with
            // no touch call, still scores and counts.
            Assert.Equal(new[] { "0", "10", "10", "20", "30", "40", "50" }, s.Shows(Score));
            Assert.Equal(new[] { "0", "1", "1", "2", "3", "0", "1" }, s.Shows(Combo));
            // With no charge left, the good-early kick gives the same velocity it gives in Job10.
            Assert.Equal("(8.00, 6.00)", s.Show(Velocity));
            s.NoException();

            // the super costume, bought before and worn on load, doubles every kick
            StartKit.Seed(s, "RW_SpecialShopData", "supersaiyan", "True");
            // This run uses the same session, so it starts from the seeded special-shop sheet and
            // from what the first run saved.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kick(), sc, PlaySteps.Kick("GoodLate"), sc));
            // Both kicks are doubled: the perfect gives 20, and the GoodLate gives another 20 even
            // though it resets the combo to 0.
            Assert.Equal(new[] { "20", "40" }, s.Shows(Score));
            Assert.Equal(new[] { "1", "0" }, s.Shows(Combo));
            s.NoException();
        }

        [Fact]
        public void KickRules_BestComboIsSavedAndReportedOnlyWhenBeaten()
        {
            using var s = new Session();
            const string report = "ReportScore Success";
            // The first run makes three perfects, a good-early that breaks the combo, then two
            // perfects. The best combo is 3, and three reports are expected across the whole
            // output of this launch.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kicks(3), PlaySteps.Kick("GoodEarly"), PlaySteps.Kicks(2)));
            Assert.Equal(3, s.Count(report));
            Assert.Equal("3", s.Saved("RW_SaveData", "high_perfect"));
            // The second run reaches 3, which only ties the saved best, at the show. The fourth
            // perfect then beats it.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kicks(3), "show TouchManager.maxPerfectCount", PlaySteps.Kick()));
            // Only output after the recording-start line is counted, so the title's report is left
            // out. If that line is missing, IndexOf returns -1 and Substring throws.
            string run = s.Output.Substring(s.Output.IndexOf("Everyplay recording started"));  // the title reports the best score
            Assert.Equal(1, Regex.Matches(run, report).Count);
            // The single report must come after the show that printed 3. This means it comes from
            // the fourth kick and not from tying the saved best.
            Assert.True(run.IndexOf(report) > run.IndexOf("TouchManager.maxPerfectCount = 3"), "reported before the record was beaten");
            // The new best of 4 is saved and also written to the leaderboard file.
            Assert.Equal("4", s.Saved("RW_SaveData", "high_perfect"));
            Assert.Contains("local\tPlayer\tYOUR_LEADERBOARD_ID_PERFECT\t4", File.ReadAllText(Path.Combine(s.Device, "leaderboard.tsv")));
            s.NoException();
        }

        [Fact]
        public void Job11_BallEffectsFollowTheComboAndClearOnHit()
        {
            const string slash = "TouchManager.slashBallObj.activeSelf", fire = "TouchManager.fireBallObj.activeSelf",
                bird = "TouchManager.birdBallObj.activeSelf", sound = "SFXManager.audioSource.lastOneShot";
            // Each use shows the three effect objects and the last sound, adding one entry to each
            // of the four lists.
            string[] shown = PlaySteps.Show(slash, fire, bird, sound);
            using (var s = new Session()) {
                // There are two rounds. Each round makes kicks, fires the checker, kicks once
                // more, shows, lets the ball reach the enemy, and shows again. Hits do not reset
                // the combo, so the first round shows at combo 5 and the second at combo 10.
                s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kicks(4),
                    "trigger EnemyChecker Bottom", PlaySteps.Kick(), shown, "trigger Ball Bottom", shown,
                    PlaySteps.Kicks(4), "trigger EnemyChecker Bottom[1]", PlaySteps.Kick(), shown, "trigger Ball Bottom[1]", shown));
                // At combo 5 only the slash effect is on. At combo 10 the fire and bird effects
                // are on. The hit clears every effect.
                Assert.Equal(new[] { "True", "False", "False", "False" }, s.Shows(slash));
                Assert.Equal(new[] { "False", "False", "True", "False" }, s.Shows(fire));
                Assert.Equal(new[] { "False", "False", "True", "False" }, s.Shows(bird));
                // Index 2 is the sound shown at combo 10, before the second hit.
                Assert.StartsWith("FireBall ", s.Shows(sound)[2]);
                s.NoException();
            }
            using (var s = new Session()) {
                // ball 1 equipped in the shop sheet
                s.Write("RW_BallShopData.macaron", "normal\tball1\tball2\tball3\tball4\tball5\tball6\nFalse\tTrue\tOff\tOff\tOff\tOff\tOff");
                // These paths are the small effect, the medium effect and the sound for ball 1.
                string[] fx = PlaySteps.Show("BallEffectManager.smallEffectObjs[1].activeSelf", "BallEffectManager.mediumEffectObjs[1].activeSelf", sound);
                // Each round here makes three kicks, so the shows happen at combo 3 and combo 6.
                s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kicks(2), "trigger EnemyChecker Bottom", PlaySteps.Kick(), fx,
                    "trigger Ball Bottom", fx, PlaySteps.Kicks(2), "trigger EnemyChecker Bottom[1]", PlaySteps.Kick(), fx, "trigger Ball Bottom[1]", fx));
                // With ball 1 equipped, its small effect appears at combo 3 and its medium effect
                // at combo 6. The hit clears each one.
                Assert.Equal(new[] { "True", "False", "False", "False" }, s.Shows("BallEffectManager.smallEffectObjs[1].activeSelf"));
                Assert.Equal(new[] { "False", "False", "True", "False" }, s.Shows("BallEffectManager.mediumEffectObjs[1].activeSelf"));
                // Both shows taken before a hit carry ball 1's own effect sound.
                Assert.StartsWith("BallEffect2 ", s.Shows(sound)[0]);
                Assert.StartsWith("BallEffect2 ", s.Shows(sound)[2]);
                s.NoException();
            }
        }
    }

    public class PlayEnemyTests
    {
        [Fact]
        public void Job12_EnemiesSpawnAreCountedOnceSlowDownAndPayACoinWhenHit()
        {
            using var s = new Session();
            // This is the velocity of the first Bottom enemy. It is shown before and after the
            // slowdown, after the hit and after the fly checker.
            const string v = "Bottom.EnemyStat.eRigidbody.velocity";
            // The ball is moved to 3,-3 before it reaches the enemy. Bottom[2] is moved to x 5
            // before its hit, so the reused coin's position can be checked.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, "show Bottom.EnemyStat.isUse", "show " + v,
                "trigger EnemyChecker Bottom", "trigger EnemyChecker Bottom", "show GameManager.enemyCount",
                "trigger Bottom SpeedChecker", "show " + v,
                PlaySteps.Kick(), "set Ball.transform.position 3,-3,0", "trigger Ball Bottom",
                PlaySteps.Show("GameManager.enemyCount", "GameManager.score", "UIManager.coinText.text", "CoinAnimManager._coinStats[0]._isUse",
                    "CoinAnimManager._coinTr[0].position", v, "BallManager.bRigidbody.velocity"),
                "trigger FlyEnemyChecker Bottom", PlaySteps.Show("Bottom.EnemyStat.isUse", "Bottom.EnemyStat.isCheck", v),
                PlaySteps.Kick(), "trigger Ball Bottom[1]", "show CoinAnimManager._coinStats[1]._isUse",
                "call CoinAnimManager._coinStats[0].SetNotUse", PlaySteps.Kick(), "set Bottom[2].transform.position 5,-3.1,0", "trigger Ball Bottom[2]",
                "show CoinAnimManager._coinTr[0].position"));
            Assert.Equal(new[] { "True", "False" }, s.Shows("Bottom.EnemyStat.isUse"));
            // Only the first two velocity shows are taken here: before and after the SpeedChecker
            // trigger. The third is taken after the hit.
            Assert.Equal(new[] { "(-3.00, 0.00)", "(-1.00, 0.00)" }, s.Shows(v).Take(2));
            // Two EnemyChecker triggers on the same enemy still give a count of 1. The count is 0
            // after the hit.
            Assert.Equal(new[] { "1", "0" }, s.Shows("GameManager.enemyCount"));
            Assert.Equal("20", s.Shows("GameManager.score")[0]);  // kick 10 + combo score 10
            Assert.Equal("1", s.Shows("UIManager.coinText.text")[0]);
            Assert.Equal("True", s.Show("CoinAnimManager._coinStats[0]._isUse"));
            // The first coin's position is taken after the first hit. SetNotUse frees coin 0, and
            // the hit on Bottom[2] at x 5 then reuses it, which gives the second position.
            Assert.Equal(new[] { "(12.00, 1.00, 0.00)", "(5.00, 1.00, 0.00)" }, s.Shows("CoinAnimManager._coinTr[0].position"));
            // The hit on Bottom[1] takes coin slot 1, because coin 0 is still in use.
            Assert.Equal("True", s.Show("CoinAnimManager._coinStats[1]._isUse"));
            // Index 1 picks the y component of the enemy's velocity right after the hit.
            Assert.Equal(7f, PlaySteps.Num(s.Shows(v)[2], 1));
            Assert.InRange(PlaySteps.Num(s.Show("BallManager.bRigidbody.velocity")), -9.7f, -9.6f);  // back toward the kicker
            // The FlyEnemyChecker trigger leaves the enemy unchecked, not in use and stopped.
            Assert.Equal("False", s.Show("Bottom.EnemyStat.isCheck"));
            Assert.Equal("(0.00, 0.00)", s.Show(v));
            // There are three hits in the run, on Bottom, Bottom[1] and Bottom[2], and each adds
            // one coin.
            Assert.Equal("3", s.Saved("RW_SaveData", "coin"));
            s.NoException();
        }

        [Fact]
        public void Job13_BossesTakeHitsAndAKillPaysCoinsPointsAndTheNextStage()
        {
            using var s = new Session();
            const string hp = "Boss1.EnemyStat.bossHp", v = "Boss1.EnemyStat.eRigidbody.velocity", score = "GameManager.score", coin = "UIManager.coinText.text";
            // Score and coin text are shown together before and after the killing hit, so their
            // differences give what the kill pays.
            string[] pay = PlaySteps.Show(score, coin);
            // The script waits 12.5 seconds into play before showing the boss's state. The boss
            // takes five hits in all: three through Hit, one with the ball placed at x 5, and the
            // final kick.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, "wait 12.5",
                PlaySteps.Show(hp, "Boss1.EnemyStat.hpBarObj.activeSelf", "BGMManager.bossAudioSource.isPlaying", v),
                "trigger EnemyChecker Boss1", "show GameManager.isBossAppear",
                PlaySteps.Hit("Boss1"), "show Boss1.EnemyStat.hpObj.transform.localScale", "wait 0.2", "show " + v,
                PlaySteps.Kick(), "set Ball.transform.position 5,0,0", "trigger Ball Boss1", "show BallManager.bRigidbody.velocity",
                PlaySteps.Hit("Boss1"), PlaySteps.Hit("Boss1"), "wait 0.2", "show " + v,
                PlaySteps.Digits(2), PlaySteps.Kick(), pay, "trigger Ball Boss1", pay,
                PlaySteps.Show(hp, "Boss1.EnemyStat.hpBarObj.activeSelf", "EnemyManager.curStage", "EnemyManager.cha1Speed", "GameManager.isBossAppear",
                    "BGMManager.bossAudioSource.isPlaying", "BGMManager.audioSource.clip", "BGMManager.audioSource.isPlaying"),
                PlaySteps.Show(Enumerable.Range(0, 3).Select(i => $"BonusManager.bonusStats[2].spriteRenderers[{i}].sprite").ToArray())));
            Assert.True(s.Logged("play bgm - boss"), s.Tail);
            // An hp of 5 falls to 0 over the five hits, so each hit takes one point.
            Assert.Equal(new[] { "5", "0" }, s.Shows(hp));
            Assert.Equal(new[] { "True", "False" }, s.Shows("Boss1.EnemyStat.hpBarObj.activeSelf"));
            Assert.Equal(new[] { "True", "False" }, s.Shows("BGMManager.bossAudioSource.isPlaying"));
            // The first value is before any hit, the second is 0.2 s after the first hit, and the
            // third is 0.2 s after the fourth.
            Assert.Equal(new[] { "(-2.50, 0.00)", "(-3.00, 0.00)", "(-6.00, 0.00)" }, s.Shows(v));  // faster when hurt
            // After one of five hits the bar's x scale is 4/5 = 0.8.
            Assert.Equal("(0.80, 0.61, 1.00)", s.Show("Boss1.EnemyStat.hpObj.transform.localScale"));
            Assert.Equal(-10.82f, PlaySteps.Num(s.Show("BallManager.bRigidbody.velocity")));  // hit at x 5: the fourth band's flight time
            Assert.Equal(new[] { "True", "False" }, s.Shows("GameManager.isBossAppear"));
            int[] pts = s.Shows(score).Select(int.Parse).ToArray(), coins = s.Shows(coin).Select(int.Parse).ToArray();
            // The kill is worth 100 points, measured between the shows before and after the last
            // hit.
            Assert.Equal(100, pts[1] - pts[0]);
            Assert.Equal(6, coins[1] - coins[0]);  // 1 for the hit + 5 for the kill
            // The kill advances the stage to 2 and sets that stage's speed.
            Assert.Equal("2", s.Show("EnemyManager.curStage"));
            Assert.Equal("-3.5", s.Show("EnemyManager.cha1Speed"));
            Assert.StartsWith("baceClip", s.Show("BGMManager.audioSource.clip"));
            Assert.Equal("True", s.Show("BGMManager.audioSource.isPlaying"));
            // Bonus stat 2 shows 100 as the sprites n1, n0, n0, which uses the names set by
            // Digits(2).
            Assert.Equal(new[] { "n1", "n0", "n0" }, Enumerable.Range(0, 3).Select(i => s.Show($"BonusManager.bonusStats[2].spriteRenderers[{i}].sprite").Split(' ')[0]));
            Assert.Equal("True", s.Saved("RW_SaveData", "kill_boss_1"));
            Assert.True(s.Logged("Achievement unlocked"), s.Tail);
            s.NoException();

            // next run: the x2 damage costume, bought before and worn on load, and the boss-clear boost
            StartKit.Seed(s, "RW_SpecialShopData", "manager", "True");
            // The coins are granted first so boost item 0 can be set for use. This run makes only
            // three hits on the boss.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 200", "call BoostItemManager.SetUse 0", PlaySteps.Start, "wait 12.5",
                "trigger EnemyChecker Boss1", PlaySteps.Hit("Boss1"), "show " + hp, PlaySteps.Hit("Boss1"), "show " + hp,
                PlaySteps.Kick(), pay, "trigger Ball Boss1", pay, PlaySteps.Show(hp, "BoostItemManager.boostEffectObjs[0].activeSelf", "EnemyManager.curStage")));
            // Each hit now takes 2 hp: 5 goes to 3, then to 1, then to 0.
            Assert.Equal(new[] { "3", "1", "0" }, s.Shows(hp));
            pts = s.Shows(score).Select(int.Parse).ToArray(); coins = s.Shows(coin).Select(int.Parse).ToArray();
            // The kill pays 200 points this time, twice the first run's 100, while the coin gain
            // stays at 6.
            Assert.Equal(200, pts[1] - pts[0]);
            Assert.Equal(6, coins[1] - coins[0]);
            Assert.Equal("True", s.Show("BoostItemManager.boostEffectObjs[0].activeSelf"));
            Assert.Equal("2", s.Show("EnemyManager.curStage"));
            s.NoException();
        }

        [Fact]
        public void Job14_GainsAboveTenShowTheirDigits()
        {
            using var s = new Session();
            const string use0 = "BonusManager.bonusStats[0].isUse";
            string[] digits0 = Enumerable.Range(0, 3).Select(i => $"BonusManager.bonusStats[0].spriteRenderers[{i}].sprite").ToArray();
            string[] digits1 = Enumerable.Range(0, 3).Select(i => $"BonusManager.bonusStats[1].spriteRenderers[{i}].sprite").ToArray();
            // The digit names for bonus stats 0 and 1 are set before Start, so their sprites can
            // be read as n0 to n9.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Digits(0), PlaySteps.Digits(1), PlaySteps.Start,
                PlaySteps.Kick(), "show " + use0, "trigger Ball Bottom", "show " + use0,  // 10 and 10: no bonus
                PlaySteps.Kicks(1), PlaySteps.Hit("Bottom[1]"), "show " + use0, PlaySteps.Show(digits0),   // combo 3: 20
                PlaySteps.Kicks(2), PlaySteps.Hit("Bottom[2]"), PlaySteps.Show(digits1),                    // combo 6: 30
                "call BonusManager.bonusStats[0].Reset", PlaySteps.Kicks(2), PlaySteps.Hit("Bottom[3]"), PlaySteps.Show(digits0)));
            // Takes the first space-separated word of the k-th value shown for path p.
            string D(string p, int k) => s.Shows(p)[k].Split(' ')[0];
            // Stat 0 is unused after the first kick and after the first hit, both worth 10. It is
            // in use after the combo-3 hit.
            Assert.Equal(new[] { "False", "False", "True" }, s.Shows(use0));
            // The combo-3 gain of 20 shows as n2 and n0, and the third sprite is null because 20
            // has only two digits.
            Assert.Equal(new[] { "n2", "n0", "null" }, digits0.Select(p => D(p, 0)));
            // The combo-6 hit goes to stat 1, since stat 0 is still in use, and shows 30.
            Assert.Equal(new[] { "n3", "n0", "null" }, digits1.Select(p => D(p, 0)));
            // After Reset frees stat 0, the combo-9 hit shows 40 in it again.
            Assert.Equal(new[] { "n4", "n0", "null" }, digits0.Select(p => D(p, 1)));
            s.NoException();
        }
    }

    public class PlayMissTests
    {
        /// <summary>
        /// These are the paths checked around each miss: the continue popup, the coin-price block
        /// and its text, the end flag and the time scale.
        /// </summary>
        const string Popup = "PopupManager.continuePopupObj.activeSelf", Block = "TouchManager.blockCoinInContinuePopupObj.activeSelf",
            Price = "TouchManager.blockCoinInContinuePopupText.text", End = "TouchManager.IsGameEnd", Scale = "Time.timeScale";

        [Fact]
        public void Job15_RevivalBoostAndAContinueByVideoAd()
        {
            using var s = new Session();
            // The coins are granted and revival boost 4 is set before Start. Later the score is
            // set to 500 before the stumble, so the continue popup can open.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 500", "call BoostItemManager.SetUse 4", PlaySteps.Start,
                PlaySteps.Kick(), PlaySteps.Miss, "show " + Scale, "wait 1.1",
                PlaySteps.Show(Scale, "BoostItemManager.revivalParticleObj.activeSelf", "TouchManager.touchToContinueObj.activeSelf",
                    "BoostItemManager.itemInfos[4].IsUse", "BoostItemManager.boostUIObjs[4].activeSelf", "TouchManager.isCanTouch"),
                "call TouchManager.BallTouch", PlaySteps.Show(Scale, "GameManager.score"),
                "set GameManager.score 500", "trigger Judge Ball", "trigger Stumble Ball", "wait 1.1",
                PlaySteps.Show(Popup, "Player.Animator.lastPlayed"),
                "call UIManager.ShowContinueAd", PlaySteps.Show("UIManager.loadingObj.activeSelf", "PopupManager.isBlockBackKey"), "frames 5",
                PlaySteps.Show(Popup, "UIManager.loadingObj.activeSelf", "PopupManager.isBlockBackKey", "GameManager.canRevival", "TouchManager.isCanTouch", Scale),
                "call TouchManager.BallTouch", PlaySteps.Show(Scale, "GameManager.score")));
            // Time stays frozen through the revival (0, 0) and starts again at the next tap (1).
            // It freezes again after the ad continue, until the tap after it (0, 1).
            Assert.Equal(new[] { "0", "0", "1", "0", "1" }, s.Shows(Scale));
            Assert.Equal("True", s.Show("BoostItemManager.revivalParticleObj.activeSelf"));
            Assert.Equal("False", s.Show("BoostItemManager.itemInfos[4].IsUse"));
            Assert.Equal("False", s.Show("BoostItemManager.boostUIObjs[4].activeSelf"));
            Assert.Equal(new[] { "True", "True" }, s.Shows("TouchManager.isCanTouch"));
            Assert.Equal(new[] { "20", "510" }, s.Shows("GameManager.score"));  // the tap after each comeback is a perfect
            // The stumble after the revival plays the break animation and opens the popup.
            Assert.Equal("StumbleBreak", s.Show("Player.Animator.lastPlayed"));
            // The popup is open before the ad and closed five frames after the ad call.
            Assert.Equal(new[] { "True", "False" }, s.Shows(Popup));
            Assert.Equal(new[] { "True", "False" }, s.Shows("UIManager.loadingObj.activeSelf"));
            Assert.Equal(new[] { "True", "False" }, s.Shows("PopupManager.isBlockBackKey"));
            // The ad continue uses up the revival.
            Assert.Equal("False", s.Show("GameManager.canRevival"));
            Assert.True(s.Logged("[ApplovinManager] HIDDENINTER"), s.Tail);
            // The 500 coins granted before Start are gone by the time the run saves.
            Assert.Equal("0", s.Saved("RW_SaveData", "coin"));
            s.NoException();
        }

        [Fact]
        public void ContinueRules_GameOverUnder400OrAfterOneContinueAndThePriceIs100PerStage()
        {
            using var s = new Session();
            // After each miss the script waits 1.1 s, then shows the popup and the end flag.
            string[] after = { "wait 1.1", "show " + Popup, "show " + End };
            // This reloads the game and starts again. The two frames let ReStart take effect
            // before Start.
            string[] restart = { "call GameManager.ReStart", "frames 2", PlaySteps.Start };
            // The first miss happens at 10 points. The second run sets the score to 500, continues
            // with coins, then misses again. The third run moves to stage 2 and gives up.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 150", PlaySteps.Start,
                PlaySteps.Kick(), PlaySteps.Miss, "show " + Scale, after,                      // 10 points: over at once
                restart, PlaySteps.Kick(), "set GameManager.score 500", PlaySteps.Miss, after, PlaySteps.Show(Block, Price),
                "call UIManager.ShowContinueCoin", "call TouchManager.BallTouch", PlaySteps.Show(Popup, "UIManager.coinText.text", Scale),
                PlaySteps.Miss, after,                                                           // second miss: over at once
                restart, "set EnemyManager.curStage 2", PlaySteps.Kick(), "set GameManager.score 500", PlaySteps.Miss, after, PlaySteps.Show(Block, Price),
                "call TouchManager.GiveUpContinue", PlaySteps.Show(Popup, End, Scale)));
            // Trace of the six popup shows: off at 10 points, on at 500, off after the coin
            // continue, off on the second miss, on at stage 2, and off after giving up.
            Assert.Equal(new[] { "False", "True", "False", "False", "True", "False" }, s.Shows(Popup));
            // Trace of the five end flags: over, not over, over after the second miss, not over at
            // stage 2, and over after giving up.
            Assert.Equal(new[] { "True", "False", "True", "False", "True" }, s.Shows(End));
            // With 150 coins the block is off at the stage-1 price. With the 50 coins left it is
            // on at the stage-2 price.
            Assert.Equal(new[] { "False", "True" }, s.Shows(Block));
            // The stage-1 and stage-2 price texts carry 100 and 200.
            Assert.Equal(new[] { "x 100コインで", "x 200コインで" }, s.Shows(Price));
            Assert.Equal(new[] { "0", "1", "0" }, s.Shows(Scale));
            // 150 coins minus the 100-coin continue leaves 50.
            Assert.Equal("50", s.Show("UIManager.coinText.text"));
            Assert.Equal("50", s.Saved("RW_SaveData", "coin"));
            // The three deaths are the first miss, the second miss after the continue, and the
            // give-up.
            Assert.Equal("3", s.Saved("RW_SaveData", "dead"));
            Assert.Equal(3, s.Count("play bgm - gameover"));
            s.NoException();
        }

        [Fact]
        public void Job16_GameOverCountsTheBonusUpSavesTheBestAndRetryReloads()
        {
            using var s = new Session();
            // The coins are granted so boost 3 can be set. Nine perfect kicks make 90 points
            // before the stumble, and the script waits 6 s for the game-over sequence.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 300", "call BoostItemManager.SetUse 3", PlaySteps.Start,
                PlaySteps.Kicks(9), "trigger Judge Ball", "trigger Stumble Ball", PlaySteps.Show("Time.timeScale", "Player.Animator.lastPlayed"), "wait 6",
                PlaySteps.Show("Time.timeScale", "GameManager.score", "GameManager.scoreText.text", "GameManager.bestScoreText.text",
                    "Player.Animator.lastPlayed", "UIManager.salesmanObj.activeSelf", "BoostItemManager.boostUIObjs[3].activeSelf"),
                "call AnimChecker.ShowMedalAndFaceBook", "call AnimChecker.ShowReStartButton",
                PlaySteps.Show("GameManager.medalAnimator.lastTrigger", "UIManager.retryButtonObj.activeSelf"),
                "call GameManager.ReStart", "wait 1.2", PlaySteps.Show("Application.loadedLevelName", "GameManager.score", "Time.timeScale",
                    "UIManager.startButtons[0].interactable", "RankingManager.rankingButtonObj.activeSelf"),
                "call UIManager.ReadyGame", PlaySteps.Start, "frames 1", PlaySteps.Kick(), PlaySteps.Show("GameManager.score", "GameManager.scoreText.text")));
            // Time is frozen at the stumble and during game over, and is running again after the
            // reload.
            Assert.Equal(new[] { "0", "0", "1" }, s.Shows("Time.timeScale"));
            Assert.Equal(new[] { "StumbleBreak", "StumbleDie" }, s.Shows("Player.Animator.lastPlayed"));
            Assert.Equal(new[] { "117", "0", "10" }, s.Shows("GameManager.score"));  // 90 counted up to 130%
            Assert.Equal(new[] { "117", "10" }, s.Shows("GameManager.scoreText.text"));
            Assert.Equal("117", s.Show("GameManager.bestScoreText.text"));
            Assert.Equal("117", s.Saved("RW_SaveData", "high_score"));
            Assert.True(s.Logged("play bgm - gameover"), s.Tail);
            // This first death of the session is saved together with the dead_back flag.
            Assert.Equal("1", s.Saved("RW_SaveData", "dead"));
            Assert.Equal("True", s.Saved("RW_SaveData", "dead_back"));
            Assert.Equal("True", s.Show("UIManager.salesmanObj.activeSelf"));
            Assert.Equal("False", s.Show("BoostItemManager.boostUIObjs[3].activeSelf"));
            Assert.Equal("MedalScaleDown", s.Show("GameManager.medalAnimator.lastTrigger"));
            Assert.Equal("True", s.Show("UIManager.retryButtonObj.activeSelf"));
            Assert.True(s.Logged("Everyplay recording stopped"), s.Tail);
            // After ReStart and 1.2 s the Game level is loaded again, with score 0 and the title
            // buttons usable. The kick after ReadyGame and Start scores 10 from zero.
            Assert.Equal("Game", s.Show("Application.loadedLevelName"));
            Assert.Equal("True", s.Show("UIManager.startButtons[0].interactable"));
            Assert.Equal("True", s.Show("RankingManager.rankingButtonObj.activeSelf"));
            s.NoException();
        }
    }

    /// <summary>
    /// Putting both tests in the InProcess collection makes xUnit run them one after another
    /// instead of in parallel with each other.
    /// </summary>
    [Collection("InProcess")]
    public class PlayAdFallbackTests
    {
        [Fact]
        public void ContinueAd_NoAdsPopupWhenNeitherNetworkHasFillThenTheSecondNetworkServes()
        {
            using var s = new Session();
            // This state is shown once after each continue attempt, so every list holds two
            // entries.
            string[] state = PlaySteps.Show("PopupManager.continuePopupObj.activeSelf", "PopupManager.noAdsPopupObj.activeSelf",
                "TouchManager.BallTouchObj.activeSelf", "UIManager.loadingObj.activeSelf", "PopupManager.isBlockBackKey", "AudioListener.pause");
            // The Action<InProcess> callbacks share one list with the command strings, and
            // InProcess.Launch receives the whole list in this order. Fill is turned off for both
            // networks before the title, and for the second network it is turned back on between
            // the two attempts.
            var steps = new List<object> {
                (Action<InProcess>)(c => c.Internal("AppLovin", "fill", false)), (Action<InProcess>)(c => c.Internal("AdColony", "fill", false)) };
            steps.AddRange(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, PlaySteps.Kick(), "set GameManager.score 500", PlaySteps.Miss, "wait 1.1",
                "call UIManager.ShowContinueAd", "wait 3", state, "call PopupManager.ClosePopup"));
            // This runs after the no-ads popup is closed, so only the second attempt finds a
            // video.
            steps.Add((Action<InProcess>)(c => c.Internal("AdColony", "fill", true)));
            steps.AddRange(PlaySteps.Cmds("frames 2", "call UIManager.ShowContinueAd", "wait 3", state));
            InProcess.Launch(s, steps.ToArray());
            // The second network is started on both attempts but shows a video only once.
            Assert.Equal(2, s.Count("start adcolony"));
            Assert.Equal(1, s.Count("AdColony video shown"));
            // The first network never displays anything, with or without fill.
            Assert.False(s.Logged("[ApplovinManager] DISPLAYEDINTER"), s.Tail);
            // After the failed attempt the continue popup stays open under the no-ads popup. After
            // the video continue, both popups are closed.
            Assert.Equal(new[] { "True", "False" }, s.Shows("PopupManager.continuePopupObj.activeSelf"));
            Assert.Equal(new[] { "True", "False" }, s.Shows("PopupManager.noAdsPopupObj.activeSelf"));
            // The ball touch object is off while the continue popup is up and on again after the
            // video continue.
            Assert.Equal(new[] { "False", "True" }, s.Shows("TouchManager.BallTouchObj.activeSelf"));
            // Loading, back-key blocking and audio pause are all off after both attempts.
            Assert.Equal(new[] { "False", "False" }, s.Shows("UIManager.loadingObj.activeSelf"));
            Assert.Equal(new[] { "False", "False" }, s.Shows("PopupManager.isBlockBackKey"));
            Assert.Equal(new[] { "False", "False" }, s.Shows("AudioListener.pause"));
            s.NoException();
        }

        [Fact]
        public void SalesmanAd_AnAdThatFoundNoVideoPaysNothingWhenALaterOneFinishes()
        {
            using var s = new Session();
            var steps = new List<object> {
                (Action<InProcess>)(c => c.Internal("AppLovin", "fill", false)), (Action<InProcess>)(c => c.Internal("AdColony", "fill", false)) };
            // With no fill, the first salesman ad can only end in the no-ads popup, which the
            // script then closes.
            steps.AddRange(PlaySteps.Cmds(PlaySteps.Title, PlaySteps.Start, "frames 1", ServiceKit.Over,
                "call UIManager.ShowSalesmanAd", "wait 3", "show PopupManager.noAdsPopupObj.activeSelf", "call PopupManager.ClosePopup"));
            steps.Add((Action<InProcess>)(c => c.Internal("AdColony", "fill", true)));
            steps.AddRange(PlaySteps.Cmds("frames 2", "call UIManager.ShowSalesmanAd", "wait 3", "show UIManager.coinText.text"));
            InProcess.Launch(s, steps.ToArray());
            Assert.Equal("True", s.Show("PopupManager.noAdsPopupObj.activeSelf"));
            // The one video comes from the second attempt, after fill was turned on.
            Assert.Equal(1, s.Count("AdColony video shown"));
            Assert.Equal("100", s.Show("UIManager.coinText.text"));  // the failed first ad pays nothing
            Assert.Equal("100", s.Saved("RW_SaveData", "coin"));
            s.NoException();
        }
    }

    public class PlayPopupTests
    {
        /// <summary>
        /// Each pair holds the id passed to OpenPopup and the PopupManager member whose activeSelf
        /// shows that popup. Job17 loops over all fifteen pairs, so adding a pair adds both its
        /// commands and its assertions.
        /// </summary>
        static readonly string[][] Popups = {
            new[] { "EXIT", "exitPopupTextManager.gameObject" }, new[] { "RATING", "ratingPopupTextManager.gameObject" },
            new[] { "TUTORIAL", "tutorialPopupTextManager.gameObject" }, new[] { "GAMECENTER", "gamecenterPopupTextManager.gameObject" },
            new[] { "CONTINUE", "continuePopupObj" }, new[] { "OPTION", "optionPopupObj" }, new[] { "NOADS", "noAdsPopupObj" },
            new[] { "PAUSE", "pausePopupObj" }, new[] { "SHOP", "shopPopupObj" }, new[] { "BOOSTITEM", "boostItemPopupObj" },
            new[] { "RANKING", "rankingPopupObj" }, new[] { "NEWRECORD_REQUEST", "newRecordRequestPopupObj" },
            new[] { "NEWRECORD_DONE", "newRecordDonePopupObj" }, new[] { "INHOUSE", "inhousePopupObj" },
            new[] { "ADVANCE_RESERVATION", "advanceReservationObj" } };

        [Fact]
        public void Job17_EachPopupOpensAndClosesAndExitGameQuits()
        {
            using var s = new Session();
            // For every pair the script opens, shows, closes and shows, so each member is expected
            // to be True and then False.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title,
                Popups.SelectMany(p => new[] { "call PopupManager.OpenPopup " + p[0], $"show PopupManager.{p[1]}.activeSelf",
                    "call PopupManager.ClosePopup", $"show PopupManager.{p[1]}.activeSelf" }),
                PlaySteps.Show("Time.timeScale", "PopupManager.exitPopupTextManager.titleText.text", "PopupManager.exitPopupTextManager.button1Text.text"),
                "call PopupManager.ExitGame", "frames 1"));
            foreach (var p in Popups)
                Assert.Equal(new[] { "True", "False" }, s.Shows($"PopupManager.{p[1]}.activeSelf"));
            // After every popup has opened and closed, the time scale is back to 1.
            Assert.Equal("1", s.Show("Time.timeScale"));
            Assert.NotEmpty(s.Show("PopupManager.exitPopupTextManager.titleText.text"));
            Assert.NotEmpty(s.Show("PopupManager.exitPopupTextManager.button1Text.text"));
            // Quitting from the exit popup schedules notification 1 and then quits.
            Assert.True(s.Logged("Notification 1 scheduled in 259200 s"), s.Tail);
            Assert.True(s.Logged("Application.Quit"), s.Tail);
            s.NoException();
        }

        [Fact]
        public void PopupRules_BackKeyOrderStackingTimeScaleAndBackground()
        {
            using var s = new Session();
            const string exit = "PopupManager.exitPopupTextManager.gameObject.activeSelf", pause = "PopupManager.pausePopupObj.activeSelf",
                shop = "PopupManager.shopPopupObj.activeSelf", option = "PopupManager.optionPopupObj.activeSelf",
                tutorial = "PopupManager.tutorialPopupTextManager.gameObject.activeSelf", scale = "Time.timeScale";
            // Each back press is the Escape key followed by one frame, so the popup state is
            // updated before the next show.
            string[] back = { "key Escape", "frames 1" };
            // At the title, the first back press closes the game-center menu instead of opening
            // exit. In play, the time scale is set to 0.5 so the test can check which scale is
            // restored after a popup.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title,
                "call UIManager.ToggleGameCenter", back, PlaySteps.Show("UIManager.inGameCenterObj.activeSelf", exit),  // menu first
                back, PlaySteps.Show(exit, scale), "key K", "frames 1", PlaySteps.Show(exit, scale),           // exit at the title
                PlaySteps.Start, "frames 2", "set Time.timeScale 0.5",
                back, PlaySteps.Show(pause, "PopupManager.pauseButonObj.activeSelf", "PopupManager.ballTouchObj.activeSelf", scale),
                back, PlaySteps.Show(pause, "PopupManager.pauseButonObj.activeSelf", "PopupManager.ballTouchObj.activeSelf", scale),
                "pause", PlaySteps.Show(exit, scale, "LocalNotification.scheduled.Count"),
                "resume", "show LocalNotification.scheduled.Count", back, PlaySteps.Show(exit, scale),
                "call UIManager.ShowShopPopup", "call UIManager.ShowTutorialPopup", back, PlaySteps.Show(tutorial, shop), back, "show " + shop,
                "call UIManager.ShowShopPopup", "call UIManager.OpenOptionPopup", "call UIManager.ShowTutorialPopup",
                back, PlaySteps.Show(tutorial, option), back, PlaySteps.Show(option, shop)));
            // The first back press only closes the menu, so the exit popup is still off in the
            // first show.
            Assert.Equal("False", s.Show("UIManager.inGameCenterObj.activeSelf"));
            // Exit is opened by back, closed by key K, opened on pause and closed by back after
            // resume.
            Assert.Equal(new[] { "False", "True", "False", "True", "False" }, s.Shows(exit));
            // Back at 0.5 pauses to 0, and the next back restores 0.5 rather than 1, so the scale
            // from before the popup is kept. The background exit popup works the same way (0 and
            // then 0.5).
            Assert.Equal(new[] { "0", "1", "0", "0.5", "0", "0.5" }, s.Shows(scale));
            // The first back press in play opens pause and hides the pause button and ball touch.
            // The second back press reverses all three.
            Assert.Equal(new[] { "True", "False" }, s.Shows(pause));
            Assert.Equal(new[] { "False", "True" }, s.Shows("PopupManager.pauseButonObj.activeSelf"));
            Assert.Equal(new[] { "False", "True" }, s.Shows("PopupManager.ballTouchObj.activeSelf"));
            // One notification is scheduled while in the background and cleared on resume.
            Assert.Equal(new[] { "1", "0" }, s.Shows("LocalNotification.scheduled.Count"));
            Assert.True(s.Logged("Notification 1 scheduled in 259200 s"), s.Tail);
            // With tutorial on top, back closes the tutorial first and leaves whatever lies under
            // it for the next back press.
            Assert.Equal(new[] { "False", "False" }, s.Shows(tutorial));
            // With three popups stacked, the second back press closes option, the popup under
            // tutorial.
            Assert.Equal(new[] { "True", "False" }, s.Shows(option));
            // one level: the shop under two popups stays open after both close
            Assert.Equal(new[] { "True", "False", "True" }, s.Shows(shop));
            s.NoException();
        }
    }

    public class PlayEffectTests
    {
        [Fact]
        public void Job29_RealTimeEffectsRunWhileTimeIsFrozenAndEndAfterTheirDuration()
        {
            using var s = new Session();
            // These are the revival particle, the ground dust and the playback time of the second
            // particle.
            const string revival = "BoostItemManager.revivalParticleObj", ground = "GroundChecker.groundHitParticle", pollen = "Particle[1].ParticleSystem.time";
            // The coins and revival boost 4 are set up so that the first miss freezes time while
            // the revival plays. The second miss after the tap starts the second particle, and the
            // script waits past its duration.
            s.Launch(PlaySteps.Cmds(PlaySteps.Title, "call GameManager.GetCoin 500", "call BoostItemManager.SetUse 4", PlaySteps.Start,
                "collide GroundChecker Ball", $"show {ground}.isPlaying",                 // no shot: no dust
                "trigger EnemyChecker Bottom", PlaySteps.Kick(), "set Ball.transform.position 2,-4,0", "collide GroundChecker Ball",
                PlaySteps.Show($"{ground}.isPlaying", $"{ground}.transform.position", "TouchManager.isShoot"),
                "trigger BackgroundChecker BgEnd", "trigger BackgroundChecker BgEnd",
                PlaySteps.Show("BackgroundChecker.bgAnimations[2].isPlaying", "BackgroundChecker.bgAnimations[3].isPlaying", "BackgroundChecker.bgAnimations[4].isPlaying"),
                PlaySteps.Miss, "wait 1.1", PlaySteps.Show($"{revival}.activeSelf", "Time.timeScale"), "wait 2",
                PlaySteps.Show($"{revival}.ParticleSystem.time", "Time.timeScale"), "wait 3.5", $"show {revival}.activeSelf",
                "call TouchManager.BallTouch", PlaySteps.Miss, "wait 1", PlaySteps.Show(pollen, "Time.timeScale"), "wait 4.5", "show " + pollen));
            // The ground hit raises no dust before any shot. It raises dust after the kick that
            // followed the checker.
            Assert.Equal(new[] { "False", "True" }, s.Shows($"{ground}.isPlaying"));
            // The dust's x equals the 2 the ball was moved to before the collision.
            Assert.Equal(2f, PlaySteps.Num(s.Show($"{ground}.transform.position")));
            // The ground hit clears the shot flag set by that kick.
            Assert.Equal("False", s.Show("TouchManager.isShoot"));
            // Two BgEnd triggers start animations 2 and 3 but not animation 4.
            Assert.Equal("True", s.Show("BackgroundChecker.bgAnimations[2].isPlaying"));
            Assert.Equal("True", s.Show("BackgroundChecker.bgAnimations[3].isPlaying"));
            Assert.Equal("False", s.Show("BackgroundChecker.bgAnimations[4].isPlaying"));
            Assert.Equal(new[] { "True", "False" }, s.Shows($"{revival}.activeSelf"));
            // Time is frozen at all three shows, yet the particles below keep advancing.
            Assert.Equal(new[] { "0", "0", "0" }, s.Shows("Time.timeScale"));
            // After a 2 s wait at time scale 0 the revival particle is near 2 s into playback. The
            // range leaves room for frame timing.
            Assert.InRange(PlaySteps.Num(s.Show($"{revival}.ParticleSystem.time")), 1.9f, 2.3f);
            float[] p = s.Shows(pollen).Select(t => PlaySteps.Num(t)).ToArray();
            // The second particle is about 1 s in after the 1 s wait, and 4.5 s later it has ended
            // with time 0.
            Assert.InRange(p[0], 0.8f, 1.2f);
            Assert.Equal(0f, p[1]);
            s.NoException();
        }
    }
}
