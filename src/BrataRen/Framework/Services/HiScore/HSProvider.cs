/*
 * Tracks the best score, which Start loads from the database. NewScore raises it only when it is
 * beaten, then saves it, posts it to the game service and calls each listener with the new value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.HiScore
{
    class HSProvider : IHighScore
    {
        private const string HIGH_SCORE_DB_KEY = "highscore";
        private long _highScore;

        private readonly List<Action<long>> _listeners = new List<Action<long>>();
        public void Awake()
        {
        }

        public void Start()
        {
            _highScore = GameServices.GetDB().GetLong(HIGH_SCORE_DB_KEY, 0);
        }

        public void Destroy()
        {
        }

        public void NewScore(long score)
        {
            // Strictly greater, so an equal score changes nothing.
            if (score > _highScore)
            {
                UpdateHighScore(score);
            }
        }

        public long GetHighScore()
        {
            return _highScore;
        }

        public void AddListener(Action<long> listener)
        {
            if (!_listeners.Contains(listener))
                _listeners.Add(listener);
        }

        public void RemoveListener(Action<long> listener)
        {
            if (_listeners.Contains(listener))
                _listeners.Remove(listener);
        }

        private void OnFacebookLogin()
        {
        }

        private void UpdateHighScore(long score)
        {
            _highScore = score;
            // Saved before posting and notifying listeners.
            GameServices.GetDB().SetLong(HIGH_SCORE_DB_KEY, _highScore, true);
            GameServices.GetGameService().postScore(score);
            TriggerListeners();
        }

        private void TriggerListeners()
        {
            // The copy lets listeners unsubscribe while the loop is running.
            var listeners = new List<Action<long>>();
            listeners.AddRange(_listeners);

            for (var i = 0; i < listeners.Count; i++)
            {
                listeners[i](_highScore);
            }
        }
    }
}
