/*
 * The game's start data (the piece catalogue with its weights) and the saved game in progress.
 */
using Assets.Scripts.Game.Data;

namespace BrataRen.Framework.Services.GameSettings
{
    public interface IGameSetting : IProvider
    {
        GameData GetDefaultGameData();
        void SaveGame(GameData gameData, bool flush = true);
        bool HasSavedGame();
        GameData GetSavedGameData();
        void ClearSave();
    }
}
