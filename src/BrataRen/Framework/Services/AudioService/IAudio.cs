namespace BrataRen.Framework.Services.AudioService
{
    /// <summary>
    /// Simple interface for playing SFX.
    /// </summary>
    public interface IAudio : IProvider, IService
    {
        /// <summary>
        /// Plays an effect with the target volume and given pitch
        /// </summary>
        void PlayEffect(string effect, float volume = 1.0f, float pitch = 1.0f, bool isLoop = false);

        /// <summary>
        /// Returns whether the audio is muted or not.
        /// </summary>
        bool IsMuted();

        /// <summary>
        /// Toggles the audio
        /// </summary>
        void ToggleAudio();
    }
}
