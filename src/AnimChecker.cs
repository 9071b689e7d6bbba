/*
 * Collects small parameterless hooks that forward to the player, combo, sound, UI and game
 * managers. They place the player and start its run, play one sound per type, show kick particles
 * by kick quality, and bring up the restart and end-of-round UI. It keeps no state beyond the
 * references it is given.
 */
using UnityEngine;

public class AnimChecker : MonoBehaviour {

    public Animator pAnimator;
    public Animator everyPlayShareAnimator;
    public PlayerManager pManager;
    public ComboManager comboManager;

    public void SetPlayerRun()
    {
        // Puts the player at a fixed start position before the Run trigger, so the run begins from
        // the same spot each time.
        pManager.transform.position = new Vector3(-6, -3.1f, -1);
        pAnimator.SetTrigger("Run");
    }
    public void SFXPlayKick()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.Kick);
    }
    public void SFXPlayFootStep()
    {        
        SFXManager.instance.SFXPlay(SFXManager.SFXType.FootStep);
    }
    public void SFXPlayMiss()
    {       
        SFXManager.instance.SFXPlay(SFXManager.SFXType.Miss);
    }
    public void SFXPlayStumble()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.Stumble);
    }
    public void SFXPlayStumble2()
    {
        SFXManager.instance.SFXPlay(SFXManager.SFXType.Stumble2);
    }
    public void ParticleKick()
    {
        // Good plays only the hit particle. All three Perfect variants also move the perfect text
        // to the player's text anchor, play it and advance the combo animation. Any other kick
        // type shows nothing.
        switch (pManager.kickType)
        {
            case PlayerManager.KickType.Good:
                pManager.kickParticleGood.Play();
                break;
            case PlayerManager.KickType.Perfect:
                pManager.kickParticleGood.Play();
                // Moved before Play so the text appears at the anchor's current position rather
                // than where it last played.
                pManager.kickParticlePerfectText.transform.position = pManager.transformParticleText.position;
                pManager.kickParticlePerfectText.Play();
                comboManager.PlayComboAnim();
                break;
            case PlayerManager.KickType.PerfectMiddle:
                pManager.kickParticleGood.Play();
                pManager.kickParticlePerfectText.transform.position = pManager.transformParticleText.position;
                pManager.kickParticlePerfectText.Play();
                comboManager.PlayComboAnim();
                break;
            case PlayerManager.KickType.PerfectTop:
                pManager.kickParticleGood.Play();
                pManager.kickParticlePerfectText.transform.position = pManager.transformParticleText.position;
                pManager.kickParticlePerfectText.Play();
                comboManager.PlayComboAnim();
                break;
        }        
    }
    /// <summary>
    /// Swaps the start button for the retry button before triggering the UI and title animations.
    /// </summary>
    public void ShowReStartButton()
    {
        UIManager.instance.retryButtonObj.SetActive(true);
        UIManager.instance.startButtonObj.SetActive(false);
        UIManager.instance.uiAnimator.SetTrigger("UIOn");
        UIManager.instance.titleAnimator.SetTrigger("TitleOn");
    }
    public void ShowMedalAndFaceBook()
    {
        GameManager.instance.ShowMedalAndFaceBook();
    }

    public void KillDust()
    {
        TouchManager.instance.dustObj.SetActive(false);
    }

    public void EveryPlayTwinkle()
    {
        everyPlayShareAnimator.SetTrigger("EveryPlayTwinkleOn");
        UIManager.instance.CheckCostumeButton();
    }


}
