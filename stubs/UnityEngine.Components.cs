// Stands in for the Unity engine: animation, audio, particles, 2D physics state, sprites, textures, camera.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class RuntimeAnimatorController : Object { }

    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public class Animator : Behaviour
    {
        public AnimatorUpdateMode updateMode { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public string lastPlayed, lastTrigger;
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        /// <summary>
        /// Only records the state name; layer and normalizedTime are ignored and nothing animates,
        /// unlike Unity.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) { lastPlayed = stateName; }
        public void SetTrigger(string name) { lastTrigger = name; parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { return isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    public static class AudioListener
    {
        public static bool pause;
    }

    public class AudioSource : Behaviour
    {
        float vol = 1f;
        public AudioClip clip { get; set; }
        public AudioClip lastOneShot;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get; private set; }
        public float time { get; set; }
        public float volume { get { return vol; } set { vol = Mathf.Clamp01(value); } }
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; time = 0f; }
        /// <summary>
        /// Only remembers the clip and ignores volumeScale, while Unity plays the sound alongside
        /// any clip already playing.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) { lastOneShot = clip; }

        internal void Advance(float seconds)
        {
            if (!isPlaying || !isActiveAndEnabled || AudioListener.pause) return;
            time += seconds;
            if (clip == null || clip.length <= 0f || time < clip.length) return;
            if (loop) time %= clip.length; else Stop();
        }
    }

    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public bool loop = true;
        public float time { get; set; }
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) { Each(withChildren, p => p.isPlaying = true); }
        public void Stop(bool withChildren = true) { Each(withChildren, p => p.isPlaying = false); }
        public void Clear(bool withChildren = true) { Each(withChildren, p => p.time = 0f); }
        public void Simulate(float t, bool withChildren = true, bool restart = true)
        {
            Each(withChildren, p => { p.time = restart ? t : p.time + t; p.isPlaying = false; });
        }
        void Each(bool withChildren, Action<ParticleSystem> act)
        {
            if (withChildren) foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
            else act(this);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float gravityScale = 1f;
    }

    public class PhysicsMaterial2D : Object
    {
        public float friction = 0.4f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public PhysicsMaterial2D sharedMaterial { get; set; }
    }

    public class BoxCollider2D : Collider2D { }

    public class Collision2D
    {
        public Collision2D(GameObject other) { gameObject = other; }
        public GameObject gameObject { get; private set; }
        public Transform transform { get { return gameObject.transform; } }
        public Collider2D collider { get { return gameObject.GetComponent<Collider2D>(); } }
    }

    public class Camera : Behaviour { }

    public class Renderer : Component
    {
        public bool enabled = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color = Color.white;
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>
        /// Rect and pivot are ignored, while Unity cuts the sprite from that area of the texture
        /// around that pivot.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, name = texture.name };
        }
    }

    public class Texture2D : Object
    {
        Color32[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        /// <summary>
        /// The format and mipChain arguments are ignored, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGB24, bool mipChain = true)
        {
            this.width = width; this.height = height; name = "";
            pixels = new Color32[width * height];
        }

        // No rendering happens, so the screen reads back black.
        public void ReadPixels(Rect source, int destX, int destY)
        {
            for (int y = 0; y < (int)source.height; y++)
                for (int x = 0; x < (int)source.width; x++)
                    if (x + destX < width && y + destY < height) pixels[(y + destY) * width + x + destX] = new Color32(0, 0, 0, 255);
        }

        /// <summary>
        /// Empty here, while Unity uploads the pixel changes to the GPU.
        /// </summary>
        public void Apply(bool updateMipmaps = true) { }
    }
}
