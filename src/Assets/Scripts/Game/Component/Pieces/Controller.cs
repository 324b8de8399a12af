/*
 * Turns mouse input into drag-and-drop of tray pieces. A press raycasts from the main camera and
 * holds the Piece it hits, and while held the piece follows the pointer every frame. On release
 * the piece is placed if the Board accepts it, discarded if the pointer is over the trash and the
 * trash has space, and otherwise sent back to its start. Trash hover state comes from UI events
 * that Init subscribes and Destroy removes, so Init must run before any release.
 */
using System.Collections.Generic;
using BrataRen.Framework.Bridge;
using BrataRen.Framework.Services;
using BrataRen.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Game.Component.Pieces
{
    class Controller : MonoBehaviour
    {
        private Board _board;
        private Piece _holding;

        /// <summary>
        /// Set by the trash enter and exit UI events, and read only when a held piece is released.
        /// </summary>
        private bool PieceInTrash;

        public void Init(Board aBoard)
        {
            _board = aBoard;
            UIBridge.AddListener(UIEvent.TrashEnter, OnPointerEnterTrash);
            UIBridge.AddListener(UIEvent.TrashExit, OnPointerExitTrash);
        }

        public void Destroy()
        {
            UIBridge.RemoveListener(UIEvent.TrashEnter, OnPointerEnterTrash);
            UIBridge.RemoveListener(UIEvent.TrashExit, OnPointerExitTrash);
        }

        private void OnPointerEnterTrash(string iEventType, Dictionary<string, object> iEventPayload)
        {
            PieceInTrash = true;
        }

        private void OnPointerExitTrash(string iEventType, Dictionary<string, object> iEventPayload)
        {
            PieceInTrash = false;
        }

        public void DropPieceIfHolding()
        {
            if(_holding == null) return;

            _holding.Cancel();
            _holding = null;
        }

        /// <summary>
        /// Returns true only when the held piece was discarded. If the trash is full it publishes
        /// TrashDrop and returns false, so Update sends the piece back; on success the piece leaves
        /// the tray, the board is told, and one trash space is used.
        /// </summary>
        private bool CheckPointerOnTrash()
        {
            if (!PieceInTrash) return false;

            if (!GameServices.GetPieceTrashService().HasFreeSpace())
            {
                UIBridge.PublishEvent(UIEvent.TrashDrop);
                return false;
            }

            _holding.RemoveFromPieceTray();

            _board.OnPieceRemovedFromTray();
            // Cleared so the next release does not count as a trash drop until a new enter event
            // arrives.
            PieceInTrash = false;

            GameServices.GetPieceTrashService().UseSpace();
            GameServices.GetAudio().PlayEffect("click");
            return true;
        }

        void Update()
        {
            if(_holding == null)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                    RaycastHit hit;

                    // Only hits within 100 units count, and a hit object with no Piece component
                    // leaves _holding null.
                    if (Physics.Raycast(ray, out hit, 100))
                    {
                        _holding = hit.transform.gameObject.GetComponent<Piece>();

                        if(_holding != null)
                        {
                            _holding.Hold();
                        }                    
                    }
                }
            }

            // Also runs in the pickup frame, so a newly held piece follows the pointer at once.
            if (_holding != null)
            {
                Vector3 curPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                _holding.SetPosition(new Vector3(curPos.x, curPos.y, 0));

                if (Input.GetMouseButtonUp(0))
                {
                    if(_board.IsPlacementAvailable(_holding))
                    {
                        _holding.Place();
                        GameServices.GetAudio().PlayEffect("move_success");
                        _board.OnPiecePlaced();
                    }
                    else
                    {
                        bool onTrash = CheckPointerOnTrash();

                        if (!onTrash && _holding != null)
                        {
                            _holding.Cancel();
                            GameServices.GetAudio().PlayEffect("move_fail");
                        }
                    }

                    // Cleared on every release path so the next press can pick up a piece.
                    _holding = null;
                }
            }
        }

        /// <summary>
        /// A piece held when the app pauses goes back to its start position.
        /// </summary>
        void OnApplicationPause(bool pauseStatus)
        {
            if (_holding != null)
            {
                _holding.Cancel();
                _holding = null;
            }
        }
    }
}
