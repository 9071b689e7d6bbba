// Stands in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms) and its default local platform,
// whose board and achievements live in Engine.DeviceDir/leaderboard.tsv and achievements.tsv.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum UserScope { Global, FriendsOnly }

    public struct Range
    {
        public int from, count;
        public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
    }

    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        Texture2D image { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        string leaderboardID { get; }
        long value { get; }
        string userID { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        void LoadScores(Action<bool> callback);
        string id { get; set; }
        UserScope userScope { get; set; }
        Range range { get; set; }
        IScore localUserScore { get; }
        IScore[] scores { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        ILeaderboard CreateLeaderboard();
        void LoadScores(ILeaderboard board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class Local : ISocialPlatform
    {
        public const string LocalUserId = "local", LocalUserName = "Player";

        class Profile : ILocalUser
        {
            public string userName { get; set; }
            public string id { get; set; }
            public Texture2D image { get; set; }
            public bool authenticated { get; set; }
            public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
        }

        class Score : IScore
        {
            public string leaderboardID { get; set; }
            public long value { get; set; }
            public string userID { get; set; }
            public int rank { get; set; }
        }

        class Leaderboard : ILeaderboard
        {
            public string id { get; set; }
            public UserScope userScope { get; set; }
            public Range range { get; set; } = new Range(1, 10);
            public IScore localUserScore { get; set; }
            public IScore[] scores { get; set; } = new IScore[0];
            public void LoadScores(Action<bool> callback) { Social.Active.LoadScores(this, callback); }
        }

        readonly Profile user = new Profile { id = LocalUserId, userName = LocalUserName };
        public ILocalUser localUser { get { return user; } }

        static string FilePath(string name) { return Path.Combine(Engine.DeviceDir, name); }

        static List<string[]> Read(string name)
        {
            string path = FilePath(name);
            if (!File.Exists(path)) return new List<string[]>();
            return File.ReadAllLines(path).Where(l => l.Length > 0).Select(l => l.Split('\t')).ToList();
        }

        static void Write(string name, List<string[]> rows) { File.WriteAllLines(FilePath(name), rows.Select(r => string.Join("\t", r))); }

        public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback)
        {
            List<string[]> rows = Read("leaderboard.tsv");
            var found = new List<IUserProfile>();
            foreach (string uid in userIDs)
            {
                string[] row = rows.FirstOrDefault(r => r[0] == uid);
                string name = uid == user.id ? user.userName : row == null ? null : row[1];
                if (name != null) found.Add(new Profile { id = uid, userName = name, image = new Texture2D(96, 96) });
            }
            callback(found.ToArray());
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!user.authenticated) { callback(false); return; }
            List<string[]> rows = Read("achievements.tsv");
            if (progress >= 100 && !rows.Any(r => r[0] == user.id && r[1] == achievementID))
            {
                rows.Add(new[] { user.id, achievementID });
                Write("achievements.tsv", rows);
                Debug.Log("Achievement unlocked: " + achievementID);
            }
            callback(true);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!user.authenticated) { callback(false); return; }
            List<string[]> rows = Read("leaderboard.tsv");
            string[] row = rows.FirstOrDefault(r => r[0] == user.id && r[2] == board);
            if (row == null) rows.Add(new[] { user.id, user.userName, board, score.ToString() });
            else if (score > long.Parse(row[3])) row[3] = score.ToString();
            Write("leaderboard.tsv", rows);
            callback(true);
        }

        public ILeaderboard CreateLeaderboard() { return new Leaderboard(); }

        // Ranks count from 1 for the best score; without friends, FriendsOnly holds only the local user.
        public void LoadScores(ILeaderboard board, Action<bool> callback)
        {
            if (!user.authenticated) { callback(false); return; }
            var lb = (Leaderboard)board;
            List<Score> ranked = Read("leaderboard.tsv")
                .Where(r => r[2] == board.id && (board.userScope == UserScope.Global || r[0] == user.id))
                .Select(r => new Score { leaderboardID = r[2], userID = r[0], value = long.Parse(r[3]) })
                .OrderByDescending(s => s.value).ToList();
            for (int i = 0; i < ranked.Count; i++) ranked[i].rank = i + 1;
            lb.localUserScore = ranked.FirstOrDefault(s => s.userID == user.id);
            lb.scores = ranked.Where(s => s.rank >= board.range.from && s.rank < board.range.from + board.range.count).ToArray();
            callback(true);
        }

        public void ShowAchievementsUI()
        {
            Debug.Log("Achievements view: " + string.Join(", ", Read("achievements.tsv").Where(r => r[0] == user.id).Select(r => r[1])));
        }

        public void ShowLeaderboardUI() { Debug.Log("Leaderboards view"); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static ISocialPlatform active;
        /// <summary>
        /// Every platform gets the local platform by default here, while Unity picks Game Center on
        /// iOS and tvOS and the local platform elsewhere.
        /// </summary>
        public static ISocialPlatform Active { get { return active ?? (active = new Local()); } set { active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static ILeaderboard CreateLeaderboard() { return Active.CreateLeaderboard(); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}
