/*
 * Chains two ad providers as a fallback. Start adds an ApplovinManager and an AdColonyManager to
 * this GameObject, and the static Show tries AppLovin first, moving on to AdColony only when
 * AppLovin reports false. While an ad is pending, audio is paused, the loading object is shown and
 * the popup back key is blocked. These are undone, and the caller is notified, when AppLovin
 * reports success or when the AdColony attempt ends either way.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdSwitcher : MonoBehaviour
{
    public ApplovinManager applovinManager;
    public AdColonyManager adColonyManager;
    /// <summary>
    /// Filled in Start in AppLovin-then-AdColony order; Show calls the two fields directly rather
    /// than reading this list.
    /// </summary>
    public readonly List<IVideoAds> priorityAdPlatforms = new List<IVideoAds>();

    static private AdSwitcher instance = null;
    static public AdSwitcher Instance {
        get {
            return instance;
        }
    }

    void Awake()
    {
        if (FindObjectsOfType(GetType()).Length > 1) Destroy(this);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start ()
    {
        applovinManager = gameObject.AddComponent<ApplovinManager>();
        adColonyManager = gameObject.AddComponent<AdColonyManager>();

        priorityAdPlatforms.Add(applovinManager);
        priorityAdPlatforms.Add(adColonyManager);
    }

    /// <summary>
    /// Toggles the back-key block and the loading overlay together, skipping either one when its
    /// manager or object is missing.
    /// </summary>
    private void SetLoadingObject(bool isOn)
    {
        if (PopupManager.instance != null)
        {
            PopupManager.instance.isBlockBackKey = isOn;
        }

        if (UIManager.instance != null && UIManager.instance.loadingObj != null)
        {
            UIManager.instance.loadingObj.SetActive(isOn);
        }
    }

    private void EveryplayResume()
    {
        if (Everyplay.IsPaused())
        {
            Everyplay.ResumeRecording();
        }
    }

    //--------------------------------------
    //  Static Method
    //--------------------------------------

    static public void Show(System.Action<bool> callback = null)
    {
        // Does nothing, and never calls the callback, until Awake has set the instance.
        if (instance == null) return;

        instance.SetLoadingObject(true);

        // Declared before the AppLovin callback so that lambda can capture it; it is assigned
        // before AppLovin's Show is called, so it is already set when AppLovin reports.
        System.Action<bool> fallbackAdColonyCallback = null;

        System.Action<bool> fallbackAppLovinCallback = null;
        fallbackAppLovinCallback = (bool result) =>
        {
            if (result)
            {
                AudioListener.pause = false;
                instance.SetLoadingObject(false);
                instance.EveryplayResume();
                if (callback != null) callback(true);
            }
            else
            {
                Debug.Log("start adcolony");
                instance.adColonyManager.Show(fallbackAdColonyCallback);
            }
        };

        fallbackAdColonyCallback = (bool result) =>
        {
            AudioListener.pause = false;
            instance.SetLoadingObject(false);
            instance.EveryplayResume();
            if (callback != null) callback(result);
        };
        
        // Paused before any provider is asked; each completion path sets it back to false.
        AudioListener.pause = true;     

        instance.applovinManager.Show(fallbackAppLovinCallback);

    }
}
