/*
 * Counts enemies as they enter this trigger, once per enemy. The isCheck flag on the enemy's
 * EnemyStat keeps it from being counted again, and any of the four boss types also raises the
 * game's boss-appeared flag.
 */
using UnityEngine;

public class EnemyChecker : MonoBehaviour {

    private EnemyStat enemyStat;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Enemy"))
        {
            // Every Enemy-tagged collider reaching here needs an EnemyStat; the field only keeps
            // the last one seen.
            enemyStat = col.GetComponent<EnemyStat>();

            if (!enemyStat.isCheck)
            {
                enemyStat.isCheck = true;

                // Top, Middle and Bottom need nothing beyond the count below; each boss type sets
                // the same flag.
                switch (enemyStat.enemyType)
                {
                    case EnemyStat.EnemyType.Top:
                        break;
                    case EnemyStat.EnemyType.Middle:
                        break;
                    case EnemyStat.EnemyType.Bottom:
                        break;
                    case EnemyStat.EnemyType.Boss1:
                        GameManager.instance.isBossAppear = true;
                        break;
                    case EnemyStat.EnemyType.Boss2:
                        GameManager.instance.isBossAppear = true;
                        break;
                    case EnemyStat.EnemyType.Boss3:
                        GameManager.instance.isBossAppear = true;
                        break;
                    case EnemyStat.EnemyType.Boss4:
                        GameManager.instance.isBossAppear = true;
                        break;
                }

                GameManager.instance.enemyCount++;
            }
        }
    }

}
