/*
 * Keeps a cached list of Facebook friends and their scores for this app, and reports each change
 * to one static listener as an FBResponse. init sets the picture edge length and starts the SDK.
 * Once the SDK is ready, the saved list is restored from DB and, if the user is logged in,
 * refreshed from the app's scores endpoint. connect allows only one login at a time, and a
 * successful login also triggers a refresh. onScores merges the returned scores into the existing
 * FBFriend objects, adds new friends, drops any friend missing from the response, saves the list
 * as JSON and signals SCORES_UPDATED. The listener has to be set before init, because every
 * callback calls it without a null check.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Utility;

using UnityEngine;
using Facebook;
using JsonFx;

public class FBManager
{
	private static FBListener listener;

	public enum PictureSize
	{
		SMALL,
		MEDIUM,
		BIG
	}

	public interface FBListener {
		void onFacebookResponse (FBResponse response);
	}

	/// <summary>
	/// A friend entry; creating one with the internal constructor also starts loading its picture.
	/// </summary>
	public class FBFriend
	{
		public string fuid;
		public long score;
		public string name;
		private Texture2D picture;
		
		public FBFriend(){}
		internal FBFriend(string fuid, string name, long score)
		{
			this.fuid = fuid;
			this.score = score;
			this.name = name;
			// A missing cache key starts a download on Game.current. An existing key is decoded
			// instead, and an empty value leaves the picture null without starting a new download.
			if(DB.has ("pic" + fuid) == false) {
				// Width and height both use _picSize, so with MEDIUM the request asks for a 150 by
				// 150 image.
				Game.current.StartCoroutine(WaitForPicture (new WWW("https://graph.facebook.com/" + fuid + "/picture?width="+_picSize+"&height="+_picSize), fuid));
			} else {
				String encodedPicture = PlayerPrefs.GetString ("pic" + fuid);
				if(encodedPicture.Length > 0) {
					Texture2D picture = new Texture2D(_picSize, _picSize);
					// LoadImage replaces the placeholder size with the image's own size and
					// returns false on undecodable bytes, which keeps picture null.
					bool loadResult = picture.LoadImage(Convert.FromBase64String(encodedPicture));
					if(loadResult) {
						setPicture(picture);
					}
				}
			}
		}

		
		public bool isMe
		{
			get {
				// True only for the entry of the currently logged-in user.
				return fuid == FB.UserId;
			}
		}

		public Texture2D getPicture()
		{
			return picture;
		}

		public void setPicture(Texture2D pic)
		{
			picture = pic;
		}

		IEnumerator WaitForPicture(WWW www, string id) {
			// Suspends the coroutine until the request finishes.
			yield return www;
			if(www.error != null) {
				DB.setString("pic" + id, null);
			} else if(www.texture && www.texture.name == String.Empty && www.texture.height == 8 && www.texture.width == 8) { 
				DB.setString("pic" + id, null);
			} else if(www.texture != null) {
				// The texture is cached as base64 PNG so that later constructions decode it
				// instead of downloading; the listener then gets FRIENDPIC_UPDATED with this
				// friend's id.
				DB.setString("pic" + id, Convert.ToBase64String(www.texture.EncodeToPNG()));
				setPicture(www.texture);
				listener.onFacebookResponse(new FBResponse(FBResponse.Type.FRIENDPIC_UPDATED, fuid));
			}
		}
	}

	#region static variables
	private static string APPID = "YOUR_FACEBOOK_APP_ID";
	/// <summary>
	/// Shared by every static method. loadFriends replaces the instance, while onScores and
	/// setMyScore change the existing one.
	/// </summary>
	private static List<FBFriend> friends = new List<FBFriend>();

	/// <summary>
	/// Picture edge in pixels; it stays 100 until init picks a size.
	/// </summary>
	private static int _picSize = 100;

	/// <summary>
	/// Set by connect and cleared in onLoginComplete whatever the login result, so further connect
	/// calls during a login are ignored.
	/// </summary>
	private static bool isLoginProcess = false;
	#endregion


	#region ---------- PUBLIC

	/// <summary>
	/// The size maps to edges of 70, 150 or 180 pixels. It has to be chosen before friends are
	/// built, because each FBFriend reads _picSize when it is created.
	/// </summary>
	public static void init(PictureSize size = PictureSize.MEDIUM)
	{
		if(size == PictureSize.SMALL)
			_picSize = 70;
		else if(size == PictureSize.MEDIUM)
			_picSize = 150;
		else if(size == PictureSize.BIG)
			_picSize = 180;
	
		FB.Init (onInitComplete);
	}
	
	public static bool isConnected {
		get {
			return FB.IsLoggedIn;
		}
	}

	public static void connect()
	{
		if(isLoginProcess == false) {
			isLoginProcess = true;
			FB.Login("user_friends,user_games_activity,publish_actions", onLoginComplete);
		}
	}

	/// <summary>
	/// Does nothing when logged out. Otherwise it posts the score, updates the user's own entry,
	/// saves and notifies at once, without waiting for the server's reply.
	/// </summary>
	public static void setMyScore(long score)
	{
		if(FB.IsLoggedIn) {
			Dictionary<string, string> formData = new Dictionary<string, string>();
			formData.Add("score", score.ToString());
			FB.API("/me/scores", HttpMethod.POST , onMyScoreUpdated, formData);
			foreach(FBFriend f in friends) {
				if(f.isMe)
				{
					f.score = score;
					break;
				}
			}
			saveFriends();
			listener.onFacebookResponse(new FBResponse(FBResponse.Type.SCORES_UPDATED, null));
		}
	}

	private static void onMyScoreUpdated(FBResult result)
	{
		// Refetches the scores whatever the post returned.
		refreshFriends ();
	}
	
	public static List<FBFriend> getFriends()
	{
		return friends;
	}

	#endregion



	//////////////////////////// PRIVATE
	#region FB RESPONSES

	internal static void setListener(FBListener listener)
	{
		FBManager.listener = listener;  
	}

	private static void onInitComplete ()
	{
		// The cached list is loaded first, so the listener can get SCORES_UPDATED from the cache
		// before INIT and before any network refresh.
		loadFriends();
		if (FB.IsLoggedIn) {
			refreshFriends();
		}
		listener.onFacebookResponse (new FBResponse (FBResponse.Type.INIT, null));
	}
	
	private static void refreshFriends()
	{
		// Only this single page of at most 50 scores is read, so after onScores the list holds at
		// most 50 friends.
		FB.API(FBManager.APPID + "/scores?fields=score,user&limit=50", HttpMethod.GET, onScores, null);
	}
	
	private static void onLoginComplete (FBResult result)
	{
		if (FB.IsLoggedIn) {
			// The facebookBound flag in DB makes the analytics event fire only on the first
			// successful login recorded on this device.
			if(DB.getInt ("facebookBound") == 0) {
				DB.setInt ("facebookBound", 1);
				AnalyticsManager.TrackEvent (AnalyticsManager.AnalyticEvent.facebookBind, null);
			}
			listener.onFacebookResponse (new FBResponse (FBResponse.Type.LOGIN_SUCCESSFULL, null));
			refreshFriends();
		}
		isLoginProcess = false;
	}

	private static void onScores(FBResult result)
	{
		// A failed request carries an error and no scores: the saved friends stay as they are.
		if (!String.IsNullOrEmpty(result.Error))
			return;
		// The JSON keys data, score, user, id and name map onto the fields of GraphScoreResponse.
		GraphScoreResponse gsr = JsonReader.Deserialize<GraphScoreResponse>(result.Text);
		List<GraphScoreResponse.GraphScore> scores = gsr.data;
		foreach(GraphScoreResponse.GraphScore sc in scores)
		{
			// Example: with a cached list A, B and a response of B, C, the score of B is updated,
			// C is created and added, and A is removed by the loop below.
			if(setUserScore(sc.user.id, sc.score) == false)
			{
				FBFriend f = new FBFriend(sc.user.id, sc.user.name, sc.score);
				friends.Add(f);
			}
		}
		//remove nonfriends
		for(int i = friends.Count -1 ; i >= 0 ; i--) {
			bool found = false;
			FBFriend f = friends[i];
			foreach(GraphScoreResponse.GraphScore sc in scores)
			{
				if(sc.user.id == f.fuid) {
					found = true;
				}
			}
			if(found == false)
				friends.RemoveAt(i);
		}
		saveFriends ();
		DB.setFloat ("user.friends.lastUpdate", Tool.getTime ());
		listener.onFacebookResponse (new FBResponse (FBResponse.Type.SCORES_UPDATED, null));
	}


	private static void loadFriends()
	{
		if(DB.has("user.friends")) {
			string friendsString = DB.getString("user.friends", null);
			// Reads back the array that saveFriends wrote. Each entry gives fuid, name and score,
			// and score is turned into a long through its string form.
			var friendsList = JsonReader.Deserialize<object[]>(friendsString);
			friends = new List<FBFriend>();
			foreach(object f in friendsList) {
				Dictionary<string, object> friendContainer = (Dictionary<string, object>) f;
				// Rebuilding each friend repeats the cached-or-downloaded picture lookup.
				friends.Add(new FBFriend(friendContainer["fuid"].ToString(), friendContainer["name"].ToString(), Convert.ToInt64(friendContainer["score"].ToString())));
			}
			listener.onFacebookResponse (new FBResponse (FBResponse.Type.SCORES_UPDATED, null));
		} else {
			friends = new List<FBFriend> ();
		}
	}

	private static void saveFriends()
	{
		String friendsString = JsonWriter.Serialize(friends);
		DB.setString("user.friends", friendsString);
	}


	#endregion
	
	
	#region ---------- UTIL
	
	private static bool setUserScore(string fuid, long score)
	{
		foreach(FBFriend f in friends) {
			if(f.fuid == fuid) {
				f.score = score;
				return true;
			}
		}
		return false;
	}
	
	
	#endregion
}


/// <summary>
/// Matches the JSON shape of the scores response. GraphScore.score is an int and widens to long
/// when it is passed on.
/// </summary>
internal class GraphScoreResponse
{
	public class GraphScore {
		public int score;
		public GraphFriend user;
	}
	public class GraphFriend {
		public string id;
		public string name;
	}
	public List<GraphScore> data;
}
