/*
 * Drives one pooled enemy, either a regular runner or one of four bosses, through spawn, approach,
 * hit and reset. EnemySpawn sets isUse, a starting velocity and a run trigger. For bosses it also
 * fills maxHp and bossHp and shows a full HP bar. A SpeedChecker trigger slows a regular enemy
 * once. EnemyFly launches any enemy, awards score and, for a boss, ends the boss phase and
 * restarts the stage. Boss hits go through BossHpDecrease, which updates hpPercent, and through
 * BossHit, whose coroutine waits for the landing and picks a run speed from that percent.
 * EnemyReset clears the flags and returns the enemy to its local origin.
 */
using UnityEngine;
using System.Collections;
using static E;

public class EnemyStat : MonoBehaviour
{
    public Rigidbody2D eRigidbody;

    /// <summary>
    /// Set by EnemySpawn and cleared by EnemyReset; it marks the enemy as in play.
    /// </summary>
    public bool isUse = false;
    public bool isCheck = false;
    public Animator eAnimator;
    public Animator sweatAnimator;

    public GameObject hpBarObj;
    public GameObject hpObj;

    /// <summary>
    /// Y stays 0.61 and only x changes. It is set to 1 on spawn and to the remaining HP fraction
    /// after each boss hit.
    /// </summary>
    Vector3 hpLocalScale = new Vector3(1, 0.61f, 1);

    public enum EnemyType { Middle, Top, Bottom, Boss1, Boss2, Boss3, Boss4};

    public EnemyType enemyType;

    public int bossHp;

    /// <summary>
    /// Filled only by the boss cases of EnemySpawn; it is the denominator for hpPercent.
    /// </summary>
    int maxHp;
    /// <summary>
    /// Written only by BossHpDecrease and not reset on spawn, so CoHitToRun's speed choice reads
    /// the value left by the latest decrease.
    /// </summary>
    float hpPercent;

    int ran;
    /// <summary>
    /// Snapshot of TouchManager's perfect count, taken at each scoring call.
    /// </summary>
    int perfect;

    /// <summary>
    /// Makes the SpeedChecker slowdown run once per spawn. EnemyFly also sets it so a launched
    /// enemy is not slowed, and EnemyReset clears it.
    /// </summary>
    bool isNearByPlayer;

    public void EnemySpawn()
    {
        // Passes hp 0, which only the boss cases read.
        EnemySpawn(0);
    }

    public void EnemySpawn(int hp)
    {
        eAnimator.enabled = true;
        isUse = true;

        switch (enemyType)
        {
            case EnemyType.Bottom:
                // Regular types take a per-type speed from EnemyManager: Bottom uses cha1Speed,
                // Middle uses cha2Speed and Top uses cha3Speed.
                eRigidbody.velocity = new Vector2(EnemyManager.instance.cha1Speed, 0);
                eAnimator.SetTrigger("BottomRun");
                break;

            case EnemyType.Middle:
                eRigidbody.velocity = new Vector2(EnemyManager.instance.cha2Speed, 0);
                eAnimator.SetTrigger("MiddleRun");
                break;

            case EnemyType.Top:
                eRigidbody.velocity = new Vector2(EnemyManager.instance.cha3Speed, 0);
                eAnimator.SetTrigger("TopRun");
                break;

            case EnemyType.Boss1:
                // Every boss starts at -2.5 on x with a full bar: scale x is 1 and hp is stored as
                // both current and max.
                eRigidbody.velocity = new Vector2(-2.5f, 0);
                maxHp = hp;
                bossHp = hp;
                eAnimator.SetTrigger("Run1");
				hpBarObj.SetActive(true);
                hpLocalScale.x = 1;
                hpObj.transform.localScale = hpLocalScale;
                break;

            case EnemyType.Boss2:
                eRigidbody.velocity = new Vector2(-2.5f, 0);
                maxHp = hp;
                bossHp = hp;
                eAnimator.SetTrigger("Run2");
                hpBarObj.SetActive(true);
                hpLocalScale.x = 1;
                hpObj.transform.localScale = hpLocalScale;
                break;

            case EnemyType.Boss3:
                eRigidbody.velocity = new Vector2(-2.5f, 0);
                maxHp = hp;
                bossHp = hp;
                eAnimator.SetTrigger("Run3");
                hpBarObj.SetActive(true);
                hpLocalScale.x = 1;
                hpObj.transform.localScale = hpLocalScale;
                break;

            case EnemyType.Boss4:
                eRigidbody.velocity = new Vector2(-2.5f, 0);
                maxHp = hp;
                bossHp = hp;
                eAnimator.SetTrigger("Run4");
                hpBarObj.SetActive(true);
                hpLocalScale.x = 1;
                hpObj.transform.localScale = hpLocalScale;
                break;
        }
    }

