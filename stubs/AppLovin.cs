// Stands in for the AppLovin ads SDK: one interstitial loads a frame after a preload (when there is fill), is shown and closed on later frames.
using UnityEngine;

public static class AppLovin
{
    internal static bool fill = true;
    static string sdkKey, listener;
    static bool requested, loaded;
    static int showStep;

    static AppLovin() { Engine.FrameTick += Tick; }

    public static void SetSdkKey(string key) { sdkKey = key; }
    /// <summary>
    /// Only logs here, while the real SDK starts its ad service.
    /// </summary>
    public static void InitializeSdk() { Debug.Log("AppLovin initialized with key " + sdkKey); }
    public static void SetUnityAdListener(string gameObjectName) { listener = gameObjectName; }
    public static void PreloadInterstitial() { if (!loaded) requested = true; }
    public static bool HasPreloadedInterstitial() { return loaded; }

    public static void ShowInterstitial()
    {
        if (!loaded) return;
        loaded = false;
        showStep = 1;
    }

    static void Tick()
    {
        if (requested)
        {
            requested = false;
            loaded = fill;
            Send(fill ? "LOADEDINTER" : "LOADINTERFAILED");
        }
        if (showStep == 1)
        {
            showStep = 2;
            Send("DISPLAYEDINTER");
        }
        else if (showStep == 2)
        {
            showStep = 0;
            Send("HIDDENINTER");
        }
    }

    static void Send(string eventName)
    {
        GameObject target = listener == null ? null : GameObject.Find(listener);
        if (target != null) target.SendMessage("onAppLovinEventReceived", eventName);
    }
}
