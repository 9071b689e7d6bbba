// Stands in for the Everyplay gameplay recording SDK: recording state and the sharing view (logged).
using UnityEngine;

public static class Everyplay
{
    static bool recording, paused, hasRecording;

    public static void Initialize() { Debug.Log("Everyplay initialized"); }

    public static void StartRecording()
    {
        recording = true;
        paused = false;
        Debug.Log("Everyplay recording started");
    }

    public static void StopRecording()
    {
        if (!recording) return;
        recording = paused = false;
        hasRecording = true;
        Debug.Log("Everyplay recording stopped");
    }

    public static void PauseRecording() { if (recording) paused = true; }
    public static void ResumeRecording() { paused = false; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }

    /// <summary>
    /// Only logs here, while the real SDK opens its sharing view on screen.
    /// </summary>
    public static void ShowSharingModal() { Debug.Log("Everyplay sharing view" + (hasRecording ? " with the last recording" : " without a recording")); }
}
