/*
 * Plays background animations in turn, one per BgEnd trigger entered, starting at index 2 and
 * wrapping to 0 after the last; with four animations the order is 2, 3, 0, 1, 2.
 */
using UnityEngine;

public class BackgroundChecker : MonoBehaviour {

    public Animation[] bgAnimations;
    private int animLength;
    private int curAnim = 2;

    void Start()
    {
        animLength = bgAnimations.Length;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("BgEnd"))
        {
            bgAnimations[curAnim].Play();
            curAnim++;

            if (curAnim == animLength)
            {
                curAnim = 0;
            }
        }
    }

}
