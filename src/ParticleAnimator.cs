/*
 * Plays a particle system on real time, stepping it by hand each frame so it runs even when the
 * time scale is 0. Once the system's duration has passed, it deactivates its object.
 */
using UnityEngine;

public class ParticleAnimator : MonoBehaviour
{
	ParticleSystem particle;
	float lastTime;
	float duration;
	
	void OnEnable ()
	{
		particle = GetComponent<ParticleSystem>();
		duration = 0f;
		
		// Start time
		lastTime = Time.realtimeSinceStartup;
		particle.Simulate(0f, true, true);
	}
	
	void Update ()
	{
		// Time accumulation
		var deltaTime = Time.realtimeSinceStartup - lastTime;
		Debug.Log ("deltaTime = " + deltaTime);
		particle.Simulate(deltaTime, true, false);
		lastTime = Time.realtimeSinceStartup;
		
		// Disable this component when the duration is passed
		duration += Time.unscaledDeltaTime;
		if (duration >= particle.duration)
		{
			this.gameObject.SetActive(false);
		}
	}
}
