/*
 * Marks one timing zone for the kick. Each checker has a KickTiming, and when the ball enters its
 * trigger it writes that zone's verdict into shared TouchManager flags. Every case except Stumble
 * leaves exactly one of miss, good-early, good-late and perfect set. Judge also reopens touch for
 * the next ball, and the Stumble zone and enemy contact force a stumble.
 */
using UnityEngine;

public class BallChecker : MonoBehaviour {

    public enum KickTiming
    {
        Miss,
        Stumble,
        GoodEarly,
        GoodLate,
        Perfect,
        Judge
    }
    public KickTiming kickTiming;
    public TouchManager tManager;

    void OnTriggerEnter2D(Collider2D col)
    {
        if(col.CompareTag("Ball"))
        {
            switch (kickTiming)
            {
                case KickTiming.Miss:
                    tManager.isMiss = true;
                    tManager.isGoodEarly = false;
                    tManager.isGoodLate = false;
                    tManager.isPerfect = false;
                    break;
                case KickTiming.GoodEarly:
                    tManager.isGoodEarly = true;
                    tManager.isMiss = false;
                    tManager.isPerfect = false;
                    tManager.isGoodLate = false;
                    break;
                case KickTiming.GoodLate:
                    tManager.isGoodLate = true;
                    tManager.isMiss = false;
                    tManager.isPerfect = false;
                    tManager.isGoodEarly = false;
                    break;
                case KickTiming.Perfect:
                    tManager.isPerfect = true;
                    tManager.isGoodLate = false;
                    tManager.isMiss = false;
                    tManager.isGoodEarly = false;
                    // In auto mode the perfect zone performs the kick itself.
                    if(tManager.isAutoMode)
                    {
                        tManager.BallTouch();
                    }
                    break;
                // Reopens touching and clears the success flag, defaulting the verdict to a miss
                // until a later zone sets another.
                case KickTiming.Judge:
                    tManager.isSucessKick = false;
                    tManager.isCanTouch = true;
                    tManager.isMiss = true;
                    tManager.isPerfect = false;
                    tManager.isGoodLate = false;
                    tManager.isGoodEarly = false;
                    break;
                case KickTiming.Stumble:
                    // A stumble is forced only when the current ball was not kicked successfully,
                    // and it also blocks touch.
                    if (!tManager.isSucessKick)
                    {
                        tManager.isCanTouch = false;
                        tManager.SetStumble();
                    }
                    break;
            }
        }
        else if(col.CompareTag("Enemy"))
        {
            // An enemy reaching the good-late zone forces a stumble whatever the kick state.
            if(kickTiming == KickTiming.GoodLate)
            {
                tManager.isCanTouch = false;
                tManager.SetStumble();
            }
        }
    }

}
