/*
 * Caches and serves scores for the signed-in user and their friends, going to the network only
 * when a cached entry is missing or too old. Reads go through GetCached first and fall back to a
 * GetScores request, whose results refill the cache before the caller's callback runs. Writes go
 * through SetScore, which refreshes the caller's own entry and then raises the provider's
 * score-update event. Only positive scores are ever cached, so a user whose score is zero or
 * absent is fetched again on each read.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests;
using Assets.Scripts.Framework.Util;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score {

  public class ScoreImplementation {
    /// <summary>
    /// Compared against the difference of two Util.Util.GetTime readings, so its unit is whatever
    /// that method returns.
    /// </summary>
    private const long SCORE_CACHE_EXPIRATION_DURATION = 3600; // how long before score "expires" (i.e. a new score is grab)

    /// <summary>
    /// Keyed by user id; an entry is replaced in place, never removed, and just stops being served
    /// once it is older than the expiration duration.
    /// </summary>
    private readonly Dictionary<string, ScoreCache> _scoreCache = new Dictionary<string, ScoreCache>();

    public ScoreImplementation() {

    }

    /** helper method to pre-cache all the scores */
    public void WarmupCache(Facebook fb) {
      // Both callbacks are empty; the call is made only for its effect of filling the cache
      // through the GetScores path when any entry is missing.
      GetScoredFriends(fb, true, delegate(ScoredFBUser[] res) {
        // nothing to do...
      }, delegate {
        // nothing to do...
      });
    }

    #region FacebookScores Implementation

    public void SetScore(long score, Action successCallback, Action failureCallback) {
      new SetScore(score, delegate {
        // The cache is refreshed before the callbacks, so a score-update listener that calls
        // GetMyScore gets the new value without a request.
        UpdateCache(FB.UserId, score);
        successCallback();
        ServiceLocator.GetFacebook().UpdateFBScore();
      }, failureCallback);
    }

    public void GetMyScore(Action<long> successCallback, Action failureCallback) {

      // check cached value first
      var cached = GetCached(FB.UserId);

      if (cached != null) {
        successCallback(cached.Score);
        return;
      }

      // otherwise, query FB for it
      new GetScores(delegate(Dictionary<string, long> results) {
        // Every returned score is cached, not just the requested one, so later lookups for other
        // users can skip the request.
        UpdateCachesFromDictionary(results);

        if (results.ContainsKey(FB.UserId)) {
          var score = results[FB.UserId];

          // Repeats the store already made by UpdateCachesFromDictionary; a score of 0 is still
          // passed to the success callback but is not cached.
          UpdateCache(FB.UserId, score);
          successCallback(score);

        } else {
          // An id missing from the results counts as failure, not as a zero score.
          failureCallback();
        }
      }, failureCallback);
    }

    public void GetScore(string facebookId, Action<long> successCallback, Action failureCallback) {

      // check cached value first
      var cached = GetCached(facebookId);

      if (cached != null) {
        successCallback(cached.Score);
        return;
      }

      // otherwise, query FB for it
      new GetScores(delegate(Dictionary<string, long> results) {
        UpdateCachesFromDictionary(results);

        if (results.ContainsKey(facebookId)) {
          var score = results[facebookId];

          UpdateCache(facebookId, score);
          successCallback(score);

        } else {
          failureCallback();
        }
      }, failureCallback);
    }

    /// <summary>
    /// Returns friends sorted by descending score; the friend list is read straight from the
    /// provider, so it must already be loaded.
    /// </summary>
    public void GetScoredFriends(Facebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback,
        Action failureCallback) {
      var allCached = true;

      var friends = fbProvider.GetFriends();
      var res = new List<ScoredFBUser>();

      // include self?
      if (includeSelf) {
        // add myself to list of friends
        var friendsWithSelf = new FBUser[friends.Length + 1];

        for (var i = 0; i < friends.Length; i++) {
          friendsWithSelf[i] = friends[i];
        }

        // Self goes last before sorting, so its final place depends only on its score.
        friendsWithSelf[friendsWithSelf.Length - 1] = fbProvider.GetMe();

        friends = friendsWithSelf;
      }

      // first, check to see if we have every single friend cached
      for (var i = 0; i < friends.Length; i++) {
        // The first friend without a valid positive cached score stops the scan, and the whole
        // list is then fetched again.
        var cached = GetCached(friends[i].Id);

        if (cached != null) {
          var frnd = new ScoredFBUser {
            Id = friends[i].Id,
            Name = friends[i].Name,
            Score = cached.Score
          };

          res.Add(frnd);
        } else {
          allCached = false;
          break;
        }
      }

      // if we couldn't find ALL the cahced friends/scores, do a fresh query
      if (!allCached) {
        // Drops the partial cached results so the fetched list is not mixed with stale entries.
        res.Clear();

        new GetScores(delegate(Dictionary<string, long> results) {
          UpdateCachesFromDictionary(results);

          foreach (var result in results) {
            var userId = result.Key;
            var userScore = result.Value;

            ScoredFBUser match = null;

            // make sure the score is for an actual friend of the user
            for (var i = 0; i < friends.Length; i++) {
              if (friends[i].Id == userId) {
                match = new ScoredFBUser {Id = friends[i].Id, Name = friends[i].Name};
                break;
              }
            }

            if (match != null) {
              match.Score = userScore;
              res.Add(match);
            }
          }

          // Example: scores 5, 12 and 7 come out as 12, 7, 5.
          res.Sort(new ScoreComparer());
          successCallback(res.ToArray());
        }, failureCallback);

        // otherwise, we were ale to lookup everything from the cache!
      } else {
        res.Sort(new ScoreComparer());
        successCallback(res.ToArray());
      }
    }
    #endregion

    #region Caching

    private void UpdateCachesFromDictionary(Dictionary<string, long> scores) {
      foreach (var s in scores) {
        // Scores of zero or less are skipped here as well as in UpdateCache.
        if (s.Value > 0) {
          UpdateCache(s.Key, s.Value);
        }
      }
    }

    private void UpdateCache(string userId, long score) {
      // Keeps non-positive scores out of the cache, so a lookup for such a user always goes back
      // to the network.
      if (score <= 0) {
        return;
      }

      // check cache for score
      if (_scoreCache.ContainsKey(userId)) {
        _scoreCache[userId].Score = score;
        _scoreCache[userId].Timestamp = Util.Util.GetTime();
      } else {
        var newCache = new ScoreCache {Score = score, Timestamp = Util.Util.GetTime()};

        _scoreCache.Add(userId, newCache);
      }
    }

    private ScoreCache GetCached(string userId) {
      ScoreCache res = null;

      // check cache for score
      if (_scoreCache.ContainsKey(userId) && IsStillValid(_scoreCache[userId])) {
        res = _scoreCache[userId];
      }

      return res;
    }

    private bool IsStillValid(ScoreCache cachedScore) {
      // Example: with the limit 3600, an entry stamped 1000 is valid through a reading of 4599 and
      // expired at 4600.
      return Util.Util.GetTime() - cachedScore.Timestamp < SCORE_CACHE_EXPIRATION_DURATION;
    }
    #endregion

    #region Utility Classes (ScoreComparer, ScoreCache)
    /// <summary>
    /// Sorts highest first; equal scores compare as 0, and List.Sort is not stable, so the order of
    /// ties is not fixed.
    /// </summary>
    private class ScoreComparer : IComparer<ScoredFBUser> {
      public int Compare(ScoredFBUser x, ScoredFBUser y) {
        if (x.Score > y.Score) {
          return -1;
        }

        if (y.Score > x.Score) {
          return 1;
        }

        return 0;
      }
    }

    private class ScoreCache {
      public long Score;
      public long Timestamp;
    }

    #endregion
  }

  public class ScoredFBUser : FBUser {
    public long Score;
  }
}
