/*
 * The game's config as a service (GameServices.GetGameConfig()): typed values by key, the defaults
 * overridden by the A/B test the player is in, and listeners told when the test result is applied.
 */
using System;

namespace BrataRen.Framework.Services.GameConfig
{
    public interface IGameConfig : IService
    {
        int GetInt(string key);
        string GetString(string key);
        bool IsReady();
        void AddReadyListener(Action callback);
        void RemoveReadyListener(Action callback);

        /// <summary>
        /// Takes the values of the last test kept on the device, before the backend answers.
        /// </summary>
        void GetPersistedABTestValues();

        /// <summary>
        /// Applies what the A/B test flow ended with: the registered test's values, or the defaults.
        /// </summary>
        void OnABTestReady();
    }
}
