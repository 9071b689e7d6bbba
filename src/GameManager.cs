/*
 * Runs the play scene's score, coins and start sequence. Awake loads best score, coins, tutorial
 * and sound flags from saved data, and raises the saved high score to the leaderboard score when
 * that is higher. Start resets time scale and runs CoPlayerReady, which either plays the start
 * direction or walks the player in and enables the start button. RecordScore adds points, saves a
 * new best as soon as it is passed and sets isRenewBestScore, which ShowMedalAndFaceBook and
 * CheckBestScoreMove later read. Other scripts reach it through instance, set in Awake and cleared
 * in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour {

  public static GameManager instance;

  public UIManager uiManager;
  public PlayerManager pManager;
  public BallManager bManager;
  public TouchManager tManager;
  public PopupManager popupManager;
  public DirectionManager directionManager;
  public BonusManager bonusManager;

  public UnScaledTimeParticle renewUnScaledParticle;
  public UnScaledTimeParticle pollenUnScaledParticle;
  
  public Animator pAnimator;
  public Animator medalAnimator;
  public Animator bestScoreTextAnimator;
  public Animator facebookAnimator;
  public Animator twitterAnimator;
  public Animator everyPlayShareAnimator;

  public Text scoreText;
  public Text bestScoreText;

  public AudioSource BGMSource;

  [HideInInspector]
  public bool canRevival = true;

  public bool isStopRecord;
  public bool isPerfect;
  public bool isBossAppear;

  public int enemyCount;
  public float score;

  [HideInInspector]
  public bool isRenewBestScore;

  Vector3 tempPos;

  StringBuilder sb;

  static Dictionary<string, int> pf;

  #region LIFE_CYCLE
  void Awake () {

    instance = this;
    
    bestScoreText.text = DataIOUtil.GetSaveDataByString (E.SAVEDATA_TYPE.HIGHSCORE);
    uiManager.SetCoinText (DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.COIN));
    ShopManager.instance.InitShopData ();

    // Only the exact strings "True" and "False" change isTutorial; any other saved value leaves
    // the field as it was.
    switch (DataIOUtil.GetSaveDataByString (E.SAVEDATA_TYPE.TUTORIAL)) {
      case "True":
        tManager.isTutorial = true;
        break;
      case "False":
        tManager.isTutorial = false;
        break;
    }

    uiManager.InitializeSoundOnOff (DataIOUtil.GetSaveDataByString (E.SAVEDATA_TYPE.SOUNDONOFF));
    uiManager.InitializeEveryPlayOnOff (PlayerPrefs.GetString ("EveryPlayOnOff", "On"));

    int savedHighScore = DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE);

    // A null localUserScore skips the sync. Otherwise the saved score is raised, never lowered:
    // saved 120 and leaderboard 150 stores 150, while saved 200 and leaderboard 150 keeps 200.
    if (GameCenterManager.localUserScore != null) {

      int gcLocalUserScore = (int)GameCenterManager.localUserScore.value;

      if (savedHighScore < gcLocalUserScore) {
        DataIOUtil.SetSaveData (E.SAVEDATA_TYPE.HIGHSCORE, gcLocalUserScore);
      }
    }
  }

  void Start () {

    EnemyManager.instance.InitializeData ();

    sb = new StringBuilder ();

    // Time.timeScale is global and stays set across scene loads, and the exit and pause popups set
    // it to 0, so a reloaded scene would start frozen without this reset.
    Time.timeScale = 1.0f;

    StartCoroutine (CoPlayerReady ());

    if (StaticContainer.isChallengeMode) {

      RankingManager.instance.SetChallenge ();
    }
  }

  /// <summary>
  /// Each frame adds deltaTime to t at rate 1, so the walk to x = -6 takes about one second of
  /// scaled time. Vector3.Lerp clamps t, so the last frame lands exactly on endPos even when t
  /// passes 1.
  /// </summary>
  IEnumerator CoPlayerReady () {

    if (UIManager.isFirstStart) {

      directionManager.PlayDirection (DirectionManager.DirectionType.START);
    }
    else {
      pAnimator.SetTrigger ("Run");
      yield return null;

      float t = 0.0f;
      float rate = 1.0f;

      Vector3 startPos = pManager.transform.position;
      Vector3 endPos = startPos;
      endPos.x = -6.0f;

      while (t < 1.0f) {

        t += Time.deltaTime * rate;

        tempPos = Vector3.Lerp (startPos, endPos, t);

        pManager.transform.position = tempPos;

        yield return null;
      }

      pAnimator.SetTrigger ("Idle");

      uiManager.SetStartButtonInteractable (true);

      // The ranking button appears only once a positive high score is saved and never in challenge
      // mode.
      if (DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE) > 0 &&
        !StaticContainer.isChallengeMode) {

        RankingManager.instance.ShowRankingButton ();
      }
    }
  }
  #endregion

  #region SCORE
  /// <summary>
  /// Points above 10 also go to the bonus manager, so exactly 10 does not. Each call compares the
  /// running total with the saved high score and saves it as soon as it is passed. With "#,#", 1234
  /// shows as "1,234" in cultures that group with commas.
  /// </summary>
  public void RecordScore (int plus) {

    score += plus;

    if (plus > 10)
      bonusManager.GetBonus (plus);

    if (score > DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.HIGHSCORE)) {

      isRenewBestScore = true;

      DataIOUtil.SetSaveData (E.SAVEDATA_TYPE.HIGHSCORE, score);
      bestScoreText.text = score.ToString ("#,#");
    }

    scoreText.text = score.ToString ("#,#");

    RankingManager.instance.CheckChallengeReward ();
  }
  #endregion

  /// <summary>
  /// Stops recording before reloading the "Game" scene, which recreates these managers and runs
  /// Start again.
  /// </summary>
  public void ReStart () {

    EveryPlayManager.instance.StopEveryPlay ();

    Application.LoadLevel ("Game");
  }

  /// <summary>
  /// Both share animators always get the trigger. Medal and particles need a new best score, and
  /// the recording share button needs the recording option on.
  /// </summary>
  public void ShowMedalAndFaceBook () {

    facebookAnimator.SetTrigger ("RenewScore");
    twitterAnimator.SetTrigger ("RenewScore");

    if (isRenewBestScore) {

      medalAnimator.SetTrigger ("MedalScaleDown");

      renewUnScaledParticle.Play ();
    }

    if (UIManager.isEveryPlayOnOff) {

      tManager.recAnimator.SetTrigger ("RecordOff");

      everyPlayShareAnimator.SetTrigger ("EveryPlayScaleUp");
    }
  }

  public void CheckBestScoreMove () {

    bestScoreTextAnimator.SetTrigger ("BestScoreTextMove");

    if (isRenewBestScore)
      pollenUnScaledParticle.Play ();
  }

  /// <summary>
  /// Reads the saved total, adds the amount and writes it back: 50 saved plus 20 gives 70. A
  /// negative amount lowers the total the same way.
  /// </summary>
  public void GetCoin (int _coin) {

    var totalCoin = DataIOUtil.GetSaveDataByInt (E.SAVEDATA_TYPE.COIN) + _coin;

    DataIOUtil.SetSaveData (E.SAVEDATA_TYPE.COIN, totalCoin);
    uiManager.SetCoinText (totalCoin);
  }

  /// <summary>
  /// Clearing instance keeps other scripts from reaching this object after the scene unloads.
  /// </summary>
  void OnDestroy () {

    instance = null;
  }
}
