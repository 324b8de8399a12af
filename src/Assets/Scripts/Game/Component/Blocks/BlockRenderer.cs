/*
 * Draws a Block with two sprites taken from the theme service: one on the block's own
 * SpriteRenderer and an optional stroke on its single child. Both are redrawn whenever the theme
 * changes. Dragging shrinks the block to 0.9 scale and lifts it onto the effect layer at order
 * 1001. Releasing scales it back and, once that tween completes, returns it to the block layer at
 * x + y + 1. DetachAndKill unparents the object, shrinks it to nothing and then calls
 * Block.Destroy, which reaches Destroy here to drop the theme listener.
 */
using System;
using BrataRen.Framework.Services;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Blocks
{
    internal class BlockRenderer
    {
        private const float DRAGSCALE = 0.9f;
        private const int DRAGSORTPOS = 1000;
        private const string SORTING_LAYER_NAME = "Game_Block";
        private const string SORTING_DRAG_LAYER_NAME = "Game_Effect";
        private readonly Block _block;
        private readonly GameObject _blockBase;
        private readonly Type _type;

        public BlockRenderer(Block block, Type blockType)
        {
            _type = blockType;
            _blockBase = block.gameObject;
            _blockBase.AddComponent<SpriteRenderer>();
            // Only a container with exactly one child gets a stroke renderer, and every later
            // stroke call checks the same count.
            if (_blockBase.transform.childCount == 1) _blockBase.transform.GetChild(0).gameObject.AddComponent<SpriteRenderer>();

            _block = block;
            GameServices.GetThemeService().AddListener(OnThemeChanged);

            DrawBaseSprite();
        }


        public void Hit()
        {
        }

        public void SetDrag(bool isDragging)
        {
            if (isDragging)
            {
                // Cancelling first drops a pending release tween, so its completion cannot reset
                // the sorting order while the block is being dragged again.
                LeanTween.cancel(_blockBase.gameObject);
                LeanTween.scale(_blockBase.gameObject, Vector3.one * DRAGSCALE, 0.2f).setEase(LeanTweenType.easeOutBack);
                SetStroke(false);
                SetSortingOrder(DRAGSORTPOS, true);
            }
            else
            {
                LeanTween.cancel(_blockBase.gameObject);
                // The layer stays on Game_Effect until the 0.2 second tween ends, so a released
                // block keeps drawing above others while it settles.
                LeanTween.scale(_blockBase.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutSine).setOnComplete(() => SetSortingOrder(_block.GetSortingIndex()));
                SetStroke(true);
            }
        }

        public void SetStroke(bool active)
        {
            if (_blockBase.transform.childCount == 1) _blockBase.transform.GetChild(0).gameObject.SetActive(active);
        }

        public void SetSortingOrder(int basePos)
        {
            SetSortingOrder(basePos, false);
        }

        public void Destroy()
        {
            GameServices.GetThemeService().RemoveListener(OnThemeChanged);
            UnityEngine.Object.Destroy(_blockBase);
        }

        private void SetSortingOrder(int baseOrder, bool isDragging)
        {
            // The order written is baseOrder + 1, so the drag order of 1000 becomes 1001.
            if (_blockBase.GetComponent<SpriteRenderer>() == null) return;
            _blockBase.GetComponent<Renderer>().sortingOrder = baseOrder + 1;
            _blockBase.GetComponent<Renderer>().sortingLayerName = isDragging ? SORTING_DRAG_LAYER_NAME : SORTING_LAYER_NAME;
        }

        private void DrawBaseSprite()
        {
            var blockRenderer = _blockBase.GetComponent<SpriteRenderer>();

            blockRenderer.sprite = GameServices.GetThemeService().GetBlockSprite(_type);
            if (_blockBase.transform.childCount == 1)
            {
                var strokeRenderer = _blockBase.transform.GetChild(0).GetComponent<SpriteRenderer>();
                strokeRenderer.sprite = GameServices.GetThemeService().GetStrokeSprite();
                strokeRenderer.color = GameServices.GetThemeService().GetCurrentDictionary().StrokeColor;
            }
        }

        private void OnThemeChanged()
        {
            DrawBaseSprite();
        }


        public void DetachAndKill(float delay)
        {
            // Unparenting keeps the world position and frees the shrinking object from the grid
            // cell it came from.
            _blockBase.transform.parent = null;
            LeanTween.scale(_blockBase, Vector3.zero, 0.25f).setDelay(delay).setEase(LeanTweenType.easeInBack).setOnComplete(_block.Destroy);
        }
    }
}
