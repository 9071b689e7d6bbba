/*
 * Plays a ground-hit effect where a shot ball lands, once per shot.
 */
using UnityEngine;

public class GroundChecker : MonoBehaviour {

    public ParticleSystem groundHitParticle;
    public TouchManager touchManager;
    private Vector3 particlePos;

    void Start()
    {
        // Keeps the particle's starting y and z so that only x follows the ball.
        particlePos = groundHitParticle.transform.position;
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.CompareTag("Ball") && touchManager.isShoot)
        {
            // Clearing isShoot means later bounces of the same ball play no effect.
            touchManager.isShoot = false;
            particlePos.x = col.transform.position.x;
            groundHitParticle.transform.position = particlePos;
            groundHitParticle.Play();
        }
    }

}
