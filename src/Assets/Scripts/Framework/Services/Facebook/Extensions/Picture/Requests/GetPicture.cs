/*
 * Downloads a 200 by 200 pixel Facebook profile picture through the Graph API and reports the
 * result through callbacks. The constructor starts the request and attaches a coroutine through
 * SceneAttachment that waits for the download.
 */
using System;
using System.Collections;
using Assets.Scripts.Framework.SceneAttach;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests
{
    internal class GetPicture
    {
        private readonly Action _failureCallback;

        private readonly Action<Texture2D> _successCallback;

        private const int PIC_SIZE = 200;

        public GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            _successCallback = successCallback;
            _failureCallback = failureCallback;

            SceneAttachment.AttachCoroutine(WaitForPicture(
                new WWW("https://graph.facebook.com/" + facebookId + "/picture?width=" + PIC_SIZE + "&height=" +
                        PIC_SIZE)));
        }

        private IEnumerator WaitForPicture(WWW www)
        {
            // Wait for download to complete
            yield return www;

            // A network error calls the failure callback without looking at the texture. Each read
            // of www.texture makes a new Texture2D, so it is read once.
            var texture = www.error == null ? www.texture : null;
            if (www.error != null)
            {
                _failureCallback();
            }
            else if (texture && texture.name == string.Empty && texture.height == 8 && texture.width == 8)
            {
                //fb returns incorrect pictures for deleted profiles so failcheck here
                UnityEngine.Object.Destroy(texture);
                _failureCallback();
            }
            else if (texture != null)
            {
                // If there is no error and no texture, neither callback is called.
                _successCallback(texture);
            }
            www.Dispose();
        }
    }
}
