/*
 * Opens and closes the scene's popups and routes the back key, Escape or K, to them. The shown
 * popup is curPopupType. Opening another on top moves the shown one into tempPopupType, so one
 * lower popup is remembered and closing the top one brings it back. The exit and pause popups stop
 * game time by saving Time.timeScale and setting it to 0, then restore the saved value on close.
 * OnApplicationPause opens the exit popup when the app leaves mid-game, schedules a local
 * notification and, on return, resets some state after a long absence.
 */
using UnityEngine;

public class PopupManager : MonoBehaviour {

  public static PopupManager instance;

  public GameObject ballTouchObj;

  public PopupTextManager exitPopupTextManager;
  public PopupTextManager ratingPopupTextManager;
  public PopupTextManager tutorialPopupTextManager;
  public PopupTextManager gamecenterPopupTextManager;

  public GameObject continuePopupObj;
  public GameObject optionPopupObj;
  public GameObject noAdsPopupObj;

  public GameObject pausePopupObj;
  public GameObject pauseButonObj;

  public GameObject shopPopupObj;
  public GameObject boostItemPopupObj;
  public GameObject rankingPopupObj;
  public GameObject newRecordRequestPopupObj;
  public GameObject newRecordDonePopupObj;
  public GameObject inhousePopupObj;
  public GameObject advanceReservationObj;

  public RectTransform readyButtonRectTr;
  public RectTransform kickOffButtonRectTr;

  /// <summary>
  /// While true, Update, OpenPopup and ClosePopup all return at once, so no popup opens or closes.
  /// </summary>
  [HideInInspector]
  public bool isBlockBackKey;

  /// <summary>
  /// True while any popup is shown. It stays true after closing a top popup while a lower one is
  /// stacked.
  /// </summary>
  bool isShowPopup;

  #region Enum
  public enum PopupType {

    NULL,
    EXIT,
    RATING,
    TUTORIAL,
    GAMECENTER,
    CONTINUE,
    OPTION,
    NOADS,
    PAUSE,
    SHOP,
    BOOSTITEM,
    RANKING,
    NEWRECORD_REQUEST,
    NEWRECORD_DONE,
    INHOUSE,
    ADVANCE_RESERVATION
  }
  #endregion

  /// <summary>
  /// Both start as NULL, the enum's first member. A tempPopupType of NULL means no popup is stacked
  /// beneath the current one.
  /// </summary>
  PopupType curPopupType;
  PopupType tempPopupType;

  /// <summary>
  /// Time scale from before the exit or pause popup froze the game. Restoring it means a game
  /// running at 0.5 resumes at 0.5, not 1.
  /// </summary>
  float saveTimeScale;

  /// <summary>
  /// Wall-clock times used to measure how long the app stayed in the background.
  /// </summary>
  System.DateTime _pauseTime;
  System.DateTime _nowTime;
  System.TimeSpan _compareTime;

  #region LIFE_CYCLE
  void Awake () {

    instance = this;
  }

  void OnDestroy () {

    instance = null;
  }

  /// <summary>
  /// With no popup open, the back key first collapses an expanded menu. Otherwise it pauses a
  /// running game or offers exit from the title. With a popup open, it closes the top one.
  /// </summary>
  void Update () {

    if (Input.GetKeyDown (KeyCode.Escape) || Input.GetKeyDown (KeyCode.K)) {

      if (isBlockBackKey)
        return;

      if (!isShowPopup) {

        if (UIManager.instance.CheckExpandMenu ()) {

          UIManager.instance.CloseExpandMenu ();
        }
        else {

          if (TouchManager.instance.GetIsGameStart () &&
              !TouchManager.instance.IsGameEnd) {

            OpenPopup (PopupType.PAUSE);
          }
          else {

            OpenPopup (PopupType.EXIT);
          }
        }
      }
      else {
        ClosePopup ();
      }
    }
  }
  #endregion

