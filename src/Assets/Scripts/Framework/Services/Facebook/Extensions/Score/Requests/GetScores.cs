/*
 * Fetches all scores posted for the app in one Graph API call and turns them into a map from
 * Facebook user id to score.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.MiniJSON;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score.Requests
{
    internal class GetScores
    {
        readonly private Action<Dictionary<string, long>> _successCallback;
        readonly private Action _failureCallback;

        public GetScores(Action<Dictionary<string, long>> successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;
            // Asks the app's scores edge for only the score and user fields, up to 1000 entries.
            FB.API(FB.AppId + "/scores?" + "fields=score,user&limit=1000", global::Facebook.HttpMethod.GET, Callback);
        }

        void Callback(FBResult fbResult)
        {
            var result = new Dictionary<string, long>();
            if (fbResult.Error == null)
            {
                var dict = Json.Deserialize(fbResult.Text) as Dictionary<string, object>;
                var dataIList = (IList) dict["data"];
                // Each data entry holds a score and a user object, and the user's id becomes the
                // key. An empty data list yields an empty map, which is still passed to the
                // success callback.
                for (int i = 0; i < dataIList.Count; i++)
                {
                    var scoreIDict = (IDictionary) dataIList[i];
                    var userIDict = (IDictionary) scoreIDict["user"];
                    result.Add((string) userIDict["id"], (long) scoreIDict["score"]);
                }
                _successCallback(result);
            }
            else
            {
                _failureCallback();
            }
        }


    }
}
