/*
 * Posts the current user's score to the Graph API and reports whether it was stored.
 */
using System;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests
{
    internal class SetScore
    {
        readonly private Action _successCallback;
        readonly private Action _failureCallback;
        /**
         * Submit the score of the current user.
         * 
         * @param score The score to submit.
         * @param successCallback Callback for when the score is successfully stored.
         * @param failureCallback Callback for when the score could not be stored.
         */
        public SetScore(long score, Action successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;

            // When the SDK isn't initialized, nothing is sent and neither callback ever runs.
            if (FB.IsInitialized)
            {
                Dictionary<string, string> data = new Dictionary<string, string>();
                // The score goes as a string form field, so 1500 is sent as "1500".
                data["score"] = score.ToString();
                // Posts to /me/scores, so the score always applies to the logged-in user.
                FB.API("/me/scores", global::Facebook.HttpMethod.POST, Callback, data);
            }
        }


        /**
         * Function to handle the response from the score set invocation.
         */
        void Callback(FBResult result)
        {
            // A null Error is the only test for success.
            if(result.Error == null)
                _successCallback();
            else
                _failureCallback();
        }
    }
}
