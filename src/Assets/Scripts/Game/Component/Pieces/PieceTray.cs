/*
 * Keeps up to three pieces in fixed slots spread across the camera width, and spawns, removes and
 * reports them. Init works out a cube scale and slot positions from the board's camera size, then
 * restores any saved pieces. NewBatch fills slots with random pieces or with pieces known to fit
 * the grid, slides them in, and publishes PieceTrayNew. RemovePiece clears a slot and publishes
 * PieceTrayRemove. _pieceCount follows spawns and removals, and GetCurrentPieces exports the slots
 * in the same format AddPresetPieces reads.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Services;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Pieces
{
    public class PieceTray : MonoBehaviour
    {
        private Board _board;
        /// <summary>
        /// Slot index i matches _pos[i]; a null entry is an empty slot.
        /// </summary>
        private readonly Piece[] _currentPieces = new Piece[3];
        private int _pieceCount;
        private readonly float[] _pos = new float[3];
        private float _cubeScale = 1;
        private PieceGenerator _pieceGenerator;
        private PieceData[] _rawPieceData;
        private float _width;

        public static PieceTray NewPieceTray(PieceData[] pieces, Type[][][] currentPieces, Board board, Vector3 pos)
        {
            GameObject pieceTrayGo = new GameObject("Piece Tray");
            pieceTrayGo.transform.parent = board.gameObject.transform;
            pieceTrayGo.transform.position = pos;

            PieceTray pieceTray = pieceTrayGo.AddComponent<PieceTray>();
            pieceTray.Init(pieces, currentPieces, board);
            return pieceTray;
        }

        private void Init(PieceData[] pieceData, Type[][][] currentPieces, Board parent)
        {
            _rawPieceData = pieceData;
            _board = parent;

            _width = _board.GetCameraSize();

            // Scales cubes so that 17 cube widths span the tray: three 5-cell slots plus two
            // 1-cell gaps. With width 17 and cube size 1 the scale is 1.
            _cubeScale = _width / 17 / Board.GetCubeSize();

            for (int i = 0; i < 3; i++)
            {
                // Slot centre = left edge + (6i + 2.5) scaled cubes, since each slot takes 5 cells
                // plus a 1-cell gap and 2.5 is the middle of 5. With width 17 and scale 1 this
                // gives −6, 0 and 6.
                _pos[i] = -_width / 2 + (5 * i + i + 2.5f) * Board.GetCubeSize() * _cubeScale;
            }

            _pieceGenerator = new PieceGenerator(pieceData);

            AddPresetPieces(currentPieces);
        }

        /// <summary>
        /// Saved entries that are null leave their slot empty. Restored pieces are not animated and
        /// get no start position, so their first Hold records one.
        /// </summary>
        private void AddPresetPieces(Type[][][] currentPieces)
        {
            if (currentPieces != null)
            {
                for (var i = 0; i < currentPieces.Length; i++)
                {
                    if (currentPieces[i] != null)
                    {
                        _currentPieces[i] = SpawnPresetPiece(currentPieces[i]);
                        _currentPieces[i].transform.localScale = new Vector3(_cubeScale, _cubeScale, 1);
                        _currentPieces[i].transform.localPosition = new Vector3(_pos[i], 0, 0);
                    }
                }
            }
        }

        private Piece SpawnPresetPiece(Type[][] currentPiece)
        {
            _pieceCount++;
            return Piece.NewPiece(currentPiece, _board, this);
        }

        /// <summary>
        /// Overwrites slots 0 to count−1. Each piece spawns 10 units to the right and tweens left,
        /// with staggered durations of 0.17, 0.27 and 0.37 s. When withAllPlayablePieces is true,
        /// grid must be supplied.
        /// </summary>
        public void NewBatch(int count, bool withAllPlayablePieces = false, Grid.Grid grid = null)
        {
            GameServices.GetAudio().PlayEffect("new_batch");

            for (int i = 0; i < count; i++)
            {
                _currentPieces[i] = withAllPlayablePieces ? SpawnNewPlayablePiece(grid) : SpawnNewRandomPiece();
                _currentPieces[i].transform.localScale = new Vector3(_cubeScale, _cubeScale, 1);
                _currentPieces[i].transform.localPosition = new Vector3(_pos[i] + 10, 0, 0);

                LeanTween.moveLocalX(_currentPieces[i].gameObject, _currentPieces[i].transform.localPosition.x - 10, 0.17f + i*0.1f).setEase(
                    LeanTweenType.easeOutCirc);

                // Set starting position so that Piece can return to it when dropped
                _currentPieces[i].SetStartPos(_currentPieces[i].transform.position - new Vector3(10, 0, 0));
            }

            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayNew, this, null));
        }

        private Piece SpawnNewRandomPiece()
        {
            Type[][] pieceData = _pieceGenerator.GeneratePiece();
            _pieceCount++;
            return Piece.NewPiece(pieceData, _board, this);
        }

        /// <summary>
        /// Draws, tests and destroys candidates until one fits somewhere on the grid. The count is
        /// only increased for the piece that is kept.
        /// </summary>
        private Piece SpawnNewPlayablePiece(Grid.Grid grid)
        {
            Type[][] pieceData;
            Piece piece = null;
            do
            {
                if (piece != null)
                {
                    piece.Destroy();
                }
                pieceData = _pieceGenerator.GeneratePiece();
                piece = Piece.NewPiece(pieceData, _board, this);
            } while (!IsPiecePlayable(piece, grid));
            _pieceCount++;

            return piece;
        }

        public int GetPieceCount()
        {
            return _pieceCount;
        }

        /// <summary>
        /// Clears the slot holding toRemove, destroying the piece first when it goes to the trash.
        /// The event's index stays 0 when no slot matches, as when Reset passes an empty slot.
        /// </summary>
        public void RemovePiece(Piece toRemove, bool toTrash = false)
        {
            int index = 0;

            for (int i = 0; i < 3; i++)
            {
                if (_currentPieces[i] != null)
                {
                    if (_currentPieces[i] == toRemove)
                    {
                        index = i;

                        if (toTrash) _currentPieces[index].Destroy();
                        _currentPieces[i] = null;
                        _pieceCount--;
                    }
                }
            }

            _board.GetMessageBus().Publish(new Event(Topic.PieceTrayRemove, this, new Dictionary<string, object> {{"index", index}, {"removed", toRemove}}));
        }

        /// <summary>
        /// Tries every non-null grid cell as the anchor for the piece's base block without setting
        /// candidates. A null piece counts as unplayable.
        /// </summary>
        private bool IsPiecePlayable(Piece currentPiece, Grid.Grid grid)
        {
            GridBlock[][] gridBlocks = grid.GetGridBlocks();

            if (currentPiece != null)
            {
                for (int row = 0; row < gridBlocks.Length; row++)
                {
                    for (int col = 0; col < gridBlocks[row].Length; col++)
                    {
                        GridBlock block = gridBlocks[row][col];
                        if (block != null && currentPiece.CheckAvailableByPos(gridBlocks, col, row, false))
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// True as soon as any slot's piece fits somewhere; empty slots never count.
        /// </summary>
        public bool HasAvailableMove(Grid.Grid grid)
        {
            for (int i = 0; i < _currentPieces.Length; i++)
            {
                if (IsPiecePlayable(_currentPieces[i], grid))
                {
                    return true;
                }
            }
            return false;
        }

        public PieceData[] GetPieces()
        {
            return _rawPieceData;
        }

        /// <summary>
        /// Always returns three entries, with null for empty slots.
        /// </summary>
        public Type[][][] GetCurrentPieces()
        {
            Type[][][] currentPieceData = new Type[3][][];

            for (int i = 0; i < _currentPieces.Length; i++)
            {
                currentPieceData[i] = _currentPieces[i] != null ? _currentPieces[i].GetPieceData() : null;
            }
            return currentPieceData;
        }

        /// <summary>
        /// Returns the live slot array, not a copy.
        /// </summary>
        public Piece[] GetCurrentPieceObjects()
        {
            return _currentPieces;
        }

        /// <summary>
        /// Removes and destroys all three slots, which publishes one remove event per slot even
        /// when it is empty, then deals a full new batch.
        /// </summary>
        public void Reset(bool withAllPlayablePieces = false, Grid.Grid grid = null)
        {
            for (int i=0; i < 3; i++)
            {
                RemovePiece(GetCurrentPieceObjects()[i], true);
            }
            NewBatch(3, withAllPlayablePieces, grid);
        }

        /// <summary>
        /// Destroys the pieces but leaves the slot entries and _pieceCount unchanged.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < _currentPieces.Length; i++)
            {
                if (_currentPieces[i] != null)
                {
                    _currentPieces[i].Destroy();
                }
            }
        }
    }
}
