using UnityEngine;

namespace BrataRen.Framework.Core
{
	public static class AppSettings
	{
		public static string version
		{
			get
			{
				string ret = null;
				AndroidJavaObject packageInfo = GetPackageInfo();
				ret = packageInfo.Get<string>("versionName");

				return ret;
			}
		}

		public static int buildNumber
		{
			get
			{
				int ret = 0;
				AndroidJavaObject packageInfo = GetPackageInfo();
				ret = packageInfo.Get<int>("versionCode");

				return ret;
			}
		}

		public static int applicationIconBadgeNumber
		{
			get
			{
				int ret = 0;

				return ret;
			}

			set
			{
			}
		}

		public static string bundleIdentifier
		{
			get
			{
				string ret = string.Empty;
				ret = GetPackageInfo().Get<string>("packageName");

				return ret;
			}
		}

		private static AndroidJavaObject GetPackageInfo()
		{
			// Retrieve the Java ”UnityPlayer” class object
			AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject packageObject = context.Call<AndroidJavaObject>("getPackageManager");

			var ret = packageObject.Call<AndroidJavaObject>("getPackageInfo",
															context.Call<string>("getPackageName"),
															0);

			return ret;
		}

		public static string CurrentLocale
		{
			get
			{
				string ret = null;
				using (var localeClass = new AndroidJavaClass("java.util.Locale"))
				{
					if (localeClass != null)
					{
						using (var localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault"))
						{
							if (localeObject != null)
							{
								ret = localeObject.Call<string>("getLanguage") + "_" + localeObject.Call<string>("getCountry");
							}
						}
					}
				}

				if (ret == null)
					ret = "en_US";

				return ret;
			}
		}
	}
}
