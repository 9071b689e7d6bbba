using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs child particle systems on real time so that effects keep moving while Time.timeScale is 0,
/// for example when the game is paused.
/// </summary>
public class UnScaledTimeParticle : MonoBehaviour
{
    double lastTime;
    private ParticleSystem[] particles;
    private bool isPlay;

    private float duration;
    private float delTime;//duration 을 체크하는 데 필요한 값
    private bool looping;//영구 이펙트인지 판단하는 flag

    void Awake()
    {
        particles = GetComponentsInChildren<ParticleSystem>();
        // Duration and looping are taken from the first child only. Awake throws if there are no
        // ParticleSystems under this object.
        duration = particles[0].duration;
        looping = particles[0].loop;
    }

    /// <summary>
    /// Each call starts a new coroutine. Calling Play while one is running makes two loops simulate
    /// the same particles.
    /// </summary>
    public void Play()
    {
        isPlay = true;
        lastTime = Time.realtimeSinceStartup;
        delTime = 0;
        StartCoroutine(CoPlay());
    }

    public void Stop()
    {
        isPlay = false;
    }

    IEnumerator CoPlay()
    {
        while (isPlay)
        {
            delTime += Time.unscaledDeltaTime;

            // Advances by the real time since the last frame. The list already holds every child,
            // so each system is advanced alone; false for restart keeps each step adding to the
            // current state.
            float deltaTime = Time.realtimeSinceStartup - (float)lastTime;
            for (int i = 0; i < particles.Length; i++)
                particles[i].Simulate(deltaTime, false, false);

            lastTime = Time.realtimeSinceStartup;
            yield return null;
            //duration이 끝난 이펙트는 삭제 하는 프로그램
            if (looping == false)
            {
                // One-shot effects are cleared once the real time elapsed passes the first child's
                // duration. Looping effects run until Stop.
                if (delTime > duration)
                {
                    for (int i = 0; i < particles.Length; i++)
                        particles[i].Clear();
                    isPlay = false;
                }
            }

        }
    }
}
