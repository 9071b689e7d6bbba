/*
 * Wraps the AdColony video SDK behind IVideoAds as one persistent instance: Start configures the
 * SDK with fixed version, app and zone strings, and Show registers a one-shot finish handler
 * before a coroutine polls the zone for an available video. The caller's callback gets true when
 * the finish event fires, or false once every retry has found no video.
 */
using UnityEngine;
using System.Collections;
using System;

public class AdColonyManager : MonoBehaviour, IVideoAds
{
    public int retryCount = 2;
    public float retryDelayTime = 0.6f;

    static private AdColonyManager instance = null;
    static public AdColonyManager Instance
    {
        get
        {
            return instance;
        }
    }

    static public string appVersion {
        get
        {
            return "1.0";
        }
        private set { }
    }

    static public string appId {
        get {
            return "YOUR_ADCOLONY_APP_ID";
        }
        private set { }
    }

    static public string zoneId {
        get {
            return "YOUR_ADCOLONY_ZONE_ID";
        }
        private set { }
    }

    void Awake()
    {
        // Only the first instance is kept; a later copy removes just this component and leaves its
        // GameObject in place.
        if (FindObjectsOfType(GetType()).Length > 1) Destroy(this);
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        AdColony.Configure(
            AdColonyManager.appVersion,
            AdColonyManager.appId,
            AdColonyManager.zoneId);
    }

    public void Show(System.Action<bool> callback = null)
    {
        AdColony.VideoFinishedWithInfoDelegate onVideoFinishedWithInfo = null;
        // One-shot handler: it unsubscribes itself and reports true when the video finishes. When no
        // video becomes available, the callback given to CoShow unsubscribes it before reporting.
        onVideoFinishedWithInfo = (info) => {
            AdColony.OnVideoFinishedWithInfo -= onVideoFinishedWithInfo;
            if (callback != null) callback(true);
        };
        AdColony.OnVideoFinishedWithInfo += onVideoFinishedWithInfo;

        // The coroutine runs on the static instance, so Awake must have set it before Show is
        // called.
        instance.StartCoroutine(instance.CoShow((result) => {
            AdColony.OnVideoFinishedWithInfo -= onVideoFinishedWithInfo;
            if (callback != null) callback(result);
        }));
    }

    private IEnumerator CoShow(System.Action<bool> callback)
    {
        // With the defaults there are two availability checks about 0.6 s apart. A wait also
        // follows the last failed check, so a total miss reports false after about 1.2 s.
        for (int i = 0; i < retryCount; i++)
        {
            if (AdColony.IsVideoAvailable(zoneId))
            {
                Debug.Log(string.Format("[{0} - Show - retryCount {1}] ZoneId : {2}", GetType(), i, zoneId));
                AdColony.ShowVideoAd(zoneId);
                yield break;
            }
            yield return WaitForRealSeconds(retryDelayTime);
        }

        if (callback != null) callback(false);
    }


    /// <summary>
    /// Measures with realtimeSinceStartup and yields once per frame, so the delay still elapses
    /// while Time.timeScale is 0.
    /// </summary>
    private IEnumerator WaitForRealSeconds(float time)
    {
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + time)
        {
            yield return null;
        }
    }

}
