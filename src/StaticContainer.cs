/*
 * Static state shared between scenes for challenge mode and the leaderboard: the player's score
 * and rank, the ranker lists, busy flags and short status strings. Two callbacks receive
 * leaderboard results. The score callback starts loading the player's own profile, and the ranker
 * callback marks profiles stale and stores the ranker lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

public static class StaticContainer
{
	public static int deathCount = 0;
	public static bool isChallengeMode = false;
	public static int challengeScore = 0;
	public static Sprite challengeProfileSprite = null;

	public static float gamecenterScore = 0f;
	public static float gamecenterRank = 0f;
	public static bool isConnectingScore = false;
	public static bool isConnectingRank = false;
	public static bool isReadyRankerInfos = false;
	public static Dictionary<int, List<IScore>> highRankerDic = null;
	public static Dictionary<int, List<IScore>> lowRankerDic = null;

	public static string myScoreLog = "-";
	public static string rankersLog = "-";
	public static Vector3 rememberkickOffButtonPos = Vector3.zero;

	/// <summary>
	/// The connecting flag clears first, whatever the outcome. On success the score and rank are
	/// stored as floats, so rank 3 becomes 3f, which the ranker callback then compares with 1f. Any
	/// exception from the rank request is swallowed.
	/// </summary>
	public static void GetGamecenterScoreCallback(bool isSuccess, IScore iscore)
	{
		isConnectingScore = false;
		if(isSuccess == false)
		{
			Debug.Log("GetGamecenterScoreCallback Result : False " + isSuccess);
			myScoreLog = "My score call back - fail";
		}
		else if(isSuccess == true)
		{
			myScoreLog = "My score call back - success";
			StaticContainer.gamecenterScore = (float)iscore.value;
			StaticContainer.gamecenterRank = (float)iscore.rank;
			Debug.Log ("ProfileLoader > ready");
			ProfileLoader.instance.LoadMyProfile (iscore.userID);
			try {				
				RankingManager.instance.CallRankUserInfo ();
			}
			catch {
			}
		}
	}

	public static void GetGamecenterRankerCallback(Dictionary<int, List<IScore>> highRankers, Dictionary<int, List<IScore>> lowRankers)
	{
		isConnectingRank = false;
		myScoreLog = "Rankers call back - fail0";
		// At rank 1 only lowRankers must be non-empty; at any other rank only highRankers must be.
		// For example, rank 5 with an empty highRankers list logs fail2 and leaves the stored
		// lists unchanged.
		if(highRankers == null && lowRankers == null)
		{
			myScoreLog = "Rankers call back - fail1";
		}
		else if( StaticContainer.gamecenterRank != 1f && highRankers.Count == 0) {
			myScoreLog = "Rankers call back - fail2";
		}
		else if( StaticContainer.gamecenterRank == 1f && lowRankers.Count == 0) {
			myScoreLog = "Rankers call back - fail3";
		}
		else {
			myScoreLog = "Rankers call back - success";
			ProfileLoader.instance.SetNeedProfiles ();
			StaticContainer.isReadyRankerInfos = true;
			StaticContainer.highRankerDic = highRankers;
			StaticContainer.lowRankerDic = lowRankers;
		}
	}
}
