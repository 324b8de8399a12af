/*
 * Eleven topics with no explicit values, so BlockHit is 0, GameContinue is 10, and reordering them
 * renumbers them.
 */
namespace Assets.Scripts.Game.Component.MBus
{
    public enum Topic
    {
        BlockHit,
        BlockKill,
        BlockPlace,
        BlocksPlace,
        DestroyLine,
        ScoreUpdate,
        AddScore,
        PieceTrayNew,
        PieceTrayRemove,
        GameOver,
        GameContinue
    }
}
