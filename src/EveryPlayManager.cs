using UnityEngine;

/// <summary>
/// 게임 플레이 녹화와 공유.
/// </summary>
public class EveryPlayManager : MonoBehaviour
{
    public static EveryPlayManager instance;

    void Awake()
    {
        instance = this;
    }

    public void StartEveryPlay()
    {
        Everyplay.StartRecording();
    }

    public void StopEveryPlay()
    {
        Everyplay.StopRecording();
    }

    public bool isRecEveryPlay()
    {
        return Everyplay.IsRecording();
    }

    /// <summary>
    /// 녹화 중이면 멈추고 마지막 녹화의 공유 화면을 연다.
    /// </summary>
    public void OpenEveryPlay()
    {
        StopEveryPlay();
        Everyplay.ShowSharingModal();
    }

    void OnDestroy()
    {
        instance = null;
    }
}
