/*
 * Plays sound effects only when the player's SFX setting allows it. EffectController caches that
 * setting and updates it through a settings listener. It hands allowed effects to an EffectPlayer,
 * a MonoBehaviour on its own GameObject that runs one coroutine per effect, so several effects can
 * sound at once.
 */
using UnityEngine;
using System.Collections;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService.SFX
{
    #region EffectController
    internal class EffectController
    {
        readonly private EffectPlayer player;
        private bool isSfxOn = true;

        public EffectController()
        {
            player = EffectPlayer.NewPlayer();
            #region Settings
            // Reads the current value first, then subscribes so later toggles update isSfxOn.
            // Destroy removes this same listener.
            isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
            ServiceLocator.GetSettings().AddSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
            #endregion
        }

        public void PlayEffect(Effect effect)
        {
            if (isSfxOn)
            {
                player.PlayEffect(effect);
            }
        }

        #region Settings
        private void OnSfxSettingsChanged()
        {
            isSfxOn = ServiceLocator.GetSettings().GetSettingBool(SettingsType.SFX);
        }
        #endregion

        public void Destroy()
        {
            #region Settings
            ServiceLocator.GetSettings().RemoveSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
            #endregion
            Object.Destroy(player.gameObject);
        }
    }
    #endregion

    internal class EffectPlayer : MonoBehaviour
    {
        public static EffectPlayer NewPlayer()
        {
            var go = new GameObject("EffectPlayer");
            return go.AddComponent<EffectPlayer>();
        }

        public void PlayEffect(Effect effect)
        {
            var clip = AudioDict.GetEffectClip(effect);

            if (clip != null)
            {
                // Each call gets a fresh AudioSource, so a new effect can start while earlier ones
                // are still playing.
                StartCoroutine(PlayAndDestroyRoutine(clip));
            }
        }

        IEnumerator PlayAndDestroyRoutine(AudioClip clip)
        {
            AudioSource audio = gameObject.AddComponent<AudioSource>();
            audio.clip = clip;
            // Doppler and pan level set to 0 with a spread of 360 play the clip without positional
            // effects.
            audio.dopplerLevel = 0f;
            audio.panLevel = 0f;
            audio.spread = 360f;
            audio.minDistance = 0f;
            audio.maxDistance = 1000f;
            audio.rolloffMode = AudioRolloffMode.Custom;

            audio.Play();

            // Waits at least one frame before checking isPlaying, then polls each frame until
            // playback ends and removes the source.
            do
            {
                yield return null;
            } while (audio.isPlaying);

            Destroy(audio);
        }
    }
}
