/*
 * Names the game-flow signals, from game start and score changes to game-over panel actions.
 */
namespace BrataRen.Framework.Bridge
{
    public enum GameEvent
    {
        GameLost,
        GameStarted,
        ScoreUpdate,
        DisableUI,
        RemoveAd,
        HideGameOverPanel,
        GoHomeFromGameOverPanel,
    }
}
