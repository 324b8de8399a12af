/*
 * Groups string constants in one static class so other code can refer to identifiers by name
 * rather than repeating literals; it holds no mutable state and runs no logic.
 */
namespace Tenten
{
	public static class GPGSIds
	{
		/// <summary>
		/// Each const value is copied into any assembly that references it at compile time, so an
		/// edited value reaches that assembly only after it is recompiled.
		/// </summary>
		public const string achievement_10000 = "ACHIEVEMENT_10000_ID_PLACEHOLDER";  // achievement_10000
		public const string achievement_40000 = "ACHIEVEMENT_40000_ID_PLACEHOLDER";  // achievement_40000
		public const string achievement_2000 = "ACHIEVEMENT_2000_ID_PLACEHOLDER";  // achievement_2000
		public const string achievement_18000 = "ACHIEVEMENT_18000_ID_PLACEHOLDER";  // achievement_18000
		public const string achievement_100000 = "ACHIEVEMENT_100000_ID_PLACEHOLDER";  // achievement_100000
		public const string package_name = "com.example.tenten";  // package_name
		public const string leaderboard_1010_leaderboard = "LEADERBOARD_1010_ID_PLACEHOLDER";  // 1010_leaderboard
		public const string achievement_5000 = "ACHIEVEMENT_5000_ID_PLACEHOLDER";  // achievement_5000
		public const string achievement_800 = "ACHIEVEMENT_800_ID_PLACEHOLDER";  // achievement_800
	}
}
