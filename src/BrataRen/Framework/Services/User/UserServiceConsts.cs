namespace BrataRen.Framework.Services.User
{
	using System.Collections.Generic;

	public static class UserServiceConsts
	{
		public const string SDK_VERSION = "2.2.2";

		public const string PERSISTENCY__USER_ID_KEY   = "userService_UserId";
		public const string PERSISTENCY__DEVICE_ID_KEY = "userService_DeviceId";

		internal const string MOCK_IDFA_GAID = "Mock_IDFA_GAID";

		/// <summary>
		///  Some ids (like Unity Device Id) could return a constant number in some (unknown) circumstances. This list gives the ids that we want to prevent from being used in the system
		/// </summary>
		static internal readonly HashSet<string> BLACKLISTED_DEVICE_ID_MAP = new HashSet<string>{
			"cd9e459ea708a948d5c2f5a6ca8838cf", // device id known to produce duplicated users
		};

		/// <summary>
		/// Some ids were calculated wrongly by devs (for example, because of the usage of constant device ids) and are causing duplicate users. If these user ids are re-calculated we can create a new user and prevent duplication for that user id.
		/// </summary>
		static internal readonly HashSet<string> KNOWN_DUPLICATE_USER_ID_MAP = new HashSet<string>{
			"521214d453fe36d20ac094dec9916bbd", // user id produced by a blacklisted device id
		};

		#region Config values

		public static class Context
		{
			public const string NAME = "UserService";

			public const string KEY__SKIP_DEVICE_ID_USAGE = "skipdeviceidusage";
		}

		#endregion
	}
}
