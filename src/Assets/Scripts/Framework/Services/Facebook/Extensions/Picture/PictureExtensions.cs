/*
 * Fetches Facebook profile pictures through extension methods and keeps them in an in-memory
 * cache. The extensions forward to the provider's fbPicture. PictureImplementation answers from
 * its cache when an entry is recent enough; otherwise it starts a GetPicture request and stores
 * the texture only on success. Entries are never removed, and an expired one is overwritten by the
 * next successful fetch.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture.Requests;
using Assets.Scripts.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Picture
{
    public static class PictureExtensions
    {
        public static void GetMyPicture(this Facebook fbProvider, Action<Texture2D> successCallback,
                                        Action failureCallback)
        {
            // Uses the logged-in user's id from FB.UserId.
            fbProvider.fbPicture.GetPicture(FB.UserId, successCallback, failureCallback);
        }

        public static void GetPicture(this Facebook fbProvider, string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            fbProvider.fbPicture.GetPicture(facebookId, successCallback, failureCallback);
        }

        public static void GetPicture(this FBUser fbUser, Action<Texture2D> successCallback, Action failureCallback)
        {
            // Resolves the provider through ServiceLocator, so callers holding only an FBUser need
            // no provider reference.
            PictureExtensions.GetPicture(ServiceLocator.GetFacebook(), fbUser.Id, successCallback, failureCallback);
        }

    }

    public class PictureImplementation
    {
        private readonly Dictionary<string, TextureCache> _pictureCache = new Dictionary<string, TextureCache>();

        private const long PICTURE_CACHE_EXPIRATION_DURATION = 3600;

        public void WarmupCache(string[] facebookIds)
        {
            // Each id goes through GetPicture with no-op callbacks. Uncached or expired ids are
            // fetched and stored, while fresh ones cost nothing.
            for (var i = 0; i < facebookIds.Length; i++)
            {
                GetPicture(
                    facebookIds[i],
                    (Texture2D res) => {},
                    () => {});
            }
        }

        public void GetPicture(string facebookId, Action<Texture2D> successCallback, Action failureCallback)
        {
            var texture = GetCached(facebookId);
            if(texture != null)
            {
                successCallback(texture.Texture);
                return;
            }

            // A cache hit makes no request. On a miss each call starts its own request, even for
            // an id that is already being fetched.
            new GetPicture(facebookId,
                (Texture2D picture) => {
                    // The cache is written before the caller's callback runs. A failure leaves any
                    // older entry untouched.
                    UpdateCache(facebookId, picture);
                    successCallback(picture);
                },
                failureCallback);
        }

        private void UpdateCache(string userId, Texture2D texture)
        {
            if(_pictureCache.ContainsKey(userId))
            {
                _pictureCache[userId].Texture = texture;
                _pictureCache[userId].Timestamp = Util.Util.GetTime();
            }
            else
            {
                var cache = new TextureCache
                {
                    Texture = texture,
                    Timestamp = Util.Util.GetTime()
                };
                _pictureCache.Add(userId, cache);
            }
        }

        private TextureCache GetCached(string userId)
        {
            TextureCache cache = null;
            if(_pictureCache.ContainsKey(userId) &&
               IsStillValid(_pictureCache[userId]))
            {
                cache = _pictureCache[userId];
            }

            return cache;
        }

        private bool IsStillValid(TextureCache cachedTexture)
        {
            // Example: a texture stored at 1000 is served at 4599, a gap of 3599. From 4600 the
            // gap is 3600, which is not under 3600, so it is refetched.
            return (Util.Util.GetTime() - cachedTexture.Timestamp) < PICTURE_CACHE_EXPIRATION_DURATION;
        }

        private class TextureCache
        {
            public Texture2D Texture;
            public long Timestamp;
        }
    }
}
