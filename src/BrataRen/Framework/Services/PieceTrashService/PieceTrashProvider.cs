/*
 * Tracks how many of a fixed three discard slots are used and persists that count and a one-time
 * video flag in the game database. After each slot change it tells registered listeners the (max,
 * used) pair. Start loads the used count, UseSpace fills slots, and GiveFullSpace empties them
 * all.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework;

namespace BrataRen.Framework.Services.PieceTrashService
{
	public class PieceTrashProvider : IPieceTrash
	{
		private const string DB_UsedSpaceKey = "PieceTrashUsedSpace";
		private const string DB_VideoWatched = "PieceTrashVideoWatched";
		private const int MaxSpace = 3;
		private int UsedSpace;

		private List<Action<int, int>> Listeners = new List<Action<int, int>>();

		public PieceTrashProvider () {
		}

		public void Awake () {
		}

		public void Start () 
		{
			UsedSpace = GameServices.GetDB().GetInt(DB_UsedSpaceKey, 0);
		}

		public void Destroy () {
		}

		public void AddListener(Action<int, int> listener)
		{
			Listeners.Add(listener);
		}

		public void RemoveListener(Action<int, int> listener)
		{
			Listeners.Remove(listener);
		}

		private void TriggerListeners()
		{
			if (Listeners.Count == 0)
				return;

			// These locals hide the fields of the same names; listeners receive max first, then
			// used.
			int MaxSpace = GetMaxSpace();
			int UsedSpace = GetUsedSpace();

			for (int i = 0; i < Listeners.Count; i++)
			{
				Listeners[i](MaxSpace, UsedSpace);
			}
		}
		public bool HasFreeSpace()
		{
			return GetFreeSpace() > 0;
		}

		public bool IsVideoAvailable()
		{
			// A stored 0, also the default when nothing is saved, means the video can still be
			// watched. UseVideo writes 1 and SetVideoAvailable writes 0 again.
			var VideoWatched = GameServices.GetDB().GetInt(DB_VideoWatched, 0);
			if(VideoWatched == 0)
			{
				return true;
			}
			return false;
		}

		public void UseVideo()
		{
			GameServices.GetDB().SetInt(DB_VideoWatched, 1, true);
		}
		public void SetVideoAvailable()
		{
			GameServices.GetDB().SetInt(DB_VideoWatched, 0, true);
		}
		public int GetFreeSpace()
		{
			return GetMaxSpace() - GetUsedSpace();
		}

		public int GetMaxSpace()
		{
			return MaxSpace;
		}

		public int GetUsedSpace()
		{
			return UsedSpace;
		}

		public void GiveFullSpace()
		{
			UsedSpace = 0;
			GameServices.GetDB().SetInt(DB_UsedSpaceKey, 0, true);
			TriggerListeners();
		}

		public void UseSpace(int count = 1)
		{
			UsedSpace += count;
			// The count is capped at MaxSpace: 2 used plus UseSpace(2) stores 3, so free space
			// bottoms out at zero.
			if(UsedSpace >= MaxSpace)
				UsedSpace = MaxSpace;
			// Each write is flushed: a drop comes after the board's own save, and unflushed it was
			// lost when the app was killed before the next one.
			GameServices.GetDB().SetInt(DB_UsedSpaceKey, UsedSpace, true);
			TriggerListeners();
		}

	}
}
