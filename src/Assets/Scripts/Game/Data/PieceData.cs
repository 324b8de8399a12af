/*
 * Pairs a piece's cell layout with its integer selection weight.
 */
using Assets.Scripts.Game.Component.Blocks;

namespace Assets.Scripts.Game.Data
{
    public class PieceData
    {
        public Type[][] Piece;
        public int Weight;
    }
}
