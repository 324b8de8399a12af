/*
 * Plays one-shot effects on a dedicated scene object. Each play adds a fresh AudioSource, so
 * several effects can overlap, and each source is removed once its clip ends.
 */
using System.Collections;
using BrataRen.Framework.Services.AudioService.Dictionary;
using UnityEngine;

namespace BrataRen.Framework.Services.AudioService.SFX
{
    internal class EffectPlayer : MonoBehaviour
    {
        /// <summary>
        /// Creates a new GameObject on every call; EffectController keeps the single player it
        /// creates.
        /// </summary>
        public static EffectPlayer NewPlayer()
        {
            GameObject go = new GameObject("EffectPlayer");
            return go.AddComponent<EffectPlayer>();
        }

        public void PlayEffect(string effect)
        {
            AudioClip clip = AudioDict.GetEffectClip(effect);

            if (clip != null)
            {
                StartCoroutine(PlayAndDestroyRoutine(clip));
            }
        }

        private IEnumerator PlayAndDestroyRoutine(AudioClip clip)
        {
            AudioSource audio = gameObject.AddComponent<AudioSource>();
            audio.clip = clip;
            // A spatial blend of 0 makes the source fully 2D, so the effect sounds the same
            // wherever the listener is.
            audio.dopplerLevel = 0f;
            audio.spatialBlend = 0f;
            audio.spread = 360f;
            audio.minDistance = 0f;
            audio.maxDistance = 1000f;
            audio.rolloffMode = AudioRolloffMode.Custom;
            audio.Play();

            // Checks once per frame; the first yield comes before isPlaying is tested.
            do
            {
                yield return null;
            } while (audio.isPlaying);

            // Only the AudioSource is removed; the player object stays for later effects.
            Destroy(audio);

            yield break;
        }
    }
}
