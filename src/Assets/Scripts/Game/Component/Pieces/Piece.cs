/*
 * A draggable piece made of Blocks, built from a jagged grid of cell Types. NewPiece fills in the
 * data, board and tray before Init, then parents the piece to the tray. Init finds the bounding
 * box of the non-empty cells, creates one Block per cell centred on the piece, and adds a box
 * collider so the piece can be picked. Hold, Cancel and Place run the drag lifecycle.
 * CheckAvailable and CheckAvailableByPos fit the piece onto grid cells using offsets from its
 * first block. GameOver and GameContinue messages turn picking off and on through the collider.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Core.EventSystem;
using BrataRen.Framework.Util;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Pieces
{
    public class Piece : MonoBehaviour, Subscriber
    {
        /// <summary>
        /// Lerp factor per second. At 60 fps, 25/60 ≈ 0.42 of the remaining distance is covered
        /// each frame.
        /// </summary>
        private const float DRAG_COEFFICIENT = 25f;
        private Board _board;
        private float _cubesize;

        private float _height;
        /// <summary>
        /// The sentinels start at the opposite extremes so the first non-empty cell replaces each
        /// of them in CalculatePositions.
        /// </summary>
        private int _maxBottom = int.MinValue;
        private int _maxRight = int.MinValue;
        private int _minLeft = int.MaxValue;
        private int _minTop = int.MaxValue;
        private Type[][] _pieceData;
        private PieceTray _pieceTray;
        private float _spacing;
        /// <summary>
        /// Null until SetStartPos is called or the first Hold records the current position; Cancel
        /// tweens back here.
        /// </summary>
        private Vector3? _startPos;
        private Vector3 _startScale;
        private float _width;
        /// <summary>
        /// Filled in row-major order by DrawBlocks, so element 0 is the top-left-most non-empty
        /// cell, which the placement checks use as the base.
        /// </summary>
        private readonly List<Block> _blocks = new List<Block>();

        /// <summary>
        /// Relies on _board already being set, which NewPiece does right after AddComponent and
        /// before Start runs.
        /// </summary>
        private void Start()
        {
            _board.GetMessageBus().Subscribe(Topic.GameOver, this);
            _board.GetMessageBus().Subscribe(Topic.GameContinue, this);
        }

        private void OnDestroy()
        {
            _board.GetMessageBus().Unsubscribe(Topic.GameOver, this);
            _board.GetMessageBus().Unsubscribe(Topic.GameContinue, this);
        }

        public static Piece NewPiece(Type[][] pieceData, Board board, PieceTray aPieceTray)
        {
            GameObject pieceGo = new GameObject("Piece");
            Piece piece = pieceGo.AddComponent<Piece>();
            piece._pieceData = pieceData;
            piece._board = board;
            piece._pieceTray = aPieceTray;
            piece.Init();

            pieceGo.transform.parent = piece._pieceTray.gameObject.transform;
            pieceGo.transform.localPosition = Vector3.zero;

            return piece;
        }

        private void Init()
        {
            _cubesize = Board.GetCubeSize();
            _spacing = Board.GetSpacing();

            CalculatePositions();
            DrawBlocks();
            AddCollider();
        }

        /// <summary>
        /// Aims above the pointer by the board's drag shift plus half the piece height minus 0.5,
        /// and 0.1 nearer the camera on z. With height 2 that adds 0.5 on top of the drag shift.
        /// The Lerp eases toward that point instead of snapping.
        /// </summary>
        public void SetPosition(Vector3 pos)
        {
            var targetPosition = new Vector3(pos.x, pos.y + _board.GetDragShift() + _height / 2 - .5f, pos.z - 0.1f);

            gameObject.transform.position = Vector3.Lerp(gameObject.transform.position, targetPosition, Time.deltaTime * DRAG_COEFFICIENT);
        }

        public void SetStartPos(Vector3 startPos)
        {
            _startPos = startPos;
        }

        /// <summary>
        /// Sends the same isActive flag over both UIBridge and EventDispatcher. Hold sends false,
        /// and Cancel, Place and RemoveFromPieceTray send true.
        /// </summary>
        private void DisableUI(bool val)
        {
            UIBridge.PublishEvent(GameEvent.DisableUI, new Dictionary<string, object> {{"isActive", val}});

            EventDispatcher.DispatchEvent(GameEvent.DisableUI.ToString(), new Dictionary<string, object> {{"isActive", val}});
        }

        /// <summary>
        /// Stops any running tween, such as the tray slide-in, before grabbing. If a start position
        /// exists the piece first snaps there, so one that is still sliding in is taken from its
        /// resting spot. It then scales to 1 and drops its collider; Cancel adds a new one.
        /// </summary>
        public void Hold()
        {
            DisableUI(false);
            LeanTween.cancel(gameObject);
            _startScale = gameObject.transform.localScale;

            if (_startPos != null)
                gameObject.transform.position = _startPos.Value;
            else
            {
                _startPos = gameObject.transform.position;
            }

            LeanTween.scale(gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
            Destroy(gameObject.GetComponent<BoxCollider>());

            foreach (Block block in _blocks)
            {
                block.SetDrag(true);
            }
        }

        /// <summary>
        /// Tweens back to the start position over 0.2 s, while the scale is restored at once, and
        /// puts back the collider that Hold removed so the piece can be picked again.
        /// </summary>
        public void Cancel()
        {
            DisableUI(true);
            LeanTween.cancel(gameObject);

            if(_startPos != null)
                LeanTween.move(gameObject, _startPos.Value, 0.2f).setEase(LeanTweenType.easeOutSine);

            gameObject.transform.localScale = _startScale;
            AddCollider();

            foreach (Block block in _blocks)
            {
                block.SetDrag(false);
            }
        }

        private void SetColliderEnabled(bool val)
        {
            if (gameObject.GetComponent<BoxCollider>())
            {
                gameObject.GetComponent<BoxCollider>().enabled = val;
            }
        }

        private void AddCollider()
        {
            BoxCollider collider = gameObject.AddComponent<BoxCollider>();
            // Always a 5×5-cell square whatever the shape: 5 cubes plus 4 gaps per side. With cube
            // 1 and spacing 0.1 that is 5.4 on each side.
            collider.size = new Vector3(5 * _cubesize + (4 * _spacing), 5 * _cubesize + (4 * _spacing), .1f);
        }

        /// <summary>
        /// Each block locks onto the candidate cell that an earlier CheckAvailable(setCandidate)
        /// call gave it. The piece is then removed from the tray without the tray destroying it,
        /// BlocksPlace is published with the blocks, and finally this GameObject is destroyed.
        /// </summary>
        public void Place()
        {
            DisableUI(true);
            List<Block> blocks = new List<Block>();
            foreach (Block block in _blocks)
            {
                block.LockPieceOnCandidate(true);
                blocks.Add(block);
            }
            _pieceTray.RemovePiece(this);
            _board.GetMessageBus().Publish(new Event(Topic.BlocksPlace, this, new Dictionary<string, object> {{"blocks", blocks.ToArray()}}));
            DestroyPiece();
        }

        /// <summary>
        /// The tray is asked to destroy this piece (toTrash true), then the GameObject is destroyed
        /// here as well.
        /// </summary>
        public void RemoveFromPieceTray()
        {
            DisableUI(true);
            _pieceTray.RemovePiece(this, true);
            DestroyPiece();
        }

        public float GetWidth()
        {
            return _width;
        }

        public float GetHeight()
        {
            return _height;
        }

        /// <summary>
        /// Each non-empty cell is placed relative to the bounding box, so the top-left filled cell
        /// sits at the (-width/2, height/2) corner. The Block keeps its original column and row,
        /// which the placement checks subtract to get relative offsets.
        /// </summary>
        private void DrawBlocks()
        {
            for (int i = 0; i < _pieceData.Length; i++)
            {
                for (int j = 0; j < _pieceData[i].Length; j++)
                {
                    if (BlockNotEmpty(_pieceData[i][j]))
                    {
                        Vector3 pos = BrataRen.Framework.Util.Util.GetPositionForGridIndex(j - _minLeft, i - _minTop, -_width / 2, _height / 2, _cubesize, _spacing);
                        Block block = Block.NewBlock(_pieceData[i][j], transform, pos, j, i);
                        _blocks.Add(block);
                    }
                }
            }
        }

        /// <summary>
        /// Scans every cell for the rows and columns of non-empty cells, then sizes the piece. For
        /// example, filled cells in columns 1–2 of row 0 with cube 1 and spacing 0.1 give 2 columns
        /// and 1 row, so width = 2 + 0.1 = 2.1 and height = 1.
        /// </summary>
        private void CalculatePositions()
        {
            float cubeSize = Board.GetCubeSize();
            float spacing = Board.GetSpacing();

            for (int row = 0; row < _pieceData.Length; row++)
            {
                for (int col = 0; col < _pieceData[row].Length; col++)
                {
                    if (row < _minTop && BlockNotEmpty(_pieceData[row][col]))
                    {
                        _minTop = row;
                    }
                    if (row > _maxBottom && BlockNotEmpty(_pieceData[row][col]))
                    {
                        _maxBottom = row;
                    }
                    if (col < _minLeft && BlockNotEmpty(_pieceData[row][col]))
                    {
                        _minLeft = col;
                    }
                    if (col > _maxRight && BlockNotEmpty(_pieceData[row][col]))
                    {
                        _maxRight = col;
                    }
                }
            }

            var totalCols = _maxRight - _minLeft + 1;
            var totalRows = _maxBottom - _minTop + 1;

            if (totalCols > 0 && totalRows > 0)
            {
                _width = totalCols * cubeSize + (totalCols - 1) * spacing;
                _height = totalRows * cubeSize + (totalRows - 1) * spacing;
            }
        }

        private static bool BlockNotEmpty(Type type)
        {
            return type != Type.Empty;
        }

        /// <summary>
        /// Raycasts from the first block's world position. If the hit object is a GridBlock, that
        /// cell becomes the target for the first block and the whole piece is checked with
        /// setCandidate on, so each block remembers its target cell for Place. A miss or a non-grid
        /// hit returns false.
        /// </summary>
        public bool CheckAvailable(GridBlock[][] gridBlocks)
        {
            Block block = _blocks[0];
            Vector3 position = block.GetPosition();
            Ray ray = new Ray(position, new Vector3(position.x, position.y, 100));
            RaycastHit hit;

            if (Physics.Raycast(ray, out hit, 100))
            {
                GridBlock gridBlock = hit.transform.gameObject.GetComponent<GridBlock>();

                if (gridBlock != null)
                {
                    return CheckAvailableByPos(gridBlocks, gridBlock.GetX(), gridBlock.GetY(), true);
                }
            }

            return false;
        }

        /// <summary>
        /// Puts the base block at (x, y) and each other block at its own offset from the base:
        /// target = x − (baseX − blockX). With base (1,0), block (2,1) and target (4,4), that block
        /// lands on (5,5). Any cell out of range, null or rejected by IsAvailable gives false. With
        /// setCandidate on, blocks checked before a failure keep the candidates they were given.
        /// This needs at least one block.
        /// </summary>
        public bool CheckAvailableByPos(GridBlock[][] gridBlocks, int x, int y, bool setCandidate = false)
        {
            Block baseBlock = _blocks[0];

            int ix0 = baseBlock.GetX();
            int iy0 = baseBlock.GetY();

            int ix = x;
            int iy = y;

            foreach (Block probe in _blocks)
            {
                int dx = ix0 - probe.GetX();
                int dy = iy0 - probe.GetY();

                int xx = ix - dx;
                int yy = iy - dy;

                if (yy < 0 || yy >= gridBlocks.Length || xx < 0 || xx >= gridBlocks[yy].Length ||
                    gridBlocks[yy][xx] == null || !gridBlocks[yy][xx].IsAvailable(probe))
                {
                    return false;
                }

                if (setCandidate)
                {
                    probe.SetParentCandidate(gridBlocks[yy][xx]);
                }
            }

            return true;
        }

        /// <summary>
        /// Destroys every Block and then the piece GameObject. The tray uses it for trashing and
        /// for rejected candidates.
        /// </summary>
        public void Destroy()
        {
            for (int i = 0; i < _blocks.Count; i++)
            {
                _blocks[i].Destroy();
            }
            Destroy(gameObject);
        }

        public Type[][] GetPieceData()
        {
            return _pieceData;
        }

        /// <summary>
        /// Returns a new array, so changes to it do not affect the piece's own list.
        /// </summary>
        public Block[] GetBlocks()
        {
            return _blocks.ToArray();
        }

        private void DestroyPiece()
        {
            Destroy(gameObject);
        }

        public void OnEvent(Event anEvent)
        {
            switch (anEvent.Topic)
            {
                case Topic.GameOver:
                    // SetColliderEnabled does nothing while the piece has no collider, for example
                    // while it is held.
                    SetColliderEnabled(false);
                    break;
                case Topic.GameContinue:
                    SetColliderEnabled(true);
                    break;
            }
        }
    }
}
