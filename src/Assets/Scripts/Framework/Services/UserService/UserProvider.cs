/*
 * Gives the game a stable anonymous user id and, on Android, the advertising id. Awake loads the
 * id from the DB. On first run it creates one by MD5-hashing the device identifier or a random
 * GUID and saves it, so later launches get the same id while the stored value survives. GetIDFA
 * asks Google Play services through Unity's Java bridge each time it is called.
 */
using System;
using Assets.Scripts.Framework.Services.Database;
using CodeStage.AntiCheat.ObscuredTypes;
using Parse;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.UserService
{
    public class UserProvider : Provider, User
    {
        private const string USERSERVICE_USERID_KEY = "userService_UserId";

        private string userId;

        public UserProvider()
        {

        }

        public void Awake()
        {
            userId = ServiceLocator.GetDB().GetString(USERSERVICE_USERID_KEY, string.Empty);
            // An empty stored value counts as having no id yet, the same as a missing key, since
            // the default is also empty.
            if (userId == string.Empty)
            {
                userId = GenerateUserId();
                ServiceLocator.GetDB().SetString(USERSERVICE_USERID_KEY, userId, false);
            }
            Debug.Log(">>>>>> USER ID " + userId);
        }

        public void Start()
        {

        }

        public void Destroy()
        {

        }

        public string GetUserID()
        {
            return userId;
        }

        public string GetIDFA()
        {
            return GetAndroidIDFA();
        }

        private string GetiOSIDFA()
        {
            return string.Empty;
        }
        
        private string GetAndroidIDFA()
        {
            try
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

                AndroidJavaClass client = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
                AndroidJavaObject adInfo = client.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
                            
                string advertisingID = adInfo.Call<string>("getId").ToString();  
                bool limitAdTracking = adInfo.Call<bool>("isLimitAdTrackingEnabled");
                // When the user has limited ad tracking, the id is withheld and the method falls
                // through to return an empty string.
                if(!limitAdTracking)
                    return advertisingID;
            }
            catch(Exception)
            {
                // Any failure in the Java calls, for example when not running on Android or
                // without Play services, also yields an empty string instead of an exception.
                return string.Empty;
            }
            
            return string.Empty;
        }

        private string GenerateUserId()
        {
            var uniqueId = SystemInfo.deviceUniqueIdentifier;
            // Falls back to a random GUID when the device gives no identifier. The id is then
            // unique per install rather than per device, and it stays the same only through the
            // stored value.
            if (uniqueId == null || uniqueId == string.Empty)
            {
                uniqueId = Guid.NewGuid().ToString();
            }
            return MD5Tool.CalculateMD5Hash(uniqueId);
        }

    }
}
