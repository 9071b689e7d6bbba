// Stands in for the AdColony video ads SDK: configured zones get a video a frame later (when there is fill); a shown video finishes on a later frame.
using System.Collections.Generic;
using UnityEngine;

public static class AdColony
{
    public class AdColonyAd
    {
        public string zoneID;
        public bool shown;
    }

    public delegate void VideoFinishedWithInfoDelegate(AdColonyAd ad);
    public static VideoFinishedWithInfoDelegate OnVideoFinishedWithInfo;

    internal static bool fill = true;
    static readonly List<string> zones = new List<string>();
    static readonly HashSet<string> ready = new HashSet<string>();
    static string playing;

    static AdColony() { Engine.FrameTick += Tick; }

    public static void Configure(string appVersion, string appId, params string[] zoneIds)
    {
        Debug.Log("AdColony configured: app " + appId + " " + appVersion);
        zones.AddRange(zoneIds);
    }

    public static bool IsVideoAvailable(string zoneId) { return ready.Contains(zoneId); }

    public static void ShowVideoAd(string zoneId)
    {
        if (!ready.Remove(zoneId)) return;
        Debug.Log("AdColony video shown in zone " + zoneId);
        playing = zoneId;
    }

    static void Tick()
    {
        if (playing != null)
        {
            var ad = new AdColonyAd { zoneID = playing, shown = true };
            playing = null;
            OnVideoFinishedWithInfo?.Invoke(ad);
        }
        else if (fill) ready.UnionWith(zones);
    }
}
