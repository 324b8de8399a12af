/*
 * Represents one tile that is either being dragged or placed. NewBlock builds a container object
 * with a single "Stroke" child, attaches Block to it, and hands drawing to a BlockRenderer. A
 * block stays loose until SetParentCandidate names a GridBlock and LockPieceOnCandidate attaches
 * it there. Only after that do the event, board and delay lookups work, because they all go
 * through _parent. Hit publishes BlockHit and then Kill takes over: it detaches the block from its
 * cell, publishes BlockKill, and lets the renderer shrink the block after a delay taken from the
 * cell's distance to the hit origin, ending in Destroy.
 */
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using BrataRen.Framework.Services;
using UnityEngine;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Blocks
{
    // Parent object, that manages Component and Block
    public class Block : MonoBehaviour
    {
        /// <summary>
        /// Shared root for static batching of locked blocks; it is created on the first lock and
        /// reused by every later block.
        /// </summary>
        private static GameObject staticRoot;

        private BlockRenderer _blockRenderer;
        private GridBlock _parent;
        private GridBlock _parentCandidate;

        private int _parentX;
        private int _parentY;

        private Type _type;

        /// <summary>
        /// The Stroke child must exist before SetComponents, because BlockRenderer only gives the
        /// child a SpriteRenderer when the container has exactly one child. x and y are set before
        /// SetComponents so the initial sorting order uses them. Parenting comes last and keeps the
        /// world position pos.
        /// </summary>
        public static Block NewBlock(Type type, Transform parent, Vector3 pos, int x, int y)
        {
            var container = new GameObject("Block");
            var stroke = new GameObject("Stroke");
            stroke.transform.SetParent(container.transform);

            var comp = container.AddComponent<Block>();
            container.transform.position = pos;
            comp.SetPositionInParent(x, y);
            comp._type = type;
            comp.SetComponents();

            if (parent != null) container.transform.parent = parent.transform;

            return comp;
        }

        public void SetPositionInParent(int x, int y)
        {
            _parentX = x;
            _parentY = y;
        }

        public int GetSortingIndex()
        {
            // Cells further along draw over earlier ones: cell (3,4) gives 7, and the renderer
            // turns that into sorting order 8.
            return _parentX + _parentY;
        }

        public void SetDrag(bool isDragging)
        {
            _blockRenderer.SetDrag(isDragging);
        }

        public Vector3 GetPosition()
        {
            return gameObject.transform.position;
        }

        public int GetX()
        {
            return _parentX;
        }

        public int GetY()
        {
            return _parentY;
        }

        private Board GetBoard()
        {
            return GetGridBlock().GetGrid().GetBoard();
        }

        private MessageBus GetMessageBus()
        {
            return GetBoard().GetMessageBus();
        }

        private GridBlock GetGridBlock()
        {
            return _parent;
        }

        // Define components as eg. SpriteRenderer
        private void SetComponents()
        {
            // Tearing down an old renderer before making a new one keeps its theme listener from
            // staying registered.
            if (_blockRenderer != null)
            {
                _blockRenderer.Destroy();
                _blockRenderer = null;
            }

            _blockRenderer = new BlockRenderer(this, _type);
            _blockRenderer.SetSortingOrder(_parentX + _parentY);
        }

        //Wenn Block getroffen wird -> Emit Event zum sterben
        public void Hit()
        {
            PublishEvent(Topic.BlockHit);
            _blockRenderer.Hit();
            Kill();
        }

        private void Kill()
        {
            // Clearing the cell before publishing means BlockKill subscribers already see the cell
            // as empty.
            if (_parent != null)
                _parent.RemoveBlock(this);

            PublishEvent(Topic.BlockKill);
            _blockRenderer.DetachAndKill(GetDelay());
        }

        public void Destroy()
        {
            _blockRenderer.Destroy();
            Destroy(gameObject);
        }

        private float GetDelay()
        {
            // Blocks farther from the hit origin vanish later: a distance of 6 cells gives 6 / 30
            // = 0.2 seconds.
            return GetGridBlock().GetDistanceToEvent() / 30f;
        }

        public void SetParentCandidate(GridBlock candidate)
        {
            _parentCandidate = candidate;
        }

        /// <summary>
        /// Needs SetParentCandidate first. Reparenting keeps the world position, and AddBlock
        /// copies the cell's coordinates into this block.
        /// </summary>
        public void LockPieceOnCandidate(bool userPlaced = true)
        {
            //set container to parent and add block to grid
            _parent = _parentCandidate;
            gameObject.transform.parent = _parent.gameObject.transform;
            _parent.AddBlock(this);

            // Stop dragging and set to grid position
            _blockRenderer.SetDrag(false);
            // SetDrag(false) switches the stroke on, so it is switched off again here for a locked
            // block.
            _blockRenderer.SetStroke(false);
            if (userPlaced)
            {
                var offset = gameObject.transform.position - _parent.transform.position;
                // Moving back by the offset ends exactly on the cell's position after 0.2 seconds.
                // Only user placement animates and publishes BlockPlace; initial or flipped blocks
                // snap to the cell.
                LeanTween.move(gameObject, gameObject.transform.position - offset, 0.2f).setEase(LeanTweenType.easeOutExpo);
                PublishEvent(Topic.BlockPlace);
            }
            else
            {
                gameObject.transform.localPosition = Vector3.zero;
            }

            if (staticRoot == null) staticRoot = new GameObject("StaticBlockRoot");
            StaticBatchingUtility.Combine(new GameObject[] {gameObject}, staticRoot);
        }

        // Inform all subscribers
        private void PublishEvent(Topic topic)
        {
            // Walks from block to cell to grid to board, so this dereferences _parent and only
            // works after the block has been locked.
            GetMessageBus().Publish(new Event(topic, this, null));
        }

        public Type GetBlockType()
        {
            return _type;
        }
    }
}
