/*
 * Exposes sound-effect playback as a service by handing every play to an EffectController created
 * in Start.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.AudioService.SFX;

namespace BrataRen.Framework.Services.AudioService
{
    internal class AudioProvider : IAudio, IProvider
    {
        private EffectController sfx;

        public AudioProvider()
        {
        }

        public void Awake()
        {
        }

        public void Start()
        {
            // The controller exists only after Start, so PlayEffect and Destroy must not be called
            // before it.
            sfx = new EffectController();
        }

        public void Destroy()
        {
            sfx.Destroy();
        }

        public void PlayEffect(string effect)
        {
            sfx.PlayEffect(effect);
        }

        public void PlayEffect(string effect, float volume = 1f, float pitch = 1f, bool isLoop = false)
        {
            PlayEffect(effect);
        }

        /// <summary>
        /// The sound is the SFX setting, which the effect controller follows.
        /// </summary>
        public bool IsMuted()
        {
            return !GameServices.GetSettings().GetSettingBool(SettingsType.SFX);
        }

        public void ToggleAudio()
        {
            GameServices.GetSettings().SetSetting(SettingsType.SFX, IsMuted());
        }
    }
}
