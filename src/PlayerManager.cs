/*
 * Holds the player's animator and kick particle references and shares itself through a static
 * instance that Awake sets and OnDestroy clears. SetAnimatorUpdateMode switches the animator
 * between scaled and unscaled time. PopupManager picks Normal when a popup stops game time, so the
 * player freezes, and UnscaledTime when it closes.
 */
using UnityEngine;

public class PlayerManager : MonoBehaviour {

  public static PlayerManager instance;

  public Animator pAnimator;

  public GameObject superSaiyanEnergyObj;

  public ParticleSystem kickParticleGood;
  public ParticleSystem kickParticlePerfect;
  public ParticleSystem kickParticlePerfectMiddle;
  public ParticleSystem kickParticlePerfectTop;
  public ParticleSystem kickParticlePerfectText;
  public Transform transformParticleText;

  public enum KickType {

    Good,
    Perfect,
    PerfectMiddle,
    PerfectTop
  }

  public KickType kickType;

  public enum UpdateMode {

    NORMAL,
    UNSCALED_TIME
  }

  #region LIFE_CYCLE
  void Awake () {

    instance = this;
  }

  public void SetAnimatorUpdateMode (UpdateMode uMode) {

    switch (uMode) {

      case UpdateMode.NORMAL:
        pAnimator.updateMode = AnimatorUpdateMode.Normal;
        break;
      case UpdateMode.UNSCALED_TIME:
        pAnimator.updateMode = AnimatorUpdateMode.UnscaledTime;
        break;
    }
  }

  void OnDestroy () {

    instance = null;
  }
  #endregion
}
