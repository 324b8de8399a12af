/*
 * Picks piece layouts at random, in proportion to integer weights. The constructor adds up the
 * weights once. Each draw takes a value in [0, total) and walks the entries, subtracting each
 * weight until the value falls inside one. With weights 3 and 1 (total 4), draws 0–2 give index 0
 * and 3 gives index 1.
 */
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Data;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Pieces
{
    class PieceGenerator
    {
        private readonly PieceData[] _pieceData;
        private readonly int _totalWeight;

        public PieceGenerator(PieceData[] pieceData)
        {
            _pieceData = pieceData;
            for (int i = 0; i < pieceData.Length; i++)
            {
                _totalWeight += pieceData[i].Weight;
            }
        }

        public Type[][] GeneratePiece()
        {
            int pieceIndex = GetWeightedRandom();
            return _pieceData[pieceIndex].Piece;
        }

        private int GetWeightedRandom()
        {
            int randVal = Random.Range(0, _totalWeight);

            for (int i = 0; i < _pieceData.Length; i++)
            {
                if (randVal < _pieceData[i].Weight)
                {
                    return i;
                }

                randVal -= _pieceData[i].Weight;
            }

            // Reached when no entry matches, for example when every weight is zero.
            throw new System.Exception("Weighted random screwed up.");
        }
    }
}
