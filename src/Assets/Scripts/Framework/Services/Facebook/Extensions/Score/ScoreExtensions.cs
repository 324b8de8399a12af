/*
 * Adds score calls to the Facebook provider and to FBUser as extension methods. Each one forwards
 * its arguments unchanged to the provider's fbScore.
 */
using System;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
    public static class ScoreExtensions
    {
        public static void SetScore(this Facebook fbProvider, long score, Action successCallback, Action failureCallback)
        {
            // Submission always targets the current user, so no id is taken.
            fbProvider.fbScore.SetScore(score, successCallback, failureCallback);
        }

        public static void GetScore(this Facebook fbProvider, string facebookId, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetScore(facebookId, successCallback, failureCallback);
        }

        public static void GetScoredFriends(this Facebook fbProvider, bool includeSelf, Action<ScoredFBUser[]> successCallback,
                                            Action failureCallback)
        {
            // The provider itself is passed along with the other arguments, unlike the other
            // forwards.
            fbProvider.fbScore.GetScoredFriends(fbProvider, includeSelf, successCallback, failureCallback);
        }

        public static void GetMyScore(this Facebook fbProvider, Action<long> successCallback, Action failureCallback)
        {
            fbProvider.fbScore.GetMyScore(successCallback, failureCallback);
        }

        public static void GetScore(this FBUser fbUser, Action<long> successCallback, Action failureCallback)
        {
            // Looks up the provider through ServiceLocator and reads this user's score by Id, so
            // callers need no provider reference.
            GetScore(ServiceLocator.GetFacebook(), fbUser.Id, successCallback, failureCallback);
        }
    }
}
