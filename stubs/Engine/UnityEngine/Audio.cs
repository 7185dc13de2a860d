// Stand-in for Unity's audio: AudioSource plays for its clip's length in simulated time; AudioClip, AudioListener, AudioMixer hold their values.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// Stand-in helper (not Unity's signature): a silent clip of the given length in seconds.
        public static AudioClip Create(string name, float length) { return new AudioClip { name = name, length = length }; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] bool playing;
        [NonSerialized] float playUntil;
        [NonSerialized] float oneShotUntil = -1f;

        /// True while the clip plays (its length in simulated time, or until stopped when looping) or a one-shot plays.
        public bool isPlaying
        {
            get
            {
                if (go == null || !go.activeInHierarchy || !enabled) return false;
                return (playing && (loop || Time.time < playUntil)) || Time.time < oneShotUntil;
            }
        }

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() { Stop(); }

        public void Play()
        {
            if (clip == null || go == null || !go.activeInHierarchy || !enabled) return;
            playing = true;
            playUntil = Time.time + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }
        public void Stop() { playing = false; oneShotUntil = -1f; }
        public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
        public void PlayOneShot(AudioClip oneShot, float volumeScale)
        {
            if (oneShot == null || go == null || !go.activeInHierarchy || !enabled) return;
            oneShotUntil = Mathf.Max(oneShotUntil, Time.time + oneShot.length / Mathf.Max(Mathf.Abs(pitch), 0.01f));
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume = 1f;
        public static bool pause;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        public bool SetFloat(string name, float value) { values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return values.TryGetValue(name, out value); }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
    }
}
