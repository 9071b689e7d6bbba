/// <summary>
/// 동영상 광고 플랫폼 공통 인터페이스. callback은 끝까지 본 경우 true.
/// </summary>
public interface IVideoAds
{
    void Show(System.Action<bool> callback = null);
}
