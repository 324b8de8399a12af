/*
 * Owns the 10 × 10 board of GridBlock cells, stored as _gridBlocks[y][x] and centred on the
 * board's origin; saved blocks can fill it at creation. After a piece is placed, HitComplete
 * gathers every row and column and keeps those whose cells all hold a block. It hits them outward
 * from the rounded average position of the newly placed (dirty) cells, plays a sound chosen by
 * line count and publishes DestroyLine. Finally it clears every dirty flag. GetCurrentBlocks
 * produces the same InitialBlock form that NewGrid accepts, so a board can be saved and rebuilt.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Blocks;
using Assets.Scripts.Game.Component.MBus;
using Assets.Scripts.Game.Component.Pieces;
using Assets.Scripts.Game.Data;
using BrataRen.Framework.Services;
using BrataRen.Framework.Util;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Grid
{
    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// Width, in cells, of the smallest area the margin calculation allows for.
        /// </summary>
        private const int MIN_MARGIN_BLOCK_SIZE = 7;
        private const int GRIDSIZE = 10;
        private Board _board;
        private float _cubesize;
        private GridBlock[][] _gridBlocks;
        private int _maxBottom = int.MinValue;
        private int _maxRight = int.MinValue;
        private int _minLeft = int.MaxValue;
        private int _minTop = int.MaxValue;
        private float _leftmost;
        private float _minMargin;
        private float _spacing;
        private float _topmost;


        /// <summary>
        /// Init must run before SetInitialBlocks, because the blocks are attached to cells that
        /// DrawBase creates.
        /// </summary>
        public static Grid NewGrid(InitialBlock[] initialBlocks, Board board)
        {
            var blockContainer = new GameObject("Base Container");
            blockContainer.transform.parent = board.gameObject.transform;
            var comp = blockContainer.AddComponent<Grid>();
            comp.Init(board);
            comp.SetInitialBlocks(initialBlocks);
            return comp;
        }

        private void Init(Board parent)
        {
            _board = parent;
            _cubesize = Board.GetCubeSize();
            _spacing = Board.GetSpacing();
            _gridBlocks = new GridBlock[GRIDSIZE][];
            for (var i = 0; i < GRIDSIZE; i++)
                _gridBlocks[i] = new GridBlock[GRIDSIZE];
            CalculatePositions();
            DrawBase();
        }

        public float GetMaxMargin()
        {
            // With cube size 1 and spacing 0.1 the edges are at ±5.45 and the minimum margin is
            // 3.8, so this returns 5.45.
            return Mathf.Max(Mathf.Abs(_topmost), Mathf.Abs(_leftmost), _minMargin);
        }

        public float GetTopPosition()
        {
            return _topmost;
        }

        public float GetLeftPosition()
        {
            return _leftmost;
        }

        public GridBlock[][] GetGridBlocks()
        {
            return _gridBlocks;
        }

        public Board GetBoard()
        {
            return _board;
        }

        public void Destroy()
        {
            for (var x = 0; x < _gridBlocks.Length; x++)
            for (var y = 0; y < _gridBlocks[x].Length; y++)
                if (_gridBlocks[x][y] != null)
                    _gridBlocks[x][y].Destroy();
        }


        private void CalculatePositions()
        {
            // Every cell is scanned, so the bounds always end at 0 and 9 and the grid is 10 cells
            // across each way.
            for (var i = 0; i < GRIDSIZE; i++)
            for (var j = 0; j < GRIDSIZE; j++)
            {
                if (j < _minLeft) _minLeft = j;
                if (j > _maxRight) _maxRight = j;
                if (i < _minTop) _minTop = i;
                if (i > _maxBottom) _maxBottom = i;
            }

            var width = _maxRight - _minLeft + 1;
            var height = _maxBottom - _minTop + 1;

            var gridHeight = height * _cubesize + (height - 1) * _spacing;
            var gridWidth = width * _cubesize + (width - 1) * _spacing;

            // Half the width of seven cells with six gaps, e.g. (7 + 0.6) / 2 = 3.8 for cube size
            // 1 and spacing 0.1.
            _minMargin = (MIN_MARGIN_BLOCK_SIZE * _cubesize + (MIN_MARGIN_BLOCK_SIZE - 1) * _spacing) / 2;

            // A negative left edge and a positive top edge centre the grid on the parent's origin:
            // 10 cells of size 1 with spacing 0.1 span 10.9, giving -5.45 and 5.45.
            _leftmost = -gridWidth / 2;
            _topmost = gridHeight / 2;
        }

        private void DrawBase()
        {
            // Draw grid base blocks
            for (var yCoord = 0; yCoord < GRIDSIZE; yCoord++)
            for (var xCoord = 0; xCoord < GRIDSIZE; xCoord++)
            {
                var blockContainer = new GameObject("GridBlock");
                blockContainer.transform.position = Util.GetPositionForGridIndex(xCoord - _minLeft, yCoord - _minTop, _leftmost, _topmost, _cubesize, _spacing);
                blockContainer.transform.parent = gameObject.transform;
                var comp = blockContainer.AddComponent<GridBlock>();
                comp.Init(xCoord, yCoord, _cubesize, _spacing, this);
                // Indexed by row first; all other code must read cells as [y][x].
                _gridBlocks[yCoord][xCoord] = comp;
            }
        }


        private void SetInitialBlocks(InitialBlock[] initialBlocks)
        {
            for (var i = 0; i < initialBlocks.Length; i++)
            {
                var blockComp = Block.NewBlock(initialBlocks[i].Type, transform, Vector3.zero, 0, 0);
                blockComp.SetParentCandidate(_gridBlocks[initialBlocks[i].Y][initialBlocks[i].X]);
                // Saved blocks snap into place without animation or a BlockPlace event, but
                // AddBlock still marks their cells dirty.
                blockComp.LockPieceOnCandidate(false);
            }
        }


        public bool IsPlacementAvailable(Piece piece)
        {
            return piece.CheckAvailable(_gridBlocks);
        }

        public void HitComplete()
        {
            var strings = GetBlockStrings();
            var stringsToHit = GetStringsToHit(strings);

            // CleanDirt has to come after HitBlocks, which uses the dirty flags to find where the
            // clear started.
            HitBlocks(stringsToHit);
            CleanDirt();
        }

        private List<List<GridBlock>> GetBlockStrings()
        {
            var strings = new List<List<GridBlock>>();
            var rows = GetRowStrings();
            strings.AddRange(rows);
            var cols = GetColStrings();
            strings.AddRange(cols);
            return strings;
        }

        private List<List<GridBlock>> GetRowStrings()
        {
            var strings = new List<List<GridBlock>>();

            for (var y = 0; y < _gridBlocks.Length; y++)
            for (var x = 0; x < _gridBlocks[y].Length; x++)
            {
                var tempStringList = new List<GridBlock>();
                while (x < _gridBlocks[y].Length && _gridBlocks[y][x] != null) tempStringList.Add(_gridBlocks[y][x++]);
                if (tempStringList.Count > 0) strings.Add(tempStringList);
            }

            return strings;
        }

        private List<List<GridBlock>> GetColStrings()
        {
            var strings = new List<List<GridBlock>>();

            for (var x = 0; x < _gridBlocks[0].Length; x++)
            for (var y = 0; y < _gridBlocks.Length; y++)
            {
                var tempStringList = new List<GridBlock>();
                while (y < _gridBlocks.Length && _gridBlocks[y][x] != null) tempStringList.Add(_gridBlocks[y++][x]);
                if (tempStringList.Count > 0) strings.Add(tempStringList);
            }

            return strings;
        }

        private static List<List<GridBlock>> GetStringsToHit(List<List<GridBlock>> strings)
        {
            var stringsToRemove = new List<List<GridBlock>>();
            foreach (var blockString in strings)
                if (IsStringComplete(blockString))
                    stringsToRemove.Add(blockString);

            return stringsToRemove;
        }

        private static bool IsStringComplete(IList<GridBlock> blockString)
        {
            var result = true;

            // The increment tests the cell at j before j advances, and the condition stops at the
            // first empty cell. For cells [full, empty, full], result becomes false at index 1 and
            // index 2 is never checked. An empty list returns true.
            for (var j = 0; j < blockString.Count && result; result = blockString[j].HasBlock(), j++)
            {
            }

            return result;
        }


        private void HitBlocks(ICollection<List<GridBlock>> stringsToHit)
        {
            var allDirtyBlocks = new List<GridBlock>();
            foreach (var blockString in stringsToHit)
            foreach (var block in blockString)
                if (block.IsDirty() && !allDirtyBlocks.Contains(block))
                    allDirtyBlocks.Add(block);

            // Start point of mass destruction effect should be the average position of all hit blocks.
            // For that, we calulate the median x,y
            var medianX = GetMedianX(allDirtyBlocks);
            // These return rounded means: dirty cells at x 3, 4 and 6 give 13 / 3 ≈ 4.33, which
            // becomes 4.
            var medianY = GetMedianY(allDirtyBlocks);

            // Then, the distance to median is calculated for each block and saved in gridblock. Similar
            // to a wave effect
            foreach (var blockString in stringsToHit)
            foreach (var block in blockString)
            {
                var X = medianX - block.GetX();
                var Y = medianY - block.GetY();
                // Cell (7,1) with origin (4,5) is 5 cells away, which Block turns into a 5 / 30
                // second delay before it shrinks.
                var dist = Mathf.Sqrt(X * X + Y * Y);
                block.SetDistanceToEvent(dist);
                // A crossing cell is hit twice, but the first hit removes its block from the cell,
                // so the second finds it empty.
                block.Hit();
            }

            if (stringsToHit.Count > 0)
            {
                // Five or more lines, four lines, two or three lines, and a single line each get
                // their own effect.
                if (stringsToHit.Count > 4)
                    GameServices.GetAudio().PlayEffect("brick_explode_5");
                else if (stringsToHit.Count > 3)
                    GameServices.GetAudio().PlayEffect("brick_explode_4");
                else if (stringsToHit.Count > 1)
                    GameServices.GetAudio().PlayEffect("brick_explode23");
                else if (stringsToHit.Count == 1) GameServices.GetAudio().PlayEffect("brick_explode_1");

                // Subscribers read "strings" as the complete lines and "origins" as the dirty
                // cells inside them.
                GetBoard().GetMessageBus().Publish(new Event(Topic.DestroyLine, this, new Dictionary<string, object> {{"strings", stringsToHit}, {"origins", allDirtyBlocks}}));
            }
        }


        // Needed for when user does not place piece (e.g. takes it back)
        public void ClearDistances()
        {
            // Resets every cell's distance to zero so a later hit does not reuse an old value.
            for (var x = 0; x < _gridBlocks.Length; x++)
            for (var y = 0; y < _gridBlocks[x].Length; y++)
                if (_gridBlocks[x][y] != null)
                    _gridBlocks[x][y].SetDistanceToEvent(0f);
        }

        private static int GetMedianX(ICollection<GridBlock> blocks)
        {
            var sum = 0;
            foreach (var block in blocks) sum += block.GetX();

            return Mathf.RoundToInt((float) sum / blocks.Count);
        }

        private static int GetMedianY(ICollection<GridBlock> blocks)
        {
            var sum = 0;
            foreach (var block in blocks) sum += block.GetY();

            return Mathf.RoundToInt((float) sum / blocks.Count);
        }

        private void CleanDirt()
        {
            for (var x = 0; x < _gridBlocks.Length; x++)
            for (var y = 0; y < _gridBlocks[x].Length; y++)
                if (_gridBlocks[x][y] != null)
                    _gridBlocks[x][y].Clean();
        }

        public InitialBlock[] GetCurrentBlocks()
        {
            var result = new List<InitialBlock>();

            for (var x = 0; x < _gridBlocks.Length; x++)
            for (var y = 0; y < _gridBlocks[x].Length; y++)
                if (_gridBlocks[x][y] != null && _gridBlocks[x][y].HasBlock())
                    result.Add(new InitialBlock(_gridBlocks[x][y].GetBlockType(), _gridBlocks[x][y].GetX(), _gridBlocks[x][y].GetY()));

            return result.ToArray();
        }
    }
}
