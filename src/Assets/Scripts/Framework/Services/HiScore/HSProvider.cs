/*
 * Keeps the local best score, stores it in the key-value store and keeps it in step with the score
 * on Facebook. A new score is kept only when it beats the current one, and is then saved, posted
 * to the game service, sent to listeners and pushed to Facebook. On each Facebook login the two
 * sides are compared and the lower side takes the higher value.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;

namespace Assets.Scripts.Framework.Services.HiScore {
  internal class HSProvider : HighScore, Provider {
    private const string HIGH_SCORE_DB_KEY = "highscore";

    private readonly List<Action<long>> _listeners = new List<Action<long>>();
    private long _highScore;

    public void Awake() {
    }

    public void Start() {
      // Defaults to 0 when nothing is stored, so any positive first score becomes the high score.
      _highScore = ServiceLocator.GetDB().GetLong(HIGH_SCORE_DB_KEY, 0);

      ServiceLocator.GetFacebook().AddListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
    }

    public void Destroy() {
      ServiceLocator.GetFacebook().RemoveListener(FacebookEvent.LOGGED_IN, OnFacebookLogin);
    }

    public void NewScore(long score) {
      // Equal or lower scores are ignored without effect.
      if (score > _highScore) {
        UpdateHighScore(score);

        // Failures are ignored; with an active session the next login reconciles the scores again.
        ServiceLocator.GetFacebook().SetScore(_highScore, delegate { }, delegate { });
      }
    }

    public long GetHighScore() {
      return _highScore;
    }

    public void AddListener(Action<long> listener) {
      if (!_listeners.Contains(listener)) {
        _listeners.Add(listener);
      }
    }

    public void RemoveListener(Action<long> listener) {
      if (_listeners.Contains(listener)) {
        _listeners.Remove(listener);
      }
    }

    private void OnFacebookLogin() {
      // status updated -- let's check the high score listed on fb
      ServiceLocator.GetFacebook().GetMyScore(delegate(long score) {
        // if the score on Facebook is higher than our score, update OUR score
        if (score > _highScore) {
          UpdateHighScore(score);
          return;
        }

        // otherwise, tell Facebook about our new high score
        ServiceLocator.GetFacebook().SetScore(_highScore, delegate { }, delegate { });
      },
      delegate { });
    }

    private void UpdateHighScore(long score) {
      _highScore = score;

      ServiceLocator.GetDB().SetLong(HIGH_SCORE_DB_KEY, _highScore, true);

      ServiceLocator.GetGameService().postScore(score);

      TriggerListeners();

      if (ServiceLocator.GetFacebook().IsLoggedIn()) {
        // With a successful SetScore from NewScore, the score-update event fires once here and
        // again from the score helper's success callback.
        ServiceLocator.GetFacebook().UpdateFBScore();
      }
    }

    private void TriggerListeners() {
      // Copy taken so listeners can add or remove themselves while the new score is being sent
      // out.
      var queue = new List<Action<long>>();
      queue.AddRange(_listeners);

      for (var i = 0; i < queue.Count; i++) {
        queue[i](_highScore);
      }
    }
  }
}