    public void EnemyReset()
    {
        // Returns the enemy to its idle pooled state: animator off, all three flags cleared,
        // stopped, and snapped to its parent's origin.
        eAnimator.enabled = false;
        isUse = false;
        isCheck = false;
        isNearByPlayer = false;

        eRigidbody.velocity = Vector2.zero;
        transform.localPosition = Vector3.zero;
    }

    public void EnemyFly()
    {
        // Lowers the live enemy count with a floor of 0. Random.Range with ints excludes the upper
        // bound, so ran is 1, 2 or 3, giving a horizontal speed of 5, 10 or 7 with a fixed upward
        // 7.
        if(GameManager.instance.enemyCount > 0)
            GameManager.instance.enemyCount--;

        isNearByPlayer = true;
        ran = Random.Range(1, 4);

        switch(ran)
        {
            case 1:
                eRigidbody.velocity = new Vector2(5, 7);
                break;
            case 2:
                eRigidbody.velocity = new Vector2(10, 7);
                break;
            case 3:
                eRigidbody.velocity = new Vector2(7, 7);
                break;
        }

        switch (enemyType)
        {
            // Regular enemies score by combo and hide their sweat effect, which the SpeedChecker
            // may have shown.
            case EnemyType.Middle:
                RecordScoreByCombo();
                eAnimator.SetTrigger("MiddleHit");
                sweatAnimator.gameObject.SetActive(false);
                break;

            case EnemyType.Top:
                RecordScoreByCombo();
                eAnimator.SetTrigger("TopHit");
                sweatAnimator.gameObject.SetActive(false);
                break;

            case EnemyType.Bottom:
                RecordScoreByCombo();
                eAnimator.SetTrigger("BottomHit");
                sweatAnimator.gameObject.SetActive(false);
                break;

            case EnemyType.Boss1:
                // A boss kill scores 200 with the boss clear bonus active, otherwise 100, and
                // then restarts stage flow.
                if (BoostItemManager.instance.itemInfos[(int)BOOST_TYPE.BOSS_CLEAR_BONUS].IsUse)
                {
                    GameManager.instance.RecordScore(200);
                    BoostItemManager.instance.SetBoostEffect(BOOST_TYPE.BOSS_CLEAR_BONUS, true);
                }

                else
                {
                    GameManager.instance.RecordScore(100);
                }

                eAnimator.SetTrigger("Die1");
                // The boss cases differ only in their die trigger and achievement id. Each one
                // clears isBossAppear before calling StartStage.
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.KILL_BOSS_1);
                GameManager.instance.isBossAppear = false;
                EnemyManager.instance.StartStage();
                break;

            case EnemyType.Boss2:
                if (BoostItemManager.instance.itemInfos[(int)BOOST_TYPE.BOSS_CLEAR_BONUS].IsUse)
                {
                    GameManager.instance.RecordScore(200);
                    BoostItemManager.instance.SetBoostEffect(BOOST_TYPE.BOSS_CLEAR_BONUS, true);
                }

                else
                {
                    GameManager.instance.RecordScore(100);
                }

                eAnimator.SetTrigger("Die2");
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.KILL_BOSS_2);
                GameManager.instance.isBossAppear = false;
                EnemyManager.instance.StartStage();
                break;

