// Stand-in for Unity's Animator (keeps its parameters; animation events given by the host) and ParticleSystem (a plain holder).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Animator keeps its parameters in one dictionary and plays no clips: SetTrigger and OnEnable
    /// only schedule the events the host gave, timed by Time.time. ParticleSystem only keeps a
    /// playing flag and the particle array it is handed.
    /// </summary>
    public class Animator : Behaviour
    {
        /// An animation event the host gives: after SetTrigger(trigger), `message` is sent to the object `delay` simulated seconds later.
        [Serializable]
        public class AnimatorEvent
        {
            public string trigger;
            public float delay;
            public string message;
        }

        public float speed = 1f;
        List<AnimatorEvent> events = new List<AnimatorEvent>();
        [NonSerialized] readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        [NonSerialized] string state;

        /// Stand-in hook for the host: an animation event fired by a trigger (e.g. "TriggerClose" -> "SetActiveFalse").
        public void AddEvent(string trigger, float delay, string message)
        {
            events.Add(new AnimatorEvent { trigger = trigger, delay = delay, message = message });
        }

        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { return parameters.TryGetValue(name, out var v) && v is bool b && b; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { return parameters.TryGetValue(name, out var v) && v is float f ? f : 0f; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { return parameters.TryGetValue(name, out var v) && v is int i ? i : 0; }
        public void ResetTrigger(string name) { parameters[name] = false; }
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            Fire(name);
        }
        /// <summary>Events added with an empty trigger belong to the entry state's clip: they fire each time the Animator is enabled.</summary>
        void OnEnable() { Fire(""); }
        void Fire(string name)
        {
            if (go == null || !go.Live || !enabled) return;
            foreach (var e in events)
            {
                if (e.trigger != name) continue;
                string message = e.message;
                EnginePlayer.Schedule(Time.time + e.delay, () =>
                {
                    if (this != null && isActiveAndEnabled) gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
                });
            }
        }
        /// <summary>
        /// Only stores the name here, whereas Unity's Animator switches to that state.
        /// </summary>
        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer) { state = stateName; }
    }

    public class ParticleSystem : Component
    {
        [NonSerialized] bool playing;
        Particle[] particles = new Particle[0];
        MainData mainData = new MainData();
        bool emissionEnabled = true;

        [Serializable] class MainData { public float simulationSpeed = 1f; public Color startColor = Color.white; }

        public bool isPlaying { get { return playing; } }
        public int particleCount { get { return particles.Length; } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public MainModule main { get { return new MainModule(this); } }

        public void Play() { Play(true); }
        /// <summary>
        /// Only sets a flag, so no particles are emitted and particleCount changes only through
        /// SetParticles or Clear.
        /// </summary>
        public void Play(bool withChildren) { ForEach(withChildren, p => p.playing = true); }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { ForEach(withChildren, p => p.playing = false); }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { ForEach(withChildren, p => p.particles = new Particle[0]); }
        void ForEach(bool withChildren, Action<ParticleSystem> a)
        {
            if (!withChildren) { a(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) a(p);
        }

        public int GetParticles(Particle[] buffer)
        {
            int n = Math.Min(buffer.Length, particles.Length);
            Array.Copy(particles, buffer, n);
            return n;
        }
        public void SetParticles(Particle[] buffer, int size)
        {
            particles = new Particle[Math.Max(0, Math.Min(size, buffer.Length))];
            Array.Copy(buffer, particles, particles.Length);
        }

        public struct Particle
        {
            public Vector3 position;
            public Color32 startColor;
            /// <summary>
            /// Returns the start colour unchanged, whereas Unity evaluates the colour over the
            /// particle's lifetime.
            /// </summary>
            public Color32 GetCurrentColor(ParticleSystem system) { return startColor; }
        }

        /// Writes through to its system, as Unity's module handles do.
        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }
            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float simulationSpeed { get { return system.mainData.simulationSpeed; } set { system.mainData.simulationSpeed = value; } }
            public MinMaxGradient startColor { get { return system.mainData.startColor; } set { system.mainData.startColor = value.color; } }
        }

        public struct MinMaxGradient
        {
            public Color color;
            public MinMaxGradient(Color color) { this.color = color; }
            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
        }
    }
}
