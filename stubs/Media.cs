/*
 * Stand-in for the Unity engine: sprites, sound, animation and particles. Nothing is drawn or
 * heard; each keeps the state the scripts read back. Art and clips are blank placeholders that the
 * host names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public float length { get; }
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public bool flipX;
        public bool enabled = true;
        public Color color = Color.white;
        public int sortingOrder;
    }

    /// <summary>Plays from Play until Stop, or until a clip that does not loop has run its length.</summary>
    public class AudioSource : Behaviour
    {
        [NonSerialized] private float clipTime;
        [NonSerialized] private readonly List<(AudioClip clip, float left)> oneShots = new List<(AudioClip, float)>();

        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;

        public bool isPlaying { get; private set; }

        /// <summary>The clips sounding now: the source's own clip and any one-shots.</summary>
        public IEnumerable<AudioClip> playing => (isPlaying ? new[] { clip } : new AudioClip[0]).Concat(oneShots.Select(s => s.clip));

        public void Play()
        {
            isPlaying = clip != null;
            clipTime = 0f;
        }

        public void Stop() => isPlaying = false;

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => oneShots.Add((clip, clip.length));

        internal override void Advance()
        {
            float dt = Time.unscaledDeltaTime;
            clipTime += dt;
            if (isPlaying && !loop && clipTime >= clip.length) isPlaying = false;
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                oneShots[i] = (oneShots[i].clip, oneShots[i].left - dt);
                if (oneShots[i].left <= 0f) oneShots.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// A blank placeholder controller: Play and SetTrigger enter the state of that name, whose
    /// normalizedTime grows by speed each second.
    /// </summary>
    public class Animator : Behaviour
    {
        [NonSerialized] private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        [NonSerialized] private float normalizedTime;

        public float speed = 1f;

        public string currentState { get; private set; } = "";

        public void Play(string stateName)
        {
            currentState = stateName;
            normalizedTime = 0f;
        }

        public void SetTrigger(string name) => Play(name);
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            new AnimatorStateInfo { name = currentState, normalizedTime = normalizedTime };

        internal override void Advance()
        {
            if (enabled) normalizedTime += speed * Time.deltaTime;
        }
    }

    public struct AnimatorStateInfo
    {
        internal string name;
        public float normalizedTime { get; internal set; }
        public bool IsName(string name) => this.name == name;
    }

    /// <summary>Alive for its duration after its object wakes.</summary>
    public class ParticleSystem : Component
    {
        [NonSerialized] private float startTime;

        public float duration = 1f;

        internal override void Woke() => startTime = Time.time;
        public bool IsAlive() => Time.time - startTime < duration;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
    }
}
