/*
 * Runs the title and in-game menus through a static instance. It covers the start and retry
 * buttons, sound and EveryPlay toggles, expandable panels, popups, rewarded ads, purchases,
 * screenshot sharing and external links. The static isFirstStart keeps its value across scene
 * loads and picks the title or retry UI in Awake, the music in Start, and which animators UIOff
 * triggers. Sound and EveryPlay state live in static flags: the Initialize methods set them from
 * saved strings, and the Toggle methods flip and save them on press. Most handlers play a click
 * and then hand off to PopupManager, PlayGameCenter, TouchManager, DataIOUtil or another manager.
 */
using UnityEngine;
using System.Collections;
using static E;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and nulled in OnDestroy, so it points at the live instance.
    /// </summary>
    static public UIManager instance = null;
    /// <summary>
    /// Static, so it keeps its value across scene loads; this class only reads it.
    /// </summary>
    static public bool isFirstStart = true;

    public GameObject inGameCenterObj;
    public GameObject inEveryPlayObj;
    public GameObject noAdsButtonObj;
    public GameObject proVersionObj;
    public GameObject loadingObj;
    public GameObject salesmanObj;
    public GameObject rechargeTimeObj;
    public GameObject getAdCoinObj;

    public Text coinText;
    public Text rechargeTimeText;

    public Animator uiAnimator;
    public Animator titleAnimator;
    public Animator restartAnimator;
    public Animator costumeButtonAnimator;

    public Button[] startButtons;
    public Image soundImage;
    public Text soundText;
    public Sprite soundOnSprite;
    public Sprite soundOffSprite;
    public AudioSource[] audioSource;

    public Image everyPlayImage;
    public Sprite everyPlayOnSprite;
    public Sprite everyPlayOffSprite;

    public GameObject startButtonObj;
    public GameObject retryButtonObj;

    /// <summary>
    /// Track whether each expandable panel is open; CloseExpandMenu clears both and CheckExpandMenu
    /// reports whether either is open.
    /// </summary>
    bool isShowGameCenter = false, isShowEveryPlay = false;
    /// <summary>
    /// Static. True means the feature is on, the opposite of the meaning the Initialize methods
    /// give the flag just before toggling.
    /// </summary>
    static public bool isSoundOnOff = false, isEveryPlayOnOff = false;

    //GC
    public Image gameCenterImage;
    public Button gameCenterButton;
    public Sprite gameCenterOnSprite;
    public Sprite gameCenterOffSprite;

    public Image googleAchieveImage;
    public Button googleAchieveButton;
    public Sprite googleAchieveOnSprite;
    public Sprite googleAchieveOffSprite;

    public Image googleRankImage;
    public Button googleRankButton;
    public Sprite googleRankOnSprite;
    public Sprite googleRankOffSprite;

    public Image inhouseImage;

    private void Awake()
    {
        instance = this;

        if (isFirstStart)
        {
            startButtonObj.SetActive(true);
            retryButtonObj.SetActive(false);
        }

        // Pressed uses the off sprite while highlighted and disabled keep the on sprite, so the
        // achievement and rank buttons change look only while held.
        SpriteState achieveSprite = new SpriteState();
        achieveSprite.highlightedSprite = googleAchieveOnSprite;
        achieveSprite.disabledSprite = googleAchieveOnSprite;
        achieveSprite.pressedSprite = googleAchieveOffSprite;
        googleAchieveImage.sprite = googleAchieveOnSprite;
        googleAchieveButton.spriteState = achieveSprite;

        SpriteState rankSprite = new SpriteState();
        rankSprite.highlightedSprite = googleRankOnSprite;
        rankSprite.disabledSprite = googleRankOnSprite;
        rankSprite.pressedSprite = googleRankOffSprite;
        googleRankImage.sprite = googleRankOnSprite;
        googleRankButton.spriteState = rankSprite;

        // The saved no-ads value is compared with the string True; a match shows the pro version
        // mark and hides the no-ads button.
        if (DataIOUtil.GetSaveDataByString(E.SAVEDATA_TYPE.NOADS).Equals("True"))
        {
            proVersionObj.SetActive(true);
            noAdsButtonObj.SetActive(false);
        }
    }

    IEnumerator Start()
    {
        // Waits 0.1 s before choosing music: the base track on first start, otherwise the in-game
        // track plus the restart UI's UIOn trigger.
        yield return new WaitForSeconds(0.1f);
        if (isFirstStart)
        {
            BGMManager.instance.BGMPlay(BGMManager.BGMType.BACE);
        }
        else
        {
            BGMManager.instance.BGMPlay(BGMManager.BGMType.FIRST_INGAME);
            restartAnimator.SetTrigger("UIOn");
        }
    }

    public void ToggleGameCenter()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        if (isShowGameCenter)
        {
            isShowGameCenter = false;
            inGameCenterObj.SetActive(false);
        }
        else
        {
            // When not logged in, opening starts sign-in first; the panel opens at once in both
            // cases, without waiting for sign-in.
            if (!PlayGameCenter.instance.isLogIn)
            {
                PlayGameCenter.instance.SignIn();
                isShowGameCenter = true;
                inGameCenterObj.SetActive(true);
            }
            else
            {
                isShowGameCenter = true;
                inGameCenterObj.SetActive(true);
            }
        }
    }

    public void OpenOptionPopup()
    {
        PopupManager.instance.OpenPopup(PopupManager.PopupType.OPTION);
    }

    /// <summary>
    /// Only shows or hides the panel, with no sign-in step as in ToggleGameCenter.
    /// </summary>
    public void ToggleEveryPlay()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        if (isShowEveryPlay)
        {
            isShowEveryPlay = false;
            inEveryPlayObj.SetActive(false);
        }
        else
        {
            isShowEveryPlay = true;
            inEveryPlayObj.SetActive(true);
        }
    }

    //init On/Off later
    public void InitializeSoundOnOff(string onOff)
    {
        switch(onOff)
        {
            case "On":
                isSoundOnOff = false;
                break;
            case "Off":
                isSoundOnOff = true;
                break;
        }

        ToggleSoundOnOffStart();
    }

    public void InitializeEveryPlayOnOff(string onOff)
    {
        switch (onOff)
        {
            case "On":
                isEveryPlayOnOff = false;
                break;
            case "Off":
                isEveryPlayOnOff = true;
                break;
        }

        ToggleEveryPlayOnOffStart();
    }

    /// <summary>
    /// Same flip as ToggleSoundOnOff but without the click or the save, for restoring state at
    /// load.
    /// </summary>
    void ToggleSoundOnOffStart()
    {
        if (isSoundOnOff)
        {
            isSoundOnOff = false;
            soundImage.sprite = soundOffSprite;
            soundText.text = "サウンド 切";

            // Only the first two audio sources are muted or restored.
            audioSource[0].volume = 0;
            audioSource[1].volume = 0;
        }
        else
        {
            isSoundOnOff = true;
            soundImage.sprite = soundOnSprite;
            soundText.text = "サウンド 入";

            audioSource[0].volume = 1;
            audioSource[1].volume = 1;
        }
    }

    void ToggleEveryPlayOnOffStart()
    {
        if (isEveryPlayOnOff)
        {
            isEveryPlayOnOff = false;
            everyPlayImage.sprite = everyPlayOffSprite;
        }
        else
        {
            isEveryPlayOnOff = true;
            everyPlayImage.sprite = everyPlayOnSprite;
        }
    }
    //end

    public void ToggleSoundOnOff()
    {
        // Flips sound, sets both volumes and saves Off or On under SOUNDONOFF; the click plays
        // only when turning sound on.
        if (isSoundOnOff)
        {
            isSoundOnOff = false;
            soundImage.sprite = soundOffSprite;
            soundText.text = "サウンド 切";

            audioSource[0].volume = 0;
            audioSource[1].volume = 0;

            DataIOUtil.SetSaveData(SAVEDATA_TYPE.SOUNDONOFF, "Off");
        }
        else
        {
            isSoundOnOff = true;
            SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
            soundImage.sprite = soundOnSprite;
            soundText.text = "サウンド 入";

            audioSource[0].volume = 1;
            audioSource[1].volume = 1;

            DataIOUtil.SetSaveData(SAVEDATA_TYPE.SOUNDONOFF, "On");
        }
    }

    public void ToggleEveryPlayOnOff()
    {
        if (isEveryPlayOnOff)
        {
            isEveryPlayOnOff = false;
            everyPlayImage.sprite = everyPlayOffSprite;

            // Saves straight to PlayerPrefs under its own key, unlike sound, which goes through
            // DataIOUtil.
            PlayerPrefs.SetString("EveryPlayOnOff", "Off");
            SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        }
        else
        {
            isEveryPlayOnOff = true;
            PlayerPrefs.SetString("EveryPlayOnOff", "On");
            SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
            everyPlayImage.sprite = everyPlayOnSprite;
        }
    }

    public void Noti()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        const string fanSiteURL = "https://fansite.example/";
        Application.OpenURL(fanSiteURL);
    }

    /// <summary>
    /// Hides whichever UI is showing: the restart UI after a retry, or the main UI and title on
    /// first start.
    /// </summary>
    public void UIOff()
    {
        if (!isFirstStart)
        {
            restartAnimator.SetTrigger("UIOff");
        }
        else
        {
            uiAnimator.SetTrigger("UIOff");
            titleAnimator.SetTrigger("TitleOff");
        }
    }

    public void SetStartButtonInteractable(bool b)
    {
        // Only the first two start buttons are affected.
        startButtons[0].interactable = b;
        startButtons[1].interactable = b;
    }

    public void OpenMarketURL()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        // Stops rating prompts before leaving for the store page.
        RatingManager.instance.NoMoreRating();
        const string googleURL = "https://play.google.com/store/apps/details?id=com.example.soccergame";
        Application.OpenURL(googleURL);
    }

    public void ShowMoreGames()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
    }

    public void CloseExpandMenu()
    {
        inGameCenterObj.SetActive(false);
        inEveryPlayObj.SetActive(false);

        isShowGameCenter = false;
        isShowEveryPlay = false;
    }

    public bool CheckExpandMenu()
    {
        if (isShowGameCenter || isShowEveryPlay)
            return true;
        else
            return false;
    }

    public void ShowTutorialPopup()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        PopupManager.instance.OpenPopup(PopupManager.PopupType.TUTORIAL);
    }

    public void ShowShopPopup()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        PopupManager.instance.OpenPopup(PopupManager.PopupType.SHOP);
    }

    public void ShowContinuePopup()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.OpenPopup);
        PopupManager.instance.OpenPopup(PopupManager.PopupType.CONTINUE);
    }

    public void ShowContinueAd()
    {
        // Pauses recording if it is running, then shows an ad. The callback's bool is true only
        // for a finished video, which continues the game; false opens the NOADS popup.
        if(EveryPlayManager.instance.isRecEveryPlay())
            Everyplay.PauseRecording();

        AdSwitcher.Show((result) =>
        {
            const bool videoCompleted = true, skippedOrError = !videoCompleted;

            if(result == skippedOrError)
            {
                PopupManager.instance.OpenPopup(PopupManager.PopupType.NOADS);
                return;
            }
            else if(result == videoCompleted)
            {
                TouchManager.instance.GoContinueByAd();
            }
        });
    }

    public void ShowContinueCoin()
    {
        TouchManager.instance.GoContinueByCoin();
    }

    public void ShowAchievementUI()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        PlayGameCenter.instance.ShowAchievementUI();
    }

    public void ShowLeaderboardUI()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        PlayGameCenter.instance.ShowLeaderboardUI();
    }

    public void NoMoreRating()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);

        // Stops rating prompts and closes the current popup.
        RatingManager.instance.NoMoreRating();
        PopupManager.instance.ClosePopup();
    }

    public void OpenEveryPlay()
    {
        EveryPlayManager.instance.OpenEveryPlay();
    }

    public void SetCoinText(int _coin)
    {
        coinText.text = _coin.ToString();
    }

    public void CheckCostumeButton()
    {
        // Turns CanBuy on when saved coins reach the saved costume price; for example, 300 coins
        // against a price of 300 gives true.
        if (DataIOUtil.GetSaveDataByInt(SAVEDATA_TYPE.COIN) >= DataIOUtil.GetSaveDataByInt(SAVEDATA_TYPE.COSTUMEPRICE))
        {
            costumeButtonAnimator.SetBool("CanBuy", true);
        }
        else
        {
            costumeButtonAnimator.SetBool("CanBuy", false);
        }
    }

    public void SetoffCostumeButton()
    {
        costumeButtonAnimator.SetBool("CanBuy", false);
    }

    public void OpenPausePopup()
    {
        PopupManager.instance.OpenPopup(PopupManager.PopupType.PAUSE);
    }

    public void Restore()
    {
        // Blocks the back key and shows loading before the restore starts; this method clears
        // neither.
        PopupManager.instance.isBlockBackKey = true;
        loadingObj.SetActive(true);
        IAPManager.RestoreTransaction();
    }

    public void BuyNoAds()
    {
        IAPManager.CheckNoAds();
    }

    public void BuySoomLaLogic()
    {
        // Same back-key block and loading screen as Restore, here before the no-ads purchase.
        PopupManager.instance.isBlockBackKey = true;
        loadingObj.SetActive(true);
        IAPManager.BuyNoAdsItem();
    }

    public void IsRunningTimerListener(bool isRunningTimer)
    {
        const bool isShowSalesmanRestTime = true;
        const bool isNotShowSalesmanRestTime = !isShowSalesmanRestTime;

        // False hides the recharge timer if it is visible. True swaps a visible salesman for the
        // timer. Neither case shows the salesman again here.
        if (isRunningTimer == isNotShowSalesmanRestTime)
        {
            if (rechargeTimeObj.activeSelf)
                rechargeTimeObj.SetActive(false);
        }

        else if (isRunningTimer == isShowSalesmanRestTime)
        {
            if (salesmanObj.activeSelf)
            {
                salesmanObj.SetActive(false);
                rechargeTimeObj.SetActive(true);
            }
        }
    }

    public void ShowSalesmanAd()
    {
            AdSwitcher.Show((result) =>
            {
                const bool videoCompleted = true, skippedOrError = !videoCompleted;

                if (result == skippedOrError)
                {
                    PopupManager.instance.OpenPopup(PopupManager.PopupType.NOADS);
                    return;
                }
                else if (result == videoCompleted)
                {
                    // A finished ad grants 100 coins: saved coins plus 100 go to both the text and
                    // the save data, and AppearSalesman is cleared.
                    SalesmanManager.instance.AppearSalesman = false;

                    int curCoin = DataIOUtil.GetSaveDataByInt(SAVEDATA_TYPE.COIN) + 100;
                    coinText.text = curCoin.ToString();
                    DataIOUtil.SetSaveData(SAVEDATA_TYPE.COIN, curCoin);

                    // Turned off and then on so the reward effect is enabled again even if it was
                    // still active.
                    getAdCoinObj.SetActive(false);
                    getAdCoinObj.SetActive(true);
                    SFXManager.instance.SFXPlay(SFXManager.SFXType.GetAdCoin);
                }

            });
        
    }

    public void ReadyGame()
    {
        const bool alreadyDoneTutorial = true, notYetDoneTutorial = !alreadyDoneTutorial;

        //accessable from playing in the outgame even though doesn't do the tutorial
        if(TouchManager.instance.isTutorial == notYetDoneTutorial)
        {
            TouchManager.instance.isTutorial = alreadyDoneTutorial;
            DataIOUtil.SetSaveData(SAVEDATA_TYPE.TUTORIAL, "True");
            PopupManager.instance.OpenPopup(PopupManager.PopupType.TUTORIAL);
        }

        else //TouchManager.instance.isTutorial == alreadyDoneTutorial
        {
            PopupManager.instance.OpenPopup(PopupManager.PopupType.BOOSTITEM);
        }
    }

    public void FacebookShare()
    {
        StartCoroutine(CoFacebookShare());
    }

    IEnumerator CoFacebookShare()
    {
        // Waits for end of frame so ReadPixels copies the finished frame. It then builds a
        // screen-sized RGB24 texture, passes it with the score text to a share intent, and
        // destroys the texture.
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        AndroidSocialGate.StartShareIntent("熱血ヤンキーサッカー部：ベストスコア " + GameManager.instance.score + " だよ！ http://share.example/game",
            "熱血ヤンキーサッカー部：ベストスコア " + GameManager.instance.score + " だよ！ http://share.example/game", texture, "facebook.katana");

        Destroy(texture);
    }

    public void TwitterShare()
    {
        StartCoroutine(CoTwitterShare());
    }

    IEnumerator CoTwitterShare()
    {
        // Same capture as CoFacebookShare but with mipmaps on, a fixed title, and the score in the
        // body.
        yield return new WaitForEndOfFrame();
        Texture2D texture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        texture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        texture.Apply();

        AndroidSocialGate.StartShareIntent("サッカーボールで街のヤンキーどもをぶっ飛ばせ!", 
            "熱血ヤンキーサッカー部：ベストスコア " + GameManager.instance.score + " だよ！ http://share.example/game", texture, "twi");

        Destroy(texture);
    }


    public void OpenInhouseURL()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.ButtonClick);
        Application.OpenURL(SolviriaInhouse.instance.inhouseURL);
    }

    void OnDestroy()
    {
        // Clears the static reference so it does not keep pointing at a destroyed object.
        instance = null;
    }
}
