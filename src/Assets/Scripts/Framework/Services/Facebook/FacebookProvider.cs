/*
 * Wraps the Facebook SDK for sign-in, permission checks, loading the user and friends, and event
 * dispatch, and carries the score and picture helpers. Startup runs as a chain of callbacks:
 * FB.Init, then a check for an existing session or an automatic login, then a permission check,
 * then loading self, then loading friends. LOGGED_IN fires only at the end of that chain, so
 * listeners can rely on GetMe and GetFriends being filled when it arrives. Listeners are kept in
 * lists per event and run on snapshots of those lists.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Picture;
using Assets.Scripts.Framework.Services.Facebook.Extensions.Score;
using Assets.Scripts.Framework.Services.Facebook.Requests;
using UnityEngine;
using Application = UnityEngine.Application;

namespace Assets.Scripts.Framework.Services.Facebook {
  public class FacebookProvider : Provider, Facebook, FacebookScores, FacebookPictures {
    /// <summary>
    /// Split on commas by HasEveryPermission; each of the three entries must be granted or the
    /// login is started again.
    /// </summary>
    private const string SCOPE = "user_friends,user_games_activity,publish_actions";
    /// <summary>
    /// Persisted flag that records whether the player chose to link the account, used to decide on
    /// an automatic login at startup.
    /// </summary>
    private const string FACEBOOK_BOUND_KEY = "facebookBound";

    /// <summary>
    /// Null until the GetFriends request succeeds; GetFriend and GetFriends read it without checks.
    /// </summary>
    private FBUser[] _friends;

    private readonly Dictionary<FacebookEvent, List<Action>> _listeners = new Dictionary<FacebookEvent, List<Action>>();
    private FBUser _self;

    public FacebookProvider() {
      fbScore = new ScoreImplementation();
      fbPicture = new PictureImplementation();
    }

    public ScoreImplementation fbScore { get; set; }
    public PictureImplementation fbPicture { get; set; }

    public void Awake() {
      FB.Init(OnInitComplete);
    }

    public void Start() {
    }

    public void Destroy() {
    }

    public void Login(Action success, Action failure) {
      new Login(SCOPE, delegate {
        // remember that we're logged in for later
        ServiceLocator.GetDB().SetBool(FACEBOOK_BOUND_KEY, true, false);

        // Sends a fresh login through the permission check again, so a login that lacks a scope
        // leads to another login prompt.
        OnLoginCompleted();
        success();
      }, failure);
    }

    public void Logout(Action success, Action failure) {
      // The failure callback is never called; logout always reports success.
      FB.Logout();

      ServiceLocator.GetDB().SetBool(FACEBOOK_BOUND_KEY, false, false);

      TriggerListeners(FacebookEvent.LOGGED_OUT);
      success();
    }

    public bool IsLoggedIn() {
      return FB.IsLoggedIn;
    }

    public FBUser GetMe() {
      return _self;
    }

    public void UpdateFBScore() {
      TriggerListeners(FacebookEvent.SCORE_UPDATE);
    }

    public FBUser GetFriend(string id) {
      // Linear search by id, returning null when no friend matches.
      for (var i = 0; i < _friends.Length; i++) {
        if (_friends[i].Id == id) {
          return _friends[i];
        }
      }

      return null;
    }

    public FBUser[] GetFriends() {
      return _friends;
    }


    public void AddListener(FacebookEvent anEvent, Action listener) {
      if (!_listeners.ContainsKey(anEvent)) {
        // No duplicate check, so a listener added twice runs twice per event; RemoveListener takes
        // out one copy per call.
        _listeners.Add(anEvent, new List<Action>());
      }

      _listeners[anEvent].Add(listener);
    }

    public void RemoveListener(FacebookEvent anEvent, Action listener) {
      if (_listeners.ContainsKey(anEvent) && _listeners[anEvent].Contains(listener)) {
        _listeners[anEvent].Remove(listener);
      }
    }

    private void TriggerListeners(FacebookEvent anEvent) {
      if (!_listeners.ContainsKey(anEvent)) {
        return;
      }

      // first, create a queue of the listeners we want to trigger (a queue to avoid modified list exceptions)
      var queue = new List<Action>();
      // Because the snapshot is taken first, a listener removed during dispatch still runs this
      // round and one added during dispatch does not.
      queue.AddRange(_listeners[anEvent]);

      // go through the queue, which now contains every listener
      // we do this to avoid modified list exceptions -- when creating a lazy load manager from the game playing state, it caused an exception to be thrown
      for (var i = 0; i < queue.Count; i++) {
        queue[i]();
      }
    }

    private void OnInitComplete() {
      // An existing session skips the login and goes straight to the permission check and loading.
      if (!IsLoggedIn()) {
        // if we WERE logged in originally, this should just happen automatically, so logic wouldn't get triggered down here

        // for user experience, only call login if we're connected to internet
        if (ServiceLocator.GetDB().GetBool(FACEBOOK_BOUND_KEY) && Application.internetReachability != NetworkReachability.NotReachable) {
          Login(delegate { }, OnError);
        }

      } else {
        OnLoginCompleted();
      }
    }

    private void OnLoginCompleted() {
      CheckUserPermissions();
    }

    private void LoadSelf() {
      new GetMe(OnSelfRetrieved, OnError);
    }

    private void OnSelfRetrieved(FBUser self) {
      _self = self;
      LoadFriends();
    }

    private void LoadFriends() {
      new GetFriends(OnFriendsCompleted, OnError);
    }

    private static void OnError() {
      Debug.LogError("There was an error in Facebook Provider.");
    }

    private void OnFriendsCompleted(FBUser[] friends) {
      _friends = friends;
      // Friends are loaded after self, so by now both GetMe and GetFriends return data.
      TriggerListeners(FacebookEvent.LOGGED_IN);
    }

    private void CheckUserPermissions() {
      new Permissions(delegate(string[] userPermissions) {
        if (!HasEveryPermission(userPermissions)) {
          Debug.Log("User does NOT have every permission, logging in again!");

          Login(delegate { }, OnError);
        } else {
          Debug.Log("User HAS every permission needed, Loading 'self'");

          LoadSelf();
        }
      }, OnError);
    }

    private static bool HasEveryPermission(string[] userPermissions) {
      // Example: granted permissions user_friends and publish_actions lack user_games_activity, so
      // the result is false.
      var res = true;

      var scopeTokens = SCOPE.Split(',');

      for (var i = 0; i < scopeTokens.Length; i++) {
        if (!ArrayContains(userPermissions, scopeTokens[i])) {
          res = false;
          break;
        }
      }

      return res;
    }

    private static bool ArrayContains(IList<string> userPermissions, string s) {
      for (var i = 0; i < userPermissions.Count; i++) {
        if (userPermissions[i] == s) {
          return true;
        }
      }

      return false;
    }
  }
}
