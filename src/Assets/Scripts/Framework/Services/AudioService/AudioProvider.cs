/*
 * Exposes sound effect playback as a service by forwarding to an EffectController. That controller
 * is only created in Start, so Start must run before PlayEffect or Destroy.
 */
using UnityEngine;
using Assets.Scripts.Framework.Services.AudioService.SFX;
using Assets.Scripts.Framework.Services.AudioService.Dictionary;

namespace Assets.Scripts.Framework.Services.AudioService
{
    internal class AudioProvider : Audio, Provider
    {
        private EffectController sfx;

        #region Provider methods
		public void Awake() {}
		public void Start() {
            sfx = new EffectController();
        }
        public void Destroy() { sfx.Destroy(); }
        #endregion

        #region Audio methods
        public void PlayEffect(Effect effect) { sfx.PlayEffect(effect); }
        #endregion
    }
}
