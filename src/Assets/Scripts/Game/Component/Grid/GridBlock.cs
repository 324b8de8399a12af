/*
 * One cell of the grid: a sprite and box collider at a fixed position that holds at most one
 * Block. AddBlock stores the block, gives it the cell's coordinates and marks the cell dirty until
 * Grid clears the flag after checking for complete lines. The cell also keeps its distance to the
 * last clear origin, which the block reads to delay its removal. FlipContent and FlipAnimation
 * toggle the cell between empty and a 1x1 block; when animated, the swap happens halfway through a
 * horizontal squash.
 */
using Assets.Scripts.Game.Component.Blocks;
using BrataRen.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Grid
{
    public class GridBlock : MonoBehaviour
    {
        private Block _block;
        private float _distance;
        private int _gridX;
        private int _gridY;
        private bool _isDirty;

        private Grid _parent;
        private float _size;

        public void Init(int x, int y, float cubesize, float spacing, Grid aParent)
        {
            _parent = aParent;
            _gridX = x;
            _gridY = y;
            _size = cubesize;
            var collider = gameObject.AddComponent<BoxCollider>();
            // Each side is the cube size times (1 + spacing), e.g. 1 × 1.1 = 1.1 for size 1 and
            // spacing 0.1.
            collider.size = new Vector3(_size * (1f + spacing), _size * (1f + spacing), 0.1f);

            // Static batching is set up before the SpriteRenderer exists, using the grid object as
            // root.
            StaticBatchingUtility.Combine(new GameObject[] { gameObject }, aParent.gameObject);

            var spriteRender = gameObject.AddComponent<SpriteRenderer>();
            spriteRender.sortingLayerName = "Game_Grid";
            spriteRender.sprite = GameServices.GetThemeService().GetBaseSprite();

            GameServices.GetThemeService().AddListener(OnThemeChanged);
        }

        private void OnThemeChanged()
        {
            var spriteRender = gameObject.GetComponent<SpriteRenderer>();
            spriteRender.sprite = GameServices.GetThemeService().GetBaseSprite();
        }

        public void SetDistanceToEvent(float dist)
        {
            _distance = dist;
        }

        public float GetDistanceToEvent()
        {
            return _distance;
        }

        public int GetX()
        {
            return _gridX;
        }

        public int GetY()
        {
            return _gridY;
        }

        // Needed for when block should be placed
        public bool IsAvailable(Block aBlock)
        {
            // The block argument is not read; only vacancy counts.
            return _block == null;
        }

        public void Clean()
        {
            _isDirty = false;
        }

        public bool IsDirty()
        {
            return _isDirty;
        }

        public void AddBlock(Block childBlock)
        {
            _isDirty = true;
            _block = childBlock;
            _block.SetPositionInParent(_gridX, _gridY);
        }

        public void RemoveBlock(Block childBlock)
        {
            // Compared by reference, so a block removing itself cannot clear a different block
            // that now occupies the cell.
            if (_block == childBlock) _block = null;
        }

        public bool HasBlock()
        {
            return _block != null;
        }

        public void Hit()
        {
            // Empty cells ignore the hit, so Grid can hit a cell shared by a row and a column
            // twice.
            if (HasBlock()) _block.Hit();
        }

        public Grid GetGrid()
        {
            return _parent;
        }

        public void Destroy()
        {
            if (_block != null)
                _block.Destroy();

            GameServices.GetThemeService().RemoveListener(OnThemeChanged);
            Destroy(gameObject);
        }

        public Type GetBlockType()
        {
            // Type.Empty stands for a vacant cell, both here and in FlipContent.
            return _block != null ? _block.GetBlockType() : Type.Empty;
        }

        public void FlipContent()
        {
            if (GetBlockType() == Type.Empty)
            {
                var blockComp = Block.NewBlock(Type.Piece_1x1, transform, Vector3.zero, 0, 0);
                blockComp.SetParentCandidate(this);
                blockComp.LockPieceOnCandidate(false);
            }
            else
            {
                _block.Destroy();
            }
        }

        public void FlipAnimation(float delay = 0f, float duration = 0f)
        {
            // The content swaps when the cell is edge-on at zero width. With the default duration
            // of 0, the flip is immediate after the delay.
            gameObject.LeanScaleX(0f, duration).setEase(LeanTweenType.easeOutQuad).setDelay(delay).setOnComplete(() =>
            {
                FlipContent();
                gameObject.LeanScaleX(1f, duration).setEase(LeanTweenType.easeOutQuad);
            });
        }
    }
}
