using UnityEngine;
using System.Collections;

/// <summary>
/// 타이틀 연출과 게임오버 연출.
/// </summary>
public class DirectionManager : MonoBehaviour
{
    public enum DirectionType
    {
        START,
        GAMEOVER
    }

    public Animator dAnimator;
    // 타이틀 연출 길이 (실시간 초)
    public float startDirectionTime = 3f;

    public void PlayDirection(DirectionType type)
    {
        switch (type)
        {
            case DirectionType.START:
                dAnimator.SetTrigger("Start");
                StartCoroutine(CoStartDirection());
                break;

            case DirectionType.GAMEOVER:
                // 타임스케일 0 에서 호출됨
                dAnimator.SetTrigger("GameOver");
                BGMManager.instance.BGMPlay(BGMManager.BGMType.GAMEOVER);
                RatingManager.instance.CheckRating();
                break;
        }
    }

    IEnumerator CoStartDirection()
    {
        // Real time, so the wait runs even with a time scale of 0.
        float start = Time.realtimeSinceStartup;
        while (Time.realtimeSinceStartup < start + startDirectionTime)
        {
            yield return null;
        }
        // Start buttons become usable only after the title direction.
        UIManager.instance.SetStartButtonInteractable(true);
    }
}
