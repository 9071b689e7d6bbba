/*
 * Drives the leaderboard popup and the challenge board shown during play, with shared state held
 * in StaticContainer and the class reached through its static instance. Start compares the cached
 * leaderboard score with the saved high score. If they differ, it reports the high score and
 * reloads the local user's score. If they match but the neighbouring rankers are not loaded, it
 * fetches them instead. InitRankingPopup fills consecutive rows of parallel UI arrays: higher
 * rankers first, then the player, then lower rankers. Choosing a higher ranker calls
 * SelectChallenge and SetChallenge, and CheckChallengeReward later compares the game score against
 * that stored challenge score.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class RankingManager : MonoBehaviour {
	/// <summary>
	/// Set in Awake and cleared in OnDestroy, so callers get null once this object is destroyed.
	/// </summary>
	public static RankingManager instance;

	private Color32 firstGradeScoreTitleColor = new Color32 (203, 115, 37, 255);
	private Color32 secondGradeScoreTitleColor = new Color32 (6, 116, 147, 255);
	private Color32 thirdGradeScoreTitleColor = new Color32 (154, 46, 15, 255);
	private Color32 myGradeScoreTitleColor = new Color32 (78, 168, 220, 255);
	private Color32 defaultScoreTitleColor = new Color32 (2, 50, 122, 255);

	public GameObject rankingButtonObj;
	/// <summary>
	/// All of these per-row arrays share one index. Each needs at least as many entries as there
	/// are higher rankers, plus one for the player, plus lower rankers, because InitRankingPopup
	/// writes by that index without checking.
	/// </summary>
	public GameObject[] userInfoObjs;
	public Image[] userInfoBgImages;	// 边框图片
	public Text[] rankTexts;
	public Text[] idTexts;
	public Text[] scoreTitleTexts;
	public Text[] scoreValueTexts;
	public Image[] profileImages;	// 头像图片
	public GameObject[] bgObjs;
	public GameObject[] meObjs;
	public GameObject[] challengeButtonObjs;
	public GameObject[] profileImageLoadingObjs;
	public GameObject firstGradeMedalObj;
	public GameObject secondGradeMedalObj;
	public GameObject thirdGradeMedalObj;
	public Sprite firstGradeBgSprite;
	public Sprite secondGradeBgSprite;
	public Sprite thirdGradeBgSprite;
	public Sprite defaultGradeBgSprite;
	public Sprite defaultProfileSprite;

	public GameObject rankingBoardObj;
	public Image rankingBoardProfileImage;
	public Text rankingBoardChallengeScoreText;
	public GameObject rankingBoardLightObj;
	public GameObject rankingBoardWinTextObj;
	public GameObject rankingBoardProfileObj;
	public GameObject rankingBoardChallengeScoreTextObj;
	public GameObject rankingBoardSuccessObj;

	public Text errorText;
	public GameObject userInfoGroupObj;

	void Awake () {
		instance = this;
	}
	void Start () {
		// Handles only one of the two reloads per Start. Once the score callback has run, the
		// ranker fetch waits for a later Start or for InitRankingPopup.
		if (StaticContainer.gamecenterScore != DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE)) {
			PlayGameCenter.instance.ReportScore (PlayGameCenter.ReportType.SCORE, DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE));
			StartCoroutine(GameCenterManager.instance.CoLoadLocalUserScore(StaticContainer.GetGamecenterScoreCallback));
		} else if (StaticContainer.isReadyRankerInfos == false) {
			StartCoroutine(GameCenterManager.instance.CoGetRankedScore((int)StaticContainer.gamecenterRank, StaticContainer.GetGamecenterRankerCallback));
		}
	}

	/// <summary>
	/// 挑战模式是否击败对方结果显示
	/// </summary>
	public void CheckChallengeReward ()
	{
		// 没有挑战对手便退出
		if (StaticContainer.isChallengeMode == false) {
			return;
		}

		// 达到挑战分数的80%以上，显示发光效果
		if (GameManager.instance.score > StaticContainer.challengeScore * 0.8f) {
			rankingBoardLightObj.SetActive (true);
		}

		// 超过挑战分数的时候显示结果、赠送金币
		if (GameManager.instance.score > StaticContainer.challengeScore) {
			GameManager.instance.GetCoin (100);

			// Play Sound
			SFXManager.instance.SFXPlay (SFXManager.SFXType.GetAdCoin);

			// "挑战成功" 效果
			rankingBoardLightObj.SetActive (false);
			rankingBoardProfileObj.SetActive (false);
			rankingBoardWinTextObj.SetActive (true);
			rankingBoardChallengeScoreTextObj.SetActive (false);
			rankingBoardSuccessObj.SetActive (true);

			// 挑战结束
			StaticContainer.isChallengeMode = false;
		}
	}
	/// <summary>
	/// Hides the light, success and win objects left from an earlier challenge before the new
	/// opponent is shown.
	/// </summary>
	public void SetChallenge () {
		// 关闭全部、开启挑战模式
		StaticContainer.isChallengeMode = true;
		rankingBoardLightObj.SetActive (false);
		rankingBoardSuccessObj.SetActive (false);
		rankingBoardWinTextObj.SetActive (false);
		// 对手头像
		rankingBoardProfileImage.sprite = StaticContainer.challengeProfileSprite;
		rankingBoardProfileObj.SetActive (true);
		// 对手分数
		rankingBoardChallengeScoreText.text = StaticContainer.challengeScore.ToString ();
		// Resets the colour so the score text is always white when a new challenge starts.
		rankingBoardChallengeScoreText.color = Color.white;
		rankingBoardChallengeScoreTextObj.SetActive (true);
		// 挑战模式被激活
		rankingBoardObj.SetActive (true);
	}

	/// <summary>
	/// 选择排名榜上的一人接受挑战
	/// </summary>
	public void SelectChallenge (int index)
	{
		// The score is read back from the row's label, so the row must already have been filled by
		// InitRankingPopup.
		StaticContainer.challengeScore = int.Parse (scoreValueTexts [index].text);
		// While that row's picture is still loading, the default sprite stands in and the row
		// index is handed to ProfileLoader.
		if (ProfileLoader.instance.isConnectingProfiles [index]) {
			StaticContainer.challengeProfileSprite = defaultProfileSprite;
			ProfileLoader.instance.WaitRankingBoardProfileImage (index);
		} else {
			StaticContainer.challengeProfileSprite = profileImages [index].sprite;	
		}
		SetChallenge ();
		PopupManager.instance.ClosePopup ();
		instance.HideRankingButton ();
	}

	public void ShowRankingButton () {
		rankingButtonObj.SetActive (true);
	}
	public void HideRankingButton () {
		rankingButtonObj.SetActive (false);
	}

	public void ClickRankingButton () {
		InitRankingPopup ();
	}

	public void SubmitRanking () {
		PlayGameCenter.instance.ReportScore (PlayGameCenter.ReportType.SCORE, GameManager.instance.score);
		GameManager.instance.GetCoin (100);

		// 打开新纪录提交确认框
		PopupManager.instance.ClosePopup ();
		PopupManager.instance.OpenPopup (PopupManager.PopupType.NEWRECORD_DONE);
	}

	public void CallRankUserInfo () {
		StartCoroutine(GameCenterManager.instance.CoGetRankedScore((int)StaticContainer.gamecenterRank, StaticContainer.GetGamecenterRankerCallback));
	}

	/// <summary>
	/// Each of the three guards below still opens the popup, with the row group hidden and a
	/// message in errorText. The second and third guards also start a reload, so a later click can
	/// reach the full list.
	/// </summary>
	public void InitRankingPopup () {
		// 未连接Google Play Games时
		if (Social.localUser.authenticated == false) {
			// 提示错误信息。
			errorText.text = "Google Play Games に繋がっていません。\n\nGoogle Play Games にログインしてから再度試して下さい。";
			userInfoGroupObj.SetActive (false);
			PopupManager.instance.OpenPopup (PopupManager.PopupType.RANKING);
			return;
		}
		// 成绩不一样的话
		if (StaticContainer.gamecenterScore != DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE)) {
			// 错误信息显示
			errorText.text = "サーバーからスコアを読み込んでいます。\n\nしばらくしてから再度試してください。";
			userInfoGroupObj.SetActive (false);
			// 排名信息加载
			PlayGameCenter.instance.ReportScore (PlayGameCenter.ReportType.SCORE, DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE));
			StartCoroutine(GameCenterManager.instance.CoLoadLocalUserScore(StaticContainer.GetGamecenterScoreCallback));
			PopupManager.instance.OpenPopup (PopupManager.PopupType.RANKING);
			return;
		}
		if (StaticContainer.isReadyRankerInfos == false) {
			// 显示错误信息
			errorText.text = "サーバーからスコアを読み込んでいます。\n\nしばらくしてから再度試してください。";
			userInfoGroupObj.SetActive (false);
			// 排名信息加载
			StartCoroutine(GameCenterManager.instance.CoGetRankedScore((int)StaticContainer.gamecenterRank, StaticContainer.GetGamecenterRankerCallback));
			PopupManager.instance.OpenPopup (PopupManager.PopupType.RANKING);
			return;
		}
		errorText.text = string.Empty;

		// Next free row index, carried through all three sections so that rows are contiguous.
		int userCount = 0;
		// 玩家信息初始化
		for (int i=0;i<userInfoObjs.Length;i++) {
			userInfoObjs [i].SetActive (false);
			bgObjs [i].SetActive (true);
			challengeButtonObjs [i].SetActive (true);
			meObjs [i].SetActive (false);
			profileImages [i].sprite = defaultProfileSprite;
		}
		// All medals are hidden first, then SetMedal turns on only those whose rank appears in the
		// list.
		firstGradeMedalObj.SetActive (false);
		secondGradeMedalObj.SetActive (false);
		thirdGradeMedalObj.SetActive (false);
		// 显示玩家信息
		userInfoGroupObj.SetActive (true);

		// 排名高于自己的玩家信息排列
		foreach (var highRanker in StaticContainer.highRankerDic.OrderByDescending (kvp => kvp.Key)) {
			foreach (var ranker in highRanker.Value.OrderBy(pair => pair.rank)) {
				SetMedal (ranker.rank);
				// Only queues the profile load for this row; the loads are started together by
				// StartProfilePromise at the end.
				ProfileLoader.instance.LoadProfile (userCount, ranker.userID);
				userInfoBgImages [userCount].sprite = GetUserInfoBackground (userCount, ranker.rank);
				rankTexts [userCount].text = ranker.rank.ToString ();
				rankTexts [userCount].color = Color.black;
				idTexts [userCount].color = Color.black;
				scoreTitleTexts [userCount].color = GetScoreTitleColor (ranker.rank);
				scoreValueTexts [userCount].text = ranker.value.ToString ();
				scoreValueTexts [userCount].color = Color.black;
				userInfoObjs [userCount].SetActive (true);
				userCount++;
			}
		}
		// 显示自己的信息
		SetMedal ((int)StaticContainer.gamecenterRank);
		bgObjs [userCount].SetActive (false);
		meObjs [userCount].SetActive (true);
		challengeButtonObjs [userCount].SetActive (false);
		rankTexts [userCount].text = StaticContainer.gamecenterRank.ToString ();
		rankTexts [userCount].color = Color.white;
		idTexts [userCount].color = Color.white;
		scoreTitleTexts [userCount].color = myGradeScoreTitleColor;
		scoreValueTexts [userCount].text = StaticContainer.gamecenterScore.ToString ();
		scoreValueTexts [userCount].color = Color.white;
		userInfoObjs [userCount].SetActive (true);
		// An empty name means the player's own profile has not loaded yet. The row shows "loading"
		// with the default picture and requests the load.
		if (ProfileLoader.instance.myName.Length > 0) {
			idTexts [userCount].text = ProfileLoader.instance.myName;
			if (ProfileLoader.instance.isDefaultImage == true) {
				profileImages [userCount].sprite = defaultProfileSprite;
			} else {
				profileImages [userCount].sprite = ProfileLoader.instance.myProfileImage;
			}
		} else {
			idTexts [userCount].text = "loading";
			profileImages [userCount].sprite = defaultProfileSprite;
			ProfileLoader.instance.LoadMyProfile (GameCenterManager.localUserScore.userID);
		}
		userCount++;

		// 排名低于自己的玩家信息排列
		foreach (var lowRanker in StaticContainer.lowRankerDic.OrderByDescending (kvp => kvp.Key)) {
			foreach (var ranker in lowRanker.Value.OrderBy(pair => pair.rank)) {
				SetMedal (ranker.rank);
				ProfileLoader.instance.LoadProfile (userCount, ranker.userID);
				// Lower rankers cannot be challenged, so only rows above the player keep the
				// button turned on in the reset loop.
				challengeButtonObjs [userCount].SetActive (false);
				userInfoBgImages [userCount].sprite = GetUserInfoBackground (userCount, ranker.rank);
				rankTexts[userCount].text = ranker.rank.ToString ();
				rankTexts [userCount].color = Color.black;
				idTexts [userCount].color = Color.black;
				scoreTitleTexts [userCount].color = GetScoreTitleColor (ranker.rank);
				scoreValueTexts [userCount].text = ranker.value.ToString ();
				scoreValueTexts [userCount].color = Color.black;
				userInfoObjs [userCount].SetActive (true);
				userCount++;
			}
		}
		// Called once, after every row has queued its load.
		ProfileLoader.instance.StartProfilePromise ();
		PopupManager.instance.OpenPopup (PopupManager.PopupType.RANKING);
	}

	/// <summary>
	/// The medals are single objects, not one per row. Ranks other than 1 to 3 change nothing.
	/// </summary>
	private void SetMedal (int rank) {
		switch (rank) {
		case 1:
			firstGradeMedalObj.SetActive (true);
			break;
		case 2:
			secondGradeMedalObj.SetActive (true);
			break;
		case 3:
			thirdGradeMedalObj.SetActive (true);
			break;
		}
	}

	private Color32 GetScoreTitleColor (int rank)
	{
		switch (rank) {
		case 1:
			return firstGradeScoreTitleColor;
		case 2:
			return secondGradeScoreTitleColor;
		case 3:
			return thirdGradeScoreTitleColor;
		default:
			return defaultScoreTitleColor;
		}
	}

	/// <summary>
	/// The rank background applies only to the first three rows. For example, rank 2 at row 1 gets
	/// the second-grade sprite, but rank 3 at row 3 gets the default sprite while its title colour
	/// from GetScoreTitleColor stays third-grade.
	/// </summary>
	private Sprite GetUserInfoBackground (int userIndex, int rank) {
		if (userIndex > 2) {
			return defaultGradeBgSprite;
		}
		switch (rank) {
		case 1:
			return firstGradeBgSprite;
		case 2:
			return secondGradeBgSprite;
		case 3:
			return thirdGradeBgSprite;
		default:
			return defaultGradeBgSprite;
		}
	}

	private void OnDestroy () {
		instance = null;
	}
}
