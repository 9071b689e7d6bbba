// Stands in for the Google Play Games plugin (GooglePlayGames): Activate makes it the Social platform, signed in as the local player.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus { Valid = 1, NotAuthorized = -3 }
}

namespace GooglePlayGames
{
    using GooglePlayGames.BasicApi;

    public class PlayGamesPlatform : Local
    {
        public static bool DebugLogEnabled;
        public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform();

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        // A null id opens the list of all leaderboards.
        public void ShowLeaderboardUI(string leaderboardId, Action<UIStatus> callback)
        {
            if (!localUser.authenticated) { callback(UIStatus.NotAuthorized); return; }
            Debug.Log("Leaderboard view: " + (leaderboardId ?? "all leaderboards"));
            callback(UIStatus.Valid);
        }
    }
}
