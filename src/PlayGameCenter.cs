/*
 * Connects the game to Google Play Games through Unity's Social API. Start activates the platform
 * and signs in, and the UI methods sign in instead of opening when the user is not authenticated.
 * Gameplay calls CheckAchieve with an event type; it updates a counter or a one-time flag in save
 * data through DataIOUtil and calls GetAchieve when a threshold is reached. GetAchieve maps the
 * achievement to its platform ID and reports full progress, and ReportScore sends a score to one
 * of two leaderboards. Sign-in and report results arrive asynchronously; apart from setting
 * isLogIn, they are only logged.
 */
using System;
using UnityEngine;
using System.Runtime.InteropServices;
using UnityEngine.SocialPlatforms;
using GooglePlayGames;

public class PlayGameCenter : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start, so it stays null until the first Start has run.
    /// </summary>
    public static PlayGameCenter instance;
    /// <summary>
    /// Set true only by a successful sign-in callback, and refreshed from
    /// Social.localUser.authenticated whenever a UI is requested.
    /// </summary>
    public bool isLogIn;
	
	private static string gamecenterLeaderboardScoreID = "kick_longer";
    private static string gamecenterLeaderboardPerfectID = "Kick_perfect";
    private static string[] gamecenterAchievementIDs = new string[]{
        "Kick_1Dead",
        "Kick_10Dead",
        "Kick_100Dead",
        "Kick_1000Dead",
        "Kick_10000Dead",
        "Kick_Front",
        "Kick_Back",
        "Kick_10Dribble",
        "Kick_100Dribble",
        "Kick_1000Dribble",
        "Kick_10000Dribble",
        "Kick_10Shoot",
        "Kick_100Shoot",
        "Kick_1000Shoot",
        "Kick_10000Shoot",
        "Kick_Boss1",
        "Kick_Boss2",
        "Kick_Boss3",
        "Kick_Boos4"       
    };

    private static Action<GooglePlayGames.BasicApi.UIStatus> _onAchievementUIDismissed;
    private static Action<bool> _onAuthenticateFinished;

    // Internal method for iOS achievements
    [DllImport("__Internal")]
    private static extern void _ReportAchievement(string achievementID, float progress);
    
    /// <summary>
    /// Achievements that CheckAchieve can unlock; GetAchieve maps each one to a platform ID string.
    /// </summary>
    public enum AchieveType
    {
        Kick_1Dead,
        Kick_10Dead,
        Kick_100Dead,
        Kick_1000Dead,
        Kick_10000Dead,
        Kick_Front,
        Kick_Back,
        Kick_10Dribble,
        Kick_100Dribble,
        Kick_1000Dribble,
        Kick_10000Dribble,
        Kick_10Shoot,
        Kick_100Shoot,
        Kick_1000Shoot,
        Kick_10000Shoot,
        Kick_Boss1,
        Kick_Boss2,
        Kick_Boss3,
        Kick_Boss4,
    };
    /// <summary>
    /// Gameplay events passed to CheckAchieve: DEAD, DRIBBLE and SHOOT are counters, and the rest
    /// are one-time flags.
    /// </summary>
    public enum CheckAchiveType
    {
        DEAD,
        DEAD_FRONT,
        DEAD_BACK,
        DRIBBLE,
        SHOOT,
        KILL_BOSS_1,
        KILL_BOSS_2,
        KILL_BOSS_3,
        KILL_BOSS_4
    };
    
    /// <summary>
    /// Chooses which leaderboard ReportScore posts to.
    /// </summary>
    public enum ReportType
    {
        SCORE,
        PERFECT
    }

    /// <summary>
    /// Registers this component as instance, then signs in unless isLogIn is already true.
    /// </summary>
    void Start()
    {
        instance = this;
        if(!isLogIn) {
            SignIn();
        }
    }
    
    /// <summary>
    /// Activates PlayGamesPlatform as Unity's Social implementation, then authenticates.
    /// Authenticate returns at once, and isLogIn turns true only later in the callback; a failure
    /// is only logged.
    /// </summary>
    public void SignIn() {
        PlayGamesPlatform.DebugLogEnabled = true;
        Debug.Log("Google Play Games activate before");
        PlayGamesPlatform.Activate();
        Debug.Log("Google Play Games activate after");
        Social.localUser.Authenticate((bool success) => {
            if(success) {
                Debug.Log("Google Play Games Log in success");
                isLogIn = true;
            } else {
                Debug.Log("Google Play Games Log in fail");
            }
        });
        Debug.Log("Google Play Games activate end");
    }
    
    /// <summary>
    /// Refreshes isLogIn from the live auth state. When the user is not signed in, it starts
    /// sign-in and does not open the UI, so the caller must request the UI again afterwards.
    /// </summary>
    public void ShowAchievementUI() {
        isLogIn = Social.localUser.authenticated;
        
        if(!isLogIn) {
            SignIn();
        } else {
            Social.ShowAchievementsUI();
        }
    }

    /// <summary>
    /// Uses the same sign-in check as ShowAchievementUI; passing null as the leaderboard ID asks
    /// Play Games to show all leaderboards.
    /// </summary>
    public void ShowLeaderboardUI() {
        isLogIn = Social.localUser.authenticated;
        
        if(!isLogIn) {
            SignIn();
        } else {
            PlayGamesPlatform.Instance.ShowLeaderboardUI(null, (obj) => {
                Debug.Log("**** ShowLeaderboardUI Result === > " + obj);
            });
        }
    }

    /// <summary>
    /// Records one gameplay event and reports an achievement when that event reaches a threshold.
    /// </summary>
    public void CheckAchieve(CheckAchiveType cAchieveType)
    {
        switch(cAchieveType)
        {
            case CheckAchiveType.DEAD:
            // The count is incremented and saved before the threshold check, so every call is
            // persisted whether or not an achievement fires.
            int currentDeadNumber = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.DEAD);
            currentDeadNumber += 1;
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEAD, currentDeadNumber);
            // Thresholds are matched exactly, so only the call that makes the count equal a
            // threshold reports. A stored 9 becomes 10 and unlocks Kick_10Dead, while a stored 10
            // becomes 11 and unlocks nothing.
            switch(currentDeadNumber)
            {
                case 1:
                    GetAchieve(AchieveType.Kick_1Dead);
                    break;
                case 10:
                    GetAchieve(AchieveType.Kick_10Dead);
                    break;
                case 100:
                    GetAchieve(AchieveType.Kick_100Dead);
                    break;
                case 1000:
                    GetAchieve(AchieveType.Kick_1000Dead);
                    break;
                case 10000:
                    GetAchieve(AchieveType.Kick_10000Dead);
                    break;
            }     
            break;
            case CheckAchiveType.DEAD_FRONT:
            // One-time flag: only a stored false.ToString(), which is "False", flips to "True" and
            // reports. Any other stored value skips the report, so the achievement is sent at most
            // once.
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.DEADFRONT).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEADFRONT, true.ToString());
                GetAchieve(AchieveType.Kick_Front);
            }
            break;
            case CheckAchiveType.DEAD_BACK:
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.DEADBACK).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DEADBACK, true.ToString());
                GetAchieve(AchieveType.Kick_Back);
            }
            break;
            case CheckAchiveType.DRIBBLE:
            // The dribble thresholds start at 10, so a single dribble unlocks nothing.
            int currentDribbleNumber = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.DRIBBLE);
            currentDribbleNumber += 1;
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.DRIBBLE, currentDribbleNumber);
            switch(currentDribbleNumber)
            {
                case 10:
                    GetAchieve(AchieveType.Kick_10Dribble);
                break;
                case 100:
                    GetAchieve(AchieveType.Kick_100Dribble);
                break;
                case 1000:
                    GetAchieve(AchieveType.Kick_1000Dribble);
                break;
                case 10000:
                    GetAchieve(AchieveType.Kick_10000Dribble);
                break;
            }            
            break;
            case CheckAchiveType.SHOOT:
            int currentShootNumber = DataIOUtil.GetSaveDataByInt(E.SAVEDATA_TYPE.SHOOT);
            currentShootNumber += 1;
            DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.SHOOT, currentShootNumber);
            switch(currentShootNumber)
            {
                case 10:
                    GetAchieve(AchieveType.Kick_10Shoot);
                break;
                case 100:
                    GetAchieve(AchieveType.Kick_100Shoot);
                break;
                case 1000:
                    GetAchieve(AchieveType.Kick_1000Shoot);
                break;
                case 10000:
                    GetAchieve(AchieveType.Kick_10000Shoot);
                break;
            }            
            break;
            // Each boss flag works like the front and back flags above.
            case CheckAchiveType.KILL_BOSS_1:
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.KILLBOSS1).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS1, true.ToString());
                GetAchieve(AchieveType.Kick_Boss1);
            }
            break;
            case CheckAchiveType.KILL_BOSS_2:
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.KILLBOSS2).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS2, true.ToString());
                GetAchieve(AchieveType.Kick_Boss2);
            }
            break;
            case CheckAchiveType.KILL_BOSS_3:
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.KILLBOSS3).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS3, true.ToString());
                GetAchieve(AchieveType.Kick_Boss3);
            }
            break;
            case CheckAchiveType.KILL_BOSS_4:
            if(DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.KILLBOSS4).Equals(false.ToString()))
            {
                DataIOUtil.SetSaveData(E.SAVEDATA_TYPE.KILLBOSS4, true.ToString());
                GetAchieve(AchieveType.Kick_Boss4);
            }
            break;
        }
        
    }

    /// <summary>
    /// Turns an AchieveType into its platform achievement ID and reports 100 percent progress,
    /// which unlocks it outright. A type with no matching case leaves the ID as string.Empty.
    /// </summary>
    public void GetAchieve(AchieveType aType)
    {
        string achievementId = string.Empty;
        switch(aType)
        {
            case AchieveType.Kick_1Dead:
            achievementId = "YOUR_ACHIEVEMENT_ID_01";
            break;
            case AchieveType.Kick_10Dead:
            achievementId = "YOUR_ACHIEVEMENT_ID_02";
            break;
            case AchieveType.Kick_100Dead:
            achievementId = "YOUR_ACHIEVEMENT_ID_03";
            break;
            case AchieveType.Kick_1000Dead:
            achievementId = "YOUR_ACHIEVEMENT_ID_04";
            break;
            case AchieveType.Kick_10000Dead:
            achievementId = "YOUR_ACHIEVEMENT_ID_05";
            break;
            case AchieveType.Kick_Front:
            achievementId = "YOUR_ACHIEVEMENT_ID_06";
            break;
            case AchieveType.Kick_Back:
            achievementId = "YOUR_ACHIEVEMENT_ID_07";
            break;
            case AchieveType.Kick_10Dribble:
            achievementId = "YOUR_ACHIEVEMENT_ID_08";
            break;
            case AchieveType.Kick_100Dribble:
            achievementId = "YOUR_ACHIEVEMENT_ID_09";
            break;
            case AchieveType.Kick_1000Dribble:
            achievementId = "YOUR_ACHIEVEMENT_ID_10";
            break;
            case AchieveType.Kick_10000Dribble:
            achievementId = "YOUR_ACHIEVEMENT_ID_11";
            break;
            case AchieveType.Kick_10Shoot:
            achievementId = "YOUR_ACHIEVEMENT_ID_12";
            break;
            case AchieveType.Kick_100Shoot:
            achievementId = "YOUR_ACHIEVEMENT_ID_13";
            break;
            case AchieveType.Kick_1000Shoot:
            achievementId = "YOUR_ACHIEVEMENT_ID_14";
            break;
            case AchieveType.Kick_10000Shoot:
            achievementId = "YOUR_ACHIEVEMENT_ID_15";
            break;
            case AchieveType.Kick_Boss1:
            achievementId = "YOUR_ACHIEVEMENT_ID_16";
            break;
            case AchieveType.Kick_Boss2:
            achievementId = "YOUR_ACHIEVEMENT_ID_17";
            break;
            case AchieveType.Kick_Boss3:
            achievementId = "YOUR_ACHIEVEMENT_ID_18";
            break;
            case AchieveType.Kick_Boss4:
            achievementId = "YOUR_ACHIEVEMENT_ID_19";
            break;
        }

	    // The callback captures achievementId and runs after the report completes; it only logs
	    // the outcome.
	    Social.ReportProgress(achievementId , 100, (bool success) =>
        {
            if (success)
            {
                Debug.Log("success ahievementId - " + achievementId);
            }
            else
            {
                Debug.Log("fail ahievementId");
            }
	    });
    }

    /// <summary>
    /// Posts a score to the leaderboard chosen by rType.
    /// </summary>
    public void ReportScore(ReportType rType, float score)
    {
        // The cast drops the fraction toward zero: 12.9 becomes 12, and -3.7 becomes -3.
        long scoreLong = (long)score;
        string rankID = string.Empty;
        switch(rType)
        {
            case ReportType.SCORE:
            rankID = "YOUR_LEADERBOARD_ID_SCORE";
            break;
            case ReportType.PERFECT:
            rankID = "YOUR_LEADERBOARD_ID_PERFECT";
            break;
        }
        // The report is asynchronous; success or failure is only logged, and nothing retries.
        Social.ReportScore(scoreLong, rankID, (bool success) => {
            if(success)
            {
                Debug.Log("Google Play games ReportScore Success");
            }
            else
            {
                Debug.Log("Google Play games ReportScore Failed");
            }
        });
    }
}
