/*
 * Plays a coin pickup animation on demand. _isUse marks it busy, and SetNotUse disables the
 * animator and frees it.
 */
using UnityEngine;

public class CoinStat : MonoBehaviour
{
    public bool _isUse = false;
    public Animator _coinAnimator;

    public void PlayCoinAnim()
    {
        _isUse = true;
        _coinAnimator.enabled = true;
        _coinAnimator.SetTrigger("GetCoin");
    }

    public void SetNotUse()
    {
        _coinAnimator.enabled = false;
        _isUse = false;
    }
}