            case EnemyType.Boss3:
                if (BoostItemManager.instance.itemInfos[(int)BOOST_TYPE.BOSS_CLEAR_BONUS].IsUse)
                {
                    GameManager.instance.RecordScore(200);
                    BoostItemManager.instance.SetBoostEffect(BOOST_TYPE.BOSS_CLEAR_BONUS, true);
                }

                else
                {
                    GameManager.instance.RecordScore(100);
                }

                eAnimator.SetTrigger("Die3");
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.KILL_BOSS_3);
                GameManager.instance.isBossAppear = false;
                EnemyManager.instance.StartStage();
                break;

            case EnemyType.Boss4:
                if (BoostItemManager.instance.itemInfos[(int)BOOST_TYPE.BOSS_CLEAR_BONUS].IsUse)
                {
                    GameManager.instance.RecordScore(200);
                    BoostItemManager.instance.SetBoostEffect(BOOST_TYPE.BOSS_CLEAR_BONUS, true);
                }

                else
                {
                    GameManager.instance.RecordScore(100);
                }

                eAnimator.SetTrigger("Die4");
                PlayGameCenter.instance.CheckAchieve(PlayGameCenter.CheckAchiveType.KILL_BOSS_4);
                GameManager.instance.isBossAppear = false;
                EnemyManager.instance.StartStage();
                break;
        }
    }

    /// <summary>
    /// Scores the hit by combo and knocks the boss up and to the right with velocity (2, 2) under
    /// gravity. It then plays the matching hit trigger and starts CoHitToRun to return the boss to
    /// running once it lands.
    /// </summary>
    public void BossHit()
    {
        RecordScoreByCombo();

        Vector3 targetPos = transform.position;
        targetPos.x += 1;
        eRigidbody.velocity = new Vector2(2, 2);
        eRigidbody.gravityScale = 1;

        switch (enemyType)
        {
            case EnemyType.Boss1:
                eAnimator.SetTrigger("Hit1");
                break;

            case EnemyType.Boss2:
                eAnimator.SetTrigger("Hit2");
                break;

            case EnemyType.Boss3:
                eAnimator.SetTrigger("Hit3");
                break;

            case EnemyType.Boss4:
                eAnimator.SetTrigger("Hit4");
                break;
        }

        StartCoroutine(CoHitToRun(targetPos));
    }

    /// <summary>
    /// Polls every 0.1 s by starting a fresh copy of itself until local y is at or below 0. It then
    /// turns gravity off and snaps y to exactly 0 so the boss runs on the ground line, then sets
    /// its speed from hpPercent.
    /// </summary>
    IEnumerator CoHitToRun(Vector3 targetPos)
    {
        yield return new WaitForSeconds(0.1f);

        if (transform.localPosition.y <= 0)
        {
            switch (enemyType)
            {
                case EnemyType.Boss1:
                    eAnimator.SetTrigger("Run1");
                    break;

                case EnemyType.Boss2:
                    eAnimator.SetTrigger("Run2");
                    break;

                case EnemyType.Boss3:
                    eAnimator.SetTrigger("Run3");
                    break;

                case EnemyType.Boss4:
                    eAnimator.SetTrigger("Run4");
                    break;
            }

            eRigidbody.gravityScale = 0;

            Vector3 tempPos = transform.localPosition;
            tempPos.y = 0;
            transform.localPosition = tempPos;
            // Lower HP runs faster: 0.2 gives -6, 0.4 gives -5, 0.6 gives -4, and anything above
            // 0.75 gives -3.
            if (hpPercent <= 0.25f)
            {
                eRigidbody.velocity = new Vector2(-6, 0);
            }

            else if (hpPercent <= 0.5f)
            {
                eRigidbody.velocity = new Vector2(-5, 0);
            }

            else if (hpPercent <= 0.75f)
            {
                eRigidbody.velocity = new Vector2(-4, 0);
            }

            else
            {
                eRigidbody.velocity = new Vector2(-3, 0);
            }
        }

        else
        {
            StartCoroutine(CoHitToRun(targetPos));
        }
        
    }

    /// <summary>
    /// Removes a hit's worth of HP and returns true when the boss is dead. Example: maxHp 10 and
    /// bossHp 10 become 9, hpPercent becomes 0.9, the bar is scaled to 0.9 and the method returns
    /// false. At 0 the bar is hidden instead.
    /// </summary>
    public bool BossHpDecrease()
    {
        bossHp--;

        // With the manager costume each hit removes 2 hp, clamped at 0. For example, 1 hp becomes
        // 0, not -1, so the != 0 check below still ends the fight.
        if(ShopManager.instance.curCostume == (int)E.SPECIALSHOPDATA_TYPE.MANAGER && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL)
        {
            bossHp--;

            if(bossHp < 0)
            {
                bossHp = 0;
            }
        }
        
        hpPercent = (float)bossHp / (float)maxHp;

        if(bossHp != 0)
        {
            hpLocalScale.x = hpPercent;
            hpObj.transform.localScale = hpLocalScale;
            return false;
        }
        else
        {
            hpBarObj.SetActive(false);
            return true;
        }
    }

    /// <summary>
    /// Solves constant-acceleration motion d = v·t + ½·g·t² for v, giving the launch velocity that
    /// reaches terminalPosition after arrivalTime. Example: dir (4, 0), gravity (0, -10) and t 1
    /// give (4, 5). Only x and y count, because dir is a Vector2.
    /// </summary>
    public Vector2 CalculateInverseTrajectoryVelocity(Vector3 initialPosition, Vector3 terminalPosition, Vector2 gravity, float arrivalTime)

    {

        // make sure we don't have any zero time passage - at a minumum it will be the fixedDeltaTime

        if (arrivalTime < Time.fixedDeltaTime)

            arrivalTime = Time.fixedDeltaTime;


        // figure out how far up (or down if generally moving downward) we have to go across our planned flight time period

        Vector2 dir = terminalPosition - initialPosition;


        // we'll calculate the velocity of the projectile here and return it

        Vector2 velocity = (dir / arrivalTime) - 0.5f * gravity * arrivalTime;


        // return our resulting velocity

        return velocity;

    }

    /// <summary>
    /// Used by EnemyFly for each regular enemy and by BossHit for each boss hit; the perfect count
    /// is read from TouchManager at call time.
    /// </summary>
    void RecordScoreByCombo()
    {
        perfect = TouchManager.instance.perfectCount;
        // Adds 10 points per 3 perfects on a base of 10. For example, 7 perfects give 2*10+10 =
        // 30. It caps at 70 from 18 perfects. The super saiyan costume adds 10 after the cap, so
        // up to 80.
        int scoreByCombo = (perfect / 3) * 10;
        scoreByCombo += 10;

        if (scoreByCombo > 70)
            scoreByCombo = 70;

        if(ShopManager.instance.curCostume == (int)E.COSTUME_TYPE.SUPER_SAIYAN && ShopManager.instance.costumeType == ShopManager.COSTUME_TYPE.SPECIAL)
        {
            scoreByCombo +=10;
        }

        GameManager.instance.RecordScore(scoreByCombo);
    }

    /// <summary>
    /// On first contact with a SpeedChecker, a regular enemy slows to -1 on x and shows its sweat
    /// effect. Bosses pass through unchanged.
    /// </summary>
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("SpeedChecker") && !isNearByPlayer)
        {
            if (enemyType == EnemyType.Top || enemyType == EnemyType.Middle || enemyType == EnemyType.Bottom)
            {
                isNearByPlayer = true;
                sweatAnimator.gameObject.SetActive(true);
                sweatAnimator.SetTrigger("Sweat");
                eRigidbody.velocity = new Vector2(-1, 0);
            }
        }
    }
}
