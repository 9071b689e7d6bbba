/*
 * Plays one-shot sound effects through a single AudioSource, picking the clip from clips by its
 * SFXType value. Awake publishes the component as instance, and OnDestroy clears it.
 */
using UnityEngine;

public class SFXManager : MonoBehaviour
{
    public static SFXManager instance;

    /// <summary>
    /// clips is indexed by this enum; BallEffect1 + ball index picks a shop ball's sound.
    /// </summary>
    public enum SFXType
    {
        ButtonClick,
        OpenPopup,
        Kick,
        FootStep,
        Miss,
        Stumble,
        Stumble2,
        EnemyHit,
        Gotcha,
        GetAdCoin,
        BoostActive,
        RevivalActive,
        BonusScore,
        FireBall,
        WindBall,
        ThunerBall,
        BallEffect1,
        BallEffect2,
        BallEffect3,
        BallEffect4,
        BallEffect5,
        BallEffect6,
        BallEffect7
    }

    public AudioSource audioSource;
    /// <summary>
    /// Has one slot per enum value (23, with BallEffect7 last), so every SFXType indexes within
    /// range while the array keeps this length.
    /// </summary>
    public AudioClip[] clips = new AudioClip[(int)SFXType.BallEffect7 + 1];

    void Awake()
    {
        instance = this;
    }

    public void SFXPlay(SFXType type)
    {
        audioSource.PlayOneShot(clips[(int)type]);
    }

    void OnDestroy()
    {
        instance = null;
    }
}
