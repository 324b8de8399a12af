namespace BrataRen.Framework.Services.User
{
    using System;
    using System.Runtime.CompilerServices;

    using BrataRen.Framework.Context;
    using BrataRen.Framework.Core;
    using BrataRen.Framework.Services.Database;

    using UnityEngine;

    public class UserService : AbstractService, IUserService
    {
		private string userID;
		private bool firstInstallFlag;

		// Services based on IPersistencyService (Ex: PlayerPrefs Service) could be used as dataProvider to retrieve and save userID, if we have any in the system.
		[ServiceDependency(typeof(IPersistencyService))]
		private readonly IPersistencyService dataStoreProvider;
		

        public UserService() : base(null) { }

        public void Awake() { }

        public void Start()
        {
            this.startWithDataProvider();

			BrataRen.Framework.Context.Context.GetInstance().PutData("ctx/coreapp", "userid", this.userID, false);
        }

        public void Destroy() { }
        
		public string GetUserID()
		{
			if (String.IsNullOrEmpty(this.userID))
			{
				this.userID = generateUserId();
			}
			return this.userID;
		}

		public string GetIDFA()
		{
			string idfa;

#if UNITY_IOS
			idfa = getiOSIDFA();
#elif UNITY_ANDROID
            idfa = this.getAndroidIDFA();
#else
			#warning "UserService:GetIDFA() : Wrong platform found, returning MockUp idfa"
			idfa = UserServiceConsts.MOCK_IDFA_GAID;
#endif
			return idfa;
		}
		
		public bool IsFirstInstall()
		{
			return this.firstInstallFlag;
		}

		public string GetDeviceID()
		{
			AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaClass utilities = new AndroidJavaClass( "com.brataren.utilitylibrary.Utilities");
			return utilities.CallStatic<string>("GetAndroidID", currentActivity);
		}

		private void startWithDataProvider()
		{
			// If we're using a data provider, then try to read the userID from it.
			if (this.dataStoreProvider != null)
			{
				// Load userId
				if (this.dataStoreProvider.HasKey(UserServiceConsts.PERSISTENCY__USER_ID_KEY))
				{
					this.userID = this.dataStoreProvider.GetString(UserServiceConsts.PERSISTENCY__USER_ID_KEY, String.Empty);
					logger.Info("User found in data storage. Reading userId from database: " + this.userID);
					this.firstInstallFlag = false; //Not first install: a stored user id was found
				}
				else
				{
					this.firstInstallFlag = true;
				}

				// If after reading, the read value is empty or a known duplicate: generate userId and save it all over again.
				var ggUserId_readFromPersistency = this.userID;
				bool isUserIDInKnownDuplicateUserIDsMap = UserService.isUserIDInKnownDuplicateUserIDsMap(ggUserId_readFromPersistency);
				if(string.IsNullOrEmpty(ggUserId_readFromPersistency) || isUserIDInKnownDuplicateUserIDsMap)
				{
					this.userID = generateUserId();
					if(isUserIDInKnownDuplicateUserIDsMap)
					{
						logger.Info("User id is in known duplicate user id's map, so regenerating [oldUserId:"+ggUserId_readFromPersistency+", newUserId:"+this.userID+"]");
					}
					else
					{
						logger.Info("User cannot be found in data storage (firstInstall:true). Generating userId: " + this.userID);
					}
				}

				// Save (updated or not) in the data provider
				this.dataStoreProvider.SetString(UserServiceConsts.PERSISTENCY__USER_ID_KEY, this.userID, true);
			}
		}

		private string getiOSIDFA()
		{
			return string.Empty;
		}

		private string getAndroidIDFA()
		{
			string adId = string.Empty;

#if !UNITY_EDITOR && UNITY_ANDROID
			try
			{
				AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
				AndroidJavaClass advertisingIdClient = new AndroidJavaClass("com.google.android.gms.ads.identifier.AdvertisingIdClient");
				AndroidJavaObject advertisingIdInfo = advertisingIdClient.CallStatic<AndroidJavaObject>("getAdvertisingIdInfo", currentActivity);
				adId = advertisingIdInfo.Call<string>("getId").ToString();
				bool isLimit = advertisingIdInfo.Call<bool>("isLimitAdTrackingEnabled");//Check for "limit ad tracking" user setting
				if (!isLimit)
				{
					return adId;
				}
			}
			catch (System.Exception e)
			{
				logger.Critical("Error getting Android IDFA: " + e.Message);
				return string.Empty;
			}
#endif

			return string.Empty;
		}

		/// <summary>
		/// Generates the user identifier
		/// </summary>
		/// <returns>the hashed user identifier</returns>
		private string generateUserId()
		{
			var skipDeviceIDUsage = true;

			string deviceinfo = null;
			if (!skipDeviceIDUsage)
			{
				deviceinfo = this.GetDeviceID();
			}

			bool deviceIDIsBlacklisted = UserService.isDeviceIDBlacklisted(deviceinfo);//returns false if an empty id is provided
			if (string.IsNullOrEmpty(deviceinfo) || deviceIDIsBlacklisted)
			{
				logger.Info("Device id is blacklisted not using for user id generation [deviceID:"+deviceinfo+"]");
				deviceinfo = Guid.NewGuid().ToString();
			}

			var userId = MD5Tool.CalculateMD5Hash(deviceinfo);

			logger.Info("Generated Id for user: " + userId + "[skipDeviceID:" + skipDeviceIDUsage + "]");
			
			return userId;
		}

		private static bool isDeviceIDBlacklisted(string i_deviceIdFromUnity)
		{
			return
				!string.IsNullOrEmpty(i_deviceIdFromUnity) && 
				UserServiceConsts.BLACKLISTED_DEVICE_ID_MAP.Contains(i_deviceIdFromUnity);
		}

		private static bool isUserIDInKnownDuplicateUserIDsMap(string i_ggUserId)
		{
			return
				!String.IsNullOrEmpty(i_ggUserId) && 
				UserServiceConsts.KNOWN_DUPLICATE_USER_ID_MAP.Contains(i_ggUserId);
		}
    }
}
