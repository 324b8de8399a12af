/*
 * Tracks how many of a fixed three trash slots are in use, along with a one-time video flag, and
 * persists both in the shared key-value store. Usage is loaded in Start and saved with a flush on
 * each change, and every change sends listeners the maximum and the used count. Use is capped at
 * the maximum, so free space never goes below zero through UseSpace.
 */
using System;
using System.Collections.Generic;

namespace Assets.Scripts.Framework.Services.PieceTrashService {
  public class PieceTrashProvider : PieceTrash, Provider {

    private const string DB_UsedSpaceKey = "PieceTrashUsedSpace";
    /// <summary>
    /// Stored as 0 for available and 1 for used; a missing key reads as 0, so the video starts
    /// available.
    /// </summary>
    private const string DB_VideoWatched = "PieceTrashVideoWatched";

    private const int MaxSpace = 3;
    /// <summary>
    /// Only valid after Start has loaded it from the store.
    /// </summary>
    int UsedSpace;

    List<Action<int, int>> Listeners = new List<Action<int, int>>();

    #region Provider

    public void Awake() {

    }

    public void Start() {
      UsedSpace = ServiceLocator.GetDB().GetInt(DB_UsedSpaceKey, 0);
    }

    public void Destroy() {

    }
    #endregion

    #region Listeners

    public void AddListener(Action<int, int> listener) {
      // No duplicate check, so the same listener added twice is called twice.
      Listeners.Add(listener);
    }

    public void RemoveListener(Action<int, int> listener) {
      Listeners.Remove(listener);
    }
    #endregion
    /// <summary>
    /// Listeners receive the maximum first and the used count second, matching the Action&lt;int,
    /// int&gt; order.
    /// </summary>
    void TriggerListeners() {
      if (Listeners.Count == 0) {
        return;
      }

      int maxSpace = GetMaxSpace();
      int usedSpace = GetUsedSpace();

      for (var i = 0; i < Listeners.Count; i++) {
        Listeners[i](maxSpace, usedSpace);
      }
    }

    #region PieceTrash

    public bool HasFreeSpace() {
      return GetFreeSpace() > 0;
    }

    public bool IsVideoAvailable() {
      if (ServiceLocator.GetDB().GetInt(DB_VideoWatched, 0) == 0) {
        return true;
      }
      return false;
    }

    public void UseVideo() {
      ServiceLocator.GetDB().SetInt(DB_VideoWatched, 1, true);
    }

    public void SetVideoAvailable() {
      ServiceLocator.GetDB().SetInt(DB_VideoWatched, 0, true);
    }

    public int GetFreeSpace() {
      return GetMaxSpace() - GetUsedSpace();
    }

    public int GetMaxSpace() {
      return MaxSpace;
    }

    public int GetUsedSpace() {
      return UsedSpace;
    }

    public void GiveFullSpace() {
      UsedSpace = 0;
      ServiceLocator.GetDB().SetInt(DB_UsedSpaceKey, 0, true);
      TriggerListeners();
    }

    public void UseSpace(int count = 1) {
      UsedSpace += count;
      // Example: 2 used plus a count of 2 gives 4, which is cut back to 3, leaving no free space.
      if (UsedSpace >= MaxSpace) {
        UsedSpace = MaxSpace;
      }
      ServiceLocator.GetDB().SetInt(DB_UsedSpaceKey, UsedSpace, true);
      TriggerListeners();
    }

    #endregion

  }
}
