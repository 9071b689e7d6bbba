/*
 * Resets the EnemyStat of each Enemy-tagged collider that enters this trigger.
 */
using UnityEngine;

public class FlyEnemyChecker : MonoBehaviour {

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.CompareTag("Enemy"))
        {
            col.GetComponent<EnemyStat>().EnemyReset();
        }
    }

}
