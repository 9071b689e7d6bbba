using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ApplovinManager : MonoBehaviour, IVideoAds
{
    /// <summary>
    /// Kept so the HIDDENINTER event, which arrives later, can report success.
    /// </summary>
    private System.Action<bool> currentCallback;
    public int retryCount = 2;
    public float retryDelayTime = 0.6f;
    
    static private ApplovinManager instance = null;
    static public ApplovinManager Instance {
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

    
    void Start()
    {
        AppLovin.SetSdkKey("YOUR_APPLOVIN_SDK_KEY");

        AppLovin.InitializeSdk ();
        // The SDK sends its events to the GameObject with this name, so onAppLovinEventReceived
        // must keep its name.
        AppLovin.SetUnityAdListener(name);
        // Preloads early so the first Show can display at once.
        AppLovin.PreloadInterstitial();

    }

    public void Show(System.Action<bool> callback = null)
    {
        if (instance == null) return;
        currentCallback = callback;

        instance.StartCoroutine(instance.CoShow(callback));
    }

    private IEnumerator CoShow(System.Action<bool> callback)
    {
        // Each failed try requests a new preload, then waits retryDelayTime, e.g. 2 tries at 0.6 s
        // wait up to 1.2 s.
        for (int count = 0; count < retryCount; count++)
        {
            if (AppLovin.HasPreloadedInterstitial())
            {
                AppLovin.ShowInterstitial();
                yield break;
            }
            AppLovin.PreloadInterstitial();
            yield return WaitForRealSeconds(retryDelayTime);
        }

        // Only reached when no interstitial was ready in time.
        if (callback != null) callback(false);
    }

    
    /// <summary>
    /// Uses real time, so it still ends while Time.timeScale is 0.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }



    /// <summary>
    /// Events are matched by substring, and the first matching branch wins.
    /// </summary>
    void onAppLovinEventReceived(string eventName)
    {

        if (eventName.Contains("LOADEDINTER"))
        {
            // An ad was successfully loaded and is now ready to show
            Debug.Log("[ApplovinManager] LOADEDINTER");
        }
        else if (eventName.Contains("LOADINTERFAILED"))
        {
            // An ad failed to load with some poassible reason
            Debug.Log("[ApplovinManager] LOADINTERFAILED");
        }
        else if (eventName.Contains("DISPLAYEDINTER"))
        {
            // An interstitial was displayed on the screen i.e. an ad has been shown			
            Debug.Log("[ApplovinManager] DISPLAYEDINTER");
        }
        else if (eventName.Contains("CLICKED"))
        {
            // An interstitial was clicked. Useful if you wish to track metrics
            Debug.Log("[ApplovinManager] CLICKED");
        }
        else if (eventName.Contains("HIDDENINTER"))
        {

            
            // The display of interstitial was hidden on the screen i.e. an ad has been closed
            Debug.Log("[ApplovinManager] HIDDENINTER");
            // Preloads the next ad as soon as this one closes.
            AppLovin.PreloadInterstitial();

            if (currentCallback != null) currentCallback(true);

        }
        else if (eventName.Contains("VIDEOBEGAN"))
        {
            // Video playback began for a rewarded video
            Debug.Log("[ApplovinManager] VIDEOBEGAN");
        }
        else if (eventName.Contains("VIDEOSTOPPED"))
        {
            // Video playback ended for a rewarded video
            Debug.Log("[ApplovinManager] VIDEOSTOPPED");
        }
    }

}