  #region Pubilc Method
  /// <summary>
  /// When a popup is already shown, its type moves into tempPopupType before being replaced. NULL
  /// matches no case: the sound plays and isShowPopup becomes true, but no popup object changes.
  /// </summary>
  public void OpenPopup (PopupType pType) {

    if (isBlockBackKey)
      return;

    if (isShowPopup)
      tempPopupType = curPopupType;

    isShowPopup = true;

    SFXManager.instance.SFXPlay (SFXManager.SFXType.OpenPopup);

    switch (pType) {

      case PopupType.EXIT:
        curPopupType = PopupType.EXIT;
        ballTouchObj.SetActive (false);
        PlayerManager.instance.SetAnimatorUpdateMode (PlayerManager.UpdateMode.NORMAL);
        exitPopupTextManager.titleText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.EXITPOPUPTITLE);
        exitPopupTextManager.contentText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.EXITPOPUPCONTENT);
        exitPopupTextManager.button1Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.ANSWER1);
        exitPopupTextManager.button2Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.ANSWER4);

        // Text data can hold a literal backslash followed by n. Replacing it with a real line
        // break turns "A\\nB" into two lines. The same step repeats for each text field below.
        if (exitPopupTextManager.titleText.text.Contains ("\\n")) {

          exitPopupTextManager.titleText.text = exitPopupTextManager.titleText.text.Replace ("\\n", "\n");
        }

        if (exitPopupTextManager.contentText.text.Contains ("\\n")) {

          exitPopupTextManager.contentText.text = exitPopupTextManager.contentText.text.Replace ("\\n", "\n");
        }

        if (exitPopupTextManager.button1Text.text.Contains ("\\n")) {

          exitPopupTextManager.button1Text.text = exitPopupTextManager.button1Text.text.Replace ("\\n", "\n");
        }

        if (exitPopupTextManager.button2Text.text.Contains ("\\n")) {

          exitPopupTextManager.button2Text.text = exitPopupTextManager.button2Text.text.Replace ("\\n", "\n");
        }

        exitPopupTextManager.gameObject.SetActive (true);

        // The current scale is stored before it is zeroed so ClosePopup can restore it.
        saveTimeScale = Time.timeScale;

        Time.timeScale = 0.0f;
        break;

      case PopupType.RATING:
        curPopupType = PopupType.RATING;
        ratingPopupTextManager.titleText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.RATINGPOPUPTITLE);
        ratingPopupTextManager.contentText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.RATINGPOPUPCONTENT);

        if (ratingPopupTextManager.titleText.text.Contains ("\\n")) {

          ratingPopupTextManager.titleText.text = ratingPopupTextManager.titleText.text.Replace ("\\n", "\n");
        }

        if (ratingPopupTextManager.contentText.text.Contains ("\\n")) {

          ratingPopupTextManager.contentText.text = ratingPopupTextManager.contentText.text.Replace ("\\n", "\n");
        }

        ratingPopupTextManager.gameObject.SetActive (true);
        break;

      case PopupType.TUTORIAL:
        curPopupType = PopupType.TUTORIAL;
        tutorialPopupTextManager.titleText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.TUTORIALTITLE);
        tutorialPopupTextManager.button1Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.TUTORIALCONTENT1);

        if (tutorialPopupTextManager.titleText.text.Contains ("\\n")) {

          tutorialPopupTextManager.titleText.text = tutorialPopupTextManager.titleText.text.Replace ("\\n", "\n");
        }
        if (tutorialPopupTextManager.button1Text.text.Contains ("\\n")) {

          tutorialPopupTextManager.button1Text.text = tutorialPopupTextManager.button1Text.text.Replace ("\\n", "\n");
        }

        tutorialPopupTextManager.gameObject.SetActive (true);
        break;

      case PopupType.GAMECENTER:
        curPopupType = PopupType.GAMECENTER;
        gamecenterPopupTextManager.titleText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.GAMECENTERLOGINTITLE);
        gamecenterPopupTextManager.contentText.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.GAMECENTERLOGINCONTENT);
        gamecenterPopupTextManager.button1Text.text = DataIOUtil.GetTextData (E.TEXTDATA_TYPE.TUTORIALCONTENT1);

        if (gamecenterPopupTextManager.titleText.text.Contains ("\\n")) {

          gamecenterPopupTextManager.titleText.text = gamecenterPopupTextManager.titleText.text.Replace ("\\n", "\n");
        }
        if (gamecenterPopupTextManager.contentText.text.Contains ("\\n")) {

          gamecenterPopupTextManager.contentText.text = gamecenterPopupTextManager.contentText.text.Replace ("\\n", "\n");
        }

        gamecenterPopupTextManager.gameObject.SetActive (true);
        break;

      case PopupType.CONTINUE:
        curPopupType = PopupType.CONTINUE;
        continuePopupObj.gameObject.SetActive (true);
        break;

      case PopupType.OPTION:
        curPopupType = PopupType.OPTION;
        optionPopupObj.gameObject.SetActive (true);
        break;

      case PopupType.NOADS:
        curPopupType = PopupType.NOADS;
        noAdsPopupObj.gameObject.SetActive (true);
        break;

      case PopupType.PAUSE:
        curPopupType = PopupType.PAUSE;
        pauseButonObj.SetActive (false);
        ballTouchObj.SetActive (false);
        PlayerManager.instance.SetAnimatorUpdateMode (PlayerManager.UpdateMode.NORMAL);
        pausePopupObj.gameObject.SetActive (true);

        saveTimeScale = Time.timeScale;

        Time.timeScale = 0.0f;
        break;

      case PopupType.SHOP:
        curPopupType = PopupType.SHOP;

        UIManager.instance.CloseExpandMenu ();

        shopPopupObj.gameObject.SetActive (true);
        ShopManager.instance.InitShop ();
        break;

      case PopupType.BOOSTITEM:
        curPopupType = PopupType.BOOSTITEM;

        // Vector3.zero means no position has been stored yet. The first opening puts the kick-off
        // button where the ready button is and remembers that spot in a static field, which
        // outlives scene reloads, for later openings.
        if (StaticContainer.rememberkickOffButtonPos == Vector3.zero) {

          kickOffButtonRectTr.position = readyButtonRectTr.position;
          StaticContainer.rememberkickOffButtonPos = kickOffButtonRectTr.position;
        }
        else
          kickOffButtonRectTr.position = StaticContainer.rememberkickOffButtonPos;

        boostItemPopupObj.gameObject.SetActive (true);
        break;

      case PopupType.RANKING:
        curPopupType = PopupType.RANKING;

        UIManager.instance.CloseExpandMenu ();

        rankingPopupObj.gameObject.SetActive (true);
        break;

      case PopupType.NEWRECORD_REQUEST:
        curPopupType = PopupType.NEWRECORD_REQUEST;
        newRecordRequestPopupObj.gameObject.SetActive (true);
        break;

      case PopupType.NEWRECORD_DONE:
        curPopupType = PopupType.NEWRECORD_DONE;
        newRecordDonePopupObj.gameObject.SetActive (true);
        break;

      case PopupType.INHOUSE:
        curPopupType = PopupType.INHOUSE;
        inhousePopupObj.gameObject.SetActive (true);
        break;

      case PopupType.ADVANCE_RESERVATION:
        curPopupType = PopupType.ADVANCE_RESERVATION;
        advanceReservationObj.gameObject.SetActive (true);
        break;
    }
  }

  /// <summary>
  /// Hides the popup in curPopupType. Example: OPTION is open and SHOP opens on top, giving cur
  /// SHOP and temp OPTION. The first close hides SHOP, isShowPopup stays true, cur becomes OPTION
  /// and temp NULL. The second close hides OPTION and clears isShowPopup.
  /// </summary>
  public void ClosePopup () {

    if (isBlockBackKey)
      return;

    if (tempPopupType == PopupType.NULL)
      isShowPopup = false;

    SFXManager.instance.SFXPlay (SFXManager.SFXType.ButtonClick);

    switch (curPopupType) {

      case PopupType.EXIT:

        // The exit popup can also open from the title screen, so ball input comes back only during
        // a running game.
        if (TouchManager.instance.GetIsGameStart () &&
            !TouchManager.instance.IsGameEnd) {

          ballTouchObj.SetActive (true);
        }

        // Returns the player animator to unscaled time, undoing the Normal mode set on opening.
        PlayerManager.instance.SetAnimatorUpdateMode (PlayerManager.UpdateMode.UNSCALED_TIME);
        exitPopupTextManager.gameObject.SetActive (false);
        Time.timeScale = saveTimeScale;
        break;

      case PopupType.RATING:
        ratingPopupTextManager.gameObject.SetActive (false);
        break;

      case PopupType.TUTORIAL:
        tutorialPopupTextManager.gameObject.SetActive (false);
        break;

      case PopupType.GAMECENTER:
        gamecenterPopupTextManager.gameObject.SetActive (false);
        break;

      case PopupType.CONTINUE:
        continuePopupObj.gameObject.SetActive (false);
        break;

      case PopupType.OPTION:
        optionPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.NOADS:
        noAdsPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.PAUSE:

        if (TouchManager.instance.GetIsGameStart () &&
            !TouchManager.instance.IsGameEnd) {

          ballTouchObj.SetActive (true);
        }

        PlayerManager.instance.SetAnimatorUpdateMode (PlayerManager.UpdateMode.UNSCALED_TIME);
        pausePopupObj.gameObject.SetActive (false);
        Time.timeScale = saveTimeScale;
        pauseButonObj.SetActive (true);
        break;

      case PopupType.SHOP:
        shopPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.BOOSTITEM:
        boostItemPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.RANKING:
        rankingPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.NEWRECORD_REQUEST:
        newRecordRequestPopupObj.gameObject.SetActive (false);
        break;

      case PopupType.NEWRECORD_DONE:
        newRecordDonePopupObj.gameObject.SetActive (false);
        break;

      case PopupType.INHOUSE:
        inhousePopupObj.gameObject.SetActive (false);
        break;

      case PopupType.ADVANCE_RESERVATION:
        advanceReservationObj.gameObject.SetActive (false);
        break;
    }

    if (isShowPopup) {

      curPopupType = tempPopupType;
      tempPopupType = PopupType.NULL;
    }
  }

  /// <summary>
  /// pauseStatus is true when the app goes to the background. The exit popup opens only mid-game
  /// with nothing shown. An open rating popup is closed.
  /// </summary>
  void OnApplicationPause (bool pauseStatus) {
    
    if (pauseStatus) {
      
      if (!isShowPopup) {
        
        if (TouchManager.instance.GetIsGameStart () &&
          !TouchManager.instance.IsGameEnd) {
          
          OpenPopup (PopupType.EXIT);
        }
      }
      else {
        
        if(curPopupType == PopupType.RATING) {
          
          ClosePopup ();
        }
      }
      
      try {

        // Cancelling id 1 before sending it again keeps at most one pending notification under
        // that id. The empty catch keeps a scheduling failure from stopping the rest of the pause
        // handling.
        LocalNotification.CancelNotification (1);
        LocalNotification.SendNotification (1, 259200,
          "KICK HERO",
          DataIOUtil.GetTextData (E.TEXTDATA_TYPE.LOCALNOTI),
          new Color32 (0xFF, 0x44, 0x44, 255),
          "kh", true, true, true, string.Empty);
      }
      catch {

      }
      
      _pauseTime = System.DateTime.Now;
    }
    else {

      // Returning to the app drops the scheduled notification.
      LocalNotification.CancelNotification (1);

      _nowTime = System.DateTime.Now;
      // If no pause was recorded, _pauseTime still holds DateTime's default minimum value, so the
      // span is huge and the reset below also runs.
      _compareTime = _nowTime - _pauseTime;

      // Three hours or more away, days included, resets the in-house ad flag and the death count.
      if (_compareTime.TotalHours >= 3) {
        
        PlayerPrefs.SetString ("InHouseAd", "False");
        
        StaticContainer.deathCount = 0;
      }
    }
  }

  /// <summary>
  /// Schedules the same notification as a background pause. The catch makes sure Application.Quit
  /// still runs if scheduling throws.
  /// </summary>
  public void ExitGame () {

    try {

      LocalNotification.CancelNotification (1);
      LocalNotification.SendNotification (1, 259200,
        "KICK HERO",
        DataIOUtil.GetTextData (E.TEXTDATA_TYPE.LOCALNOTI),
        new Color32 (0xFF, 0x44, 0x44, 255),
        "kh", true, true, true, string.Empty);
    }
    catch {

    }

    Application.Quit ();
  }
  #endregion
}
