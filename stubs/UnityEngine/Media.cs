// Stand-in for the engine's audio, animation and particles, which play nothing here but keep their
// state: AudioSource records each clip it plays (StandIns.Engine.Sounds) and is playing for the clip's
// length; Animator keeps its parameters; ParticleSystem records Play.
using System.Collections.Generic;
using StandIns;

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Custom = 2 }

    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float spatialBlend, dopplerLevel = 1f, spread, minDistance = 1f, maxDistance = 500f;
        public bool loop;
        public AudioRolloffMode rolloffMode;
        float playingUntil = -1f;

        public bool isPlaying { get { return playingUntil >= 0f && (loop || Time.time < playingUntil); } }

        public void Play()
        {
            if (clip == null) return;
            Engine.Sounds.Add(clip.name);
            playingUntil = Time.time + clip.length;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public void SetInteger(string name, int value) { parameters[name] = value; }
        public int GetInteger(string name) { object v; return parameters.TryGetValue(name, out v) && v is int ? (int)v : 0; }
    }

    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int plays { get; private set; }
        public Color startColor { get; set; } = Color.white;

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            isPlaying = true; plays++;
            if (withChildren) foreach (var p in GetComponentsInChildren<ParticleSystem>()) if (p != this) p.Play(false);
        }
        public void Clear() { }
    }
}
