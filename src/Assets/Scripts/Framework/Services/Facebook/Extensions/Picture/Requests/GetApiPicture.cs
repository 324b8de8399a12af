/*
 * Issues one Graph API GET for a user's picture at 128 by 128 as soon as it is constructed. The
 * result goes to the success callback with its texture, or to the failure callback when it carries
 * an error.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests
{
    internal class GetApiPicture
    {
        private readonly Action _failureCallback;
        private readonly Action<Texture2D> _successCallback;

        public GetApiPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;

            FB.API(global::Util.GetPictureURL(facebookId, 128, 128), global::Facebook.HttpMethod.GET, HandleResult);
        }

        private void HandleResult(FBResult result)
        {
            if (result.Error == null)
            {
                _successCallback(result.Texture);
            }
            else
            {
                _failureCallback();
            }
        }
    }
}
