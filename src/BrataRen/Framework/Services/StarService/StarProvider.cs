/*
 * Keeps a persistent star total plus two running counts, stars this game and stars this session,
 * and notifies listeners with the new total whenever the total changes. The total and the per-game
 * count are each saved under their own database key. The session count lives only in memory and is
 * reset in Awake.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using BrataRen.Framework.Services.Database;
using BrataRen.Framework;

namespace BrataRen.Framework.Services.StarService
{
	public class StarProvider : IStar
	{
		private const string STAR_DB_KEY = "star_count";
		private const string STAR_PER_GAME_DB_KEY = "star_count_per_session";
		private int _starCount;
		private int _starCountPerGame;
		private int _starEarnPerSession;
		private readonly List<Action<int>> _listeners = new List<Action<int>>();

		public StarProvider () {
		}

		public void Awake () {
			_starEarnPerSession = 0;
		}

		public void Start () {
			_starCount = GameServices.GetDB().GetInt(STAR_DB_KEY, 0);
			_starCountPerGame = GameServices.GetDB().GetInt(STAR_PER_GAME_DB_KEY, 0);
		}

		public void Destroy () {
		}

		// --- Public API ---

		public void AddStar(int star){
			_starCount += star;
			_starCountPerGame += star;
			_starEarnPerSession += star;

			// Only the total is saved here; the per-game count is saved by AddStarWithScore and
			// ResetStarCountPerGame.
			GameServices.GetDB().SetInt(STAR_DB_KEY, _starCount);
			TriggerListeners();
		}
			
		public bool AddStarWithScore(int currentScore, int targetScore){
			int starPerScore = GameServices.GetGameConfig().GetInt("IngameScorePerStar");

			// Counts how many multiples of starPerScore are crossed going from currentScore to
			// targetScore. For example, with 100 per star, going from 250 to 420 gives (170 + 50)
			// / 100 = 2 stars, for passing 300 and 400.
			int newStars = ((targetScore - currentScore) + currentScore % starPerScore) / starPerScore;
			if (newStars > 0) {
				AddStar (newStars);
				GameServices.GetDB().SetInt(STAR_PER_GAME_DB_KEY, _starCountPerGame);
				return true;
			}

			return false;
		}

		public void RemoveStar(int star){
			_starCount -= star;
			GameServices.GetDB().SetInt(STAR_DB_KEY, _starCount);
			TriggerListeners();
		}
			
		public int GetStarCount(){
			return _starCount;
		}

		public void AddListener(Action<int> listener) {
			if (!_listeners.Contains(listener)) {
				_listeners.Add(listener);
			}
		}

		public void RemoveListener(Action<int> listener) {
			if (_listeners.Contains(listener)) {
				_listeners.Remove(listener);
			}
		}

		public int GetStarCountPerGame()
		{
			return _starCountPerGame;
		}

		public void ResetStarCountPerGame()
		{
			// The count is saved before it is zeroed, so the database keeps the finished game's
			// count and LoadStarEarnPerGame would read it back.
			GameServices.GetDB().SetInt(STAR_PER_GAME_DB_KEY, _starCountPerGame);
			_starCountPerGame = 0;
		}

		public void LoadStarEarnPerGame()
		{
			_starCountPerGame = GameServices.GetDB().GetInt(STAR_PER_GAME_DB_KEY, 0);
		}

		public int GetStarEarnPerSession()
		{
			return _starEarnPerSession;
		}

		public void ResetStarEarnPerSession()
		{
			_starEarnPerSession = 0;
		}

		private void TriggerListeners()
		{
			// Iterates a copy so a listener may add or remove listeners during the callback.
			var listeners = new List<Action<int>>();
			listeners.AddRange(_listeners);
			for (int i = 0; i < listeners.Count; i++)
			{
				listeners[i](_starCount);
			}
		}
	}
}
