/*
 * Plays effects only while the SFX setting allows it: reads the setting at construction, keeps it
 * current through a settings listener, and forwards each play to a single EffectPlayer.
 */
namespace BrataRen.Framework.Services.AudioService.SFX
{
    internal class EffectController
    {
        private readonly EffectPlayer _player;

        private bool _isSfxOn = true;

        public EffectController()
        {
            _player = EffectPlayer.NewPlayer();

            _isSfxOn = GameServices.GetSettings().GetSettingBool(SettingsType.SFX);

            GameServices.GetSettings().AddSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
        }

        public void PlayEffect(string effect)
        {
            if (_isSfxOn)
            {
                _player.PlayEffect(effect);
            }
        }

        private void OnSfxSettingsChanged()
        {
            _isSfxOn = GameServices.GetSettings().GetSettingBool(SettingsType.SFX);
        }

        /// <summary>
        /// Unsubscribes the same handler the constructor registered and destroys the EffectPlayer
        /// object.
        /// </summary>
        public void Destroy()
        {
            GameServices.GetSettings().RemoveSettingsListener(SettingsType.SFX, OnSfxSettingsChanged);
            UnityEngine.Object.Destroy(_player.gameObject);
        }
    }
}
