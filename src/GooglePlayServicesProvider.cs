/*
 * Connects to Google Play Games for sign-in, the leaderboard and achievements. Awake activates the
 * platform and reads two flags from the database: whether the first sign-in attempt is still
 * pending and whether the player was last signed in. Start tries to sign in when either is true;
 * on success the local high score is posted and the player's leaderboard score is loaded,
 * replacing the local one when it is higher. The sign-in result is saved for the next launch.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using BrataRen.Framework.Services;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class GooglePlayServicesProvider : IGameService, IProvider
{
	private const string LEADERBOARD_ID = "YOUR_LEADERBOARD_ID";

	/// <summary>
	/// Static and public; it stays true until the first sign-in attempt.
	/// </summary>
	public static bool initialAuth = true;
	private static string INITIAL_AUTH = "GPGSInitialAuth";
	private static string SIGNED_IN = "GPGSIsSignedIn";

	public static bool _isAuthenticated;
	public static bool willShowLeaderboard;

	public void Start ()
	{
		// A player who was not signed in last time is not prompted automatically once the first
		// attempt has been made.
		if (initialAuth || _isAuthenticated) {
			authenticatePlayer (true);
		}
	}

	public void Awake ()
	{
		PlayGamesPlatform.Activate ();

		((PlayGamesPlatform)Social.Active).SetDefaultLeaderboardForUI (LEADERBOARD_ID);

		initialAuth = GameServices.GetDB().GetBool (INITIAL_AUTH, true);
		_isAuthenticated = GameServices.GetDB().GetBool (SIGNED_IN, false);
	}

	public void Destroy ()
	{
	}

	public void authenticatePlayer (bool forceLogin = true)
	{
		// Cleared and saved before authenticating, so even a cancelled first prompt is not
		// repeated on later launches.
		if (initialAuth) {
			initialAuth = false;
			GameServices.GetDB ().SetBool (INITIAL_AUTH, false, true);
		}
		// When already signed in there is no new request and no callback, so the score sync in
		// onPlayerAuthenticated does not run again.
		if (!Social.localUser.authenticated) {
			Social.localUser.Authenticate (onPlayerAuthenticated);
		}

	}

	private void onPlayerAuthenticated (bool isAuthenticated)
	{
		if (isAuthenticated) {
			string token = PlayGamesPlatform.Instance.GetIdToken();
			Debug.Log ("Succesfully authenticated with GooglePlay! " + token);
			_isAuthenticated = true;

			// Cast to int before posting, although postScore takes a long.
			int score = (int)GameServices.GetHighScore ().GetHighScore ();
			postScore (score);

			// Asks for one entry centred on the player, from the all-time public board.
			PlayGamesPlatform.Instance.LoadScores(
				LEADERBOARD_ID,
				LeaderboardStart.PlayerCentered,
				1,
				LeaderboardCollection.Public,
				LeaderboardTimeSpan.AllTime,
				(data) => {
					// No entry for the player yet, or the load failed: there is no score to take.
					if (data.PlayerScore == null) return;
					long newScore = data.PlayerScore.value;

					// Zero is ignored; NewScore then saves the higher value and posts it.
					if((newScore != 0) && (newScore > GameServices.GetHighScore().GetHighScore()))
					{
						Debug.Log("GPGS top score (" + newScore + ") is higher than default (" + GameServices.GetHighScore().GetHighScore() + "), replacing...");
						GameServices.GetHighScore().NewScore(newScore);
					}

	               });
		} else {
			Debug.Log ("Could not authenticate with GooglePlay!");
			_isAuthenticated = false;
		}

		// Saved on both outcomes, so the next launch's Start knows whether to sign in again.
		GameServices.GetDB ().SetBool (SIGNED_IN, _isAuthenticated, true);
	}

		public void signOut ()
	{
		((PlayGamesPlatform)Social.Active).SignOut();
		GameServices.GetDB ().SetBool (SIGNED_IN, false, true);
		_isAuthenticated = false;
	}

	public void showLeaderboard ()
	{
		// When the player is not signed in, a sign-in attempt takes the place of showing the
		// board.
		if (Social.localUser.authenticated) {
			Social.ShowLeaderboardUI ();
		} else {
			authenticatePlayer (true);
		}
	}

	public void postScore (long score)
	{
		// Does nothing when the player is not signed in; scores are not queued for later.
		if (Social.localUser.authenticated) {
			PostProgress (score);
			Social.ReportScore (score, LEADERBOARD_ID, (bool succeeded) => {
				Debug.Log ("Score submmision completed?: " + succeeded);
			});
		}
	}
		
    /// <summary>
    /// Each threshold is checked on its own, so one score reports every achievement at or below it:
    /// 2500 reports the 800 and 2000 ones. Each report sets progress to 100 percent.
    /// </summary>
    public void PostProgress (long score)
	{
		if (score >= 800) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_1", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}

		if (score >= 2000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_2", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}

		if (score >= 5000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_3", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}

		if (score >= 10000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_4", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}

		if (score >= 18000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_5", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}	

		if (score >= 40000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_6", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}

		if (score >= 100000) {
			Social.ReportProgress ("YOUR_ACHIEVEMENT_ID_7", 100.0f, (bool success) => {
				if (success) {
					Debug.Log ("Succesfully unlocked achievement!");
				}
			});
		}
	}



}
