/*
 * Tracks the best challenge score. Start loads it from the game database, a higher value raises
 * and saves it, and every change notifies the score listeners with the current best. It also holds
 * an in-challenge flag and a fixed seed.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Services;

class ChallengeProvider : IChallenge, IProvider
{
    private bool isInChallenge;
    private int challengeScore;

    private readonly string CHALLENGE_SCORE_KEY = "UserChallengeScore";
    private readonly string CHALLENGE_TIMESTAMP_KEY = "UserChallengeTimestamp";

    private List<Action<int>> scoreListeners = new List<Action<int>>();

    public ChallengeProvider()
    {

    }

    public void Awake()
    {

    }

    public void Start()
    {
        // With no stored value, the best score starts at 0.
        challengeScore = GameServices.GetDB().GetInt(CHALLENGE_SCORE_KEY, 0);
    }

    public void Destroy()
    {
        scoreListeners.Clear();
    }

    public int GetChallengeSeed()
    {
        return 0;
    }

    public int GetScore()
    {
        return challengeScore;
    }

    /// <summary>
    /// Lower or equal values are ignored: with a best of 120, SetScore(150) stores and broadcasts
    /// 150, while SetScore(90) does nothing.
    /// </summary>
    public void SetScore(int value)
    {
        if (value > challengeScore)
        {
            challengeScore = value;
            GameServices.GetDB().SetInt(CHALLENGE_SCORE_KEY, value, false);
            DispatchScoreUpdate();
        }
    }

    public void SetIsInChallenge(bool value)
    {
        isInChallenge = value;
    }

    public bool IsInChallenge()
    {
        return isInChallenge;
    }

    /// <summary>
    /// Adding a listener at once broadcasts the current score to every listener, not only the new
    /// one; a delegate added twice receives each update twice.
    /// </summary>
    public void AddScoreListener(Action<int> listener)
    {
        scoreListeners.Add(listener);
        DispatchScoreUpdate();
    }

    /// <summary>
    /// Removes one occurrence and throws if the delegate was never added or was already removed.
    /// </summary>
    public void RemoveScoreListener(Action<int> listener)
    {
        if (scoreListeners.Contains(listener))
        {
            scoreListeners.Remove(listener);
        }
        else
        {
            throw new Exception("Challenge Service does not contain this score listener");
        }
    }

    private void DispatchScoreUpdate()
    {
        //We make a copy so the original list is not modified while we are iterating it.
        List<Action<int>> scoreListenersCopy = new List<Action<int>>();
        scoreListenersCopy.AddRange(scoreListeners);

        for (int i = 0; i < scoreListenersCopy.Count; i++)
        {
            if (scoreListenersCopy[i] != null)
            {
                scoreListenersCopy[i].Invoke(challengeScore);
            }
        }
    }
}
