// Stand-in for the engine's audio, animation and particles, which play nothing here but keep their
// state: AudioSource records each clip it plays (StandIns.Engine.Sounds) and is playing for the clip's
// length; Animator keeps its parameters and the state asked for; ParticleSystem records Play/Stop.
using System.Collections.Generic;
using StandIns;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
        public int samples { get { return (int)(length * frequency); } }
        public int frequency { get; set; } = 44100;
        public int channels { get; set; } = 2;
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, spread, minDistance = 1f, maxDistance = 500f, panStereo;
        public bool loop, mute, playOnAwake = true;
        public AudioRolloffMode rolloffMode;
        float playingUntil = -1f;

        public bool isPlaying { get { return playingUntil >= 0f && (loop || Time.time < playingUntil); } }
        public float time { get; set; }

        public void Play()
        {
            if (clip == null) return;
            Engine.Sounds.Add(clip.name);
            playingUntil = Time.time + clip.length;
        }
        public void Play(ulong delay) { Play(); }
        public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
        public void PlayOneShot(AudioClip c, float volumeScale) { if (c != null) Engine.Sounds.Add(c.name); }
        public void Stop() { playingUntil = -1f; }
        public void Pause() { playingUntil = -1f; }
        public static void PlayClipAtPoint(AudioClip c, Vector3 position) { if (c != null) Engine.Sounds.Add(c.name); }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly HashSet<string> triggers = new HashSet<string>();
        public float speed = 1f;
        public string state { get; private set; }

        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
        public void SetFloat(string name, float value) { parameters[name] = value; }
        public float GetFloat(string name) { object v; return parameters.TryGetValue(name, out v) && v is float ? (float)v : 0f; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public bool GetBool(string name) { object v; return parameters.TryGetValue(name, out v) && v is bool && (bool)v; }
        public void SetTrigger(string name) { triggers.Add(name); }
        public void ResetTrigger(string name) { triggers.Remove(name); }
        public bool IsTriggerSet(string name) { return triggers.Contains(name); }
        public void Play(string stateName) { state = stateName; }
        public void Play(string stateName, int layer) { state = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { state = stateName; }
        public void Rebind() { parameters.Clear(); triggers.Clear(); state = null; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public bool isStopped { get { return !isPlaying; } }
        public int plays { get; private set; }
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startLifetime { get; set; } = 5f;
        public float duration { get; set; } = 5f;
        public int particleCount { get { return 0; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            isPlaying = true; plays++;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            isPlaying = false;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Stop(false);
        }
        public void Pause() { isPlaying = false; }
        public void Clear() { }
        public void Clear(bool withChildren) { }
        public void Emit(int count) { }
    }
}
