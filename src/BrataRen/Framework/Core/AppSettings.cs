/*
 * Reads app metadata and the device locale on Android through Unity's Java bridge. version,
 * buildNumber and bundleIdentifier each call GetPackageInfo afresh, walking from the Unity
 * player's current activity to the package manager, so every read makes new Java calls and nothing
 * is cached.
 */
using UnityEngine;

namespace BrataRen.Framework.Core
{
	public static class AppSettings
	{
		public static string version
		{
			get
			{
				AndroidJavaObject packageInfo = GetPackageInfo();
				return packageInfo.Get<string>("versionName");
			}
		}

		public static int buildNumber
		{
			get
			{
				AndroidJavaObject packageInfo = GetPackageInfo();
				return packageInfo.Get<int>("versionCode");
			}
		}

		/// <summary>
		/// The badge count is fixed: the getter returns 0 and the setter discards its value.
		/// </summary>
		public static int applicationIconBadgeNumber
		{
			get
			{
				return 0;
			}

			set
			{
			}
		}

		public static string bundleIdentifier
		{
			get
			{
				return GetPackageInfo().Get<string>("packageName");
			}
		}

		private static AndroidJavaObject GetPackageInfo()
		{
			// Retrieve the Java ”UnityPlayer” class object
			AndroidJavaClass classPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = classPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject context = currentActivity.Call<AndroidJavaObject>("getApplicationContext");
			AndroidJavaObject packageObject = context.Call<AndroidJavaObject>("getPackageManager");

			// Looks up this app's own package by asking the context for its package name, passing
			// no flags to getPackageInfo.
			return packageObject.Call<AndroidJavaObject>("getPackageInfo",
															context.Call<string>("getPackageName"),
															0);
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
								// Joins language and country with an underscore, e.g. "fr" and
								// "FR" give "fr_FR"; an empty country gives "fr_".
								ret = localeObject.Call<string>("getLanguage") + "_" + localeObject.Call<string>("getCountry");
							}
						}
					}
				}

				// Falls back to en_US only when no locale object came back.
				if (ret == null)
					ret = "en_US";

				return ret;
			}
		}
	}
}
