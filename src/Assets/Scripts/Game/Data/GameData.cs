/*
 * Plain data for a game's setup: initial blocks, weighted piece pool, tray slots, score and a
 * continue flag.
 */
using Assets.Scripts.Game.Component.Blocks;

namespace Assets.Scripts.Game.Data
{
    public class GameData
    {
        public InitialBlock[] InitialBlocks;
        public PieceData[] Pieces;

        public Type[][][] CurrentPieces;

        public int StartingScore;

        public bool UsedRvContinue;
    }
}
