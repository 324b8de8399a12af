/*
 * Fetches the user's friend list in one request and turns the JSON "data" array into FBUser
 * records. The request starts in the constructor, and exactly one of the two callbacks runs when
 * the SDK answers.
 */
using System;
using System.Collections;
using Facebook;

namespace Assets.Scripts.Framework.Services.Facebook.Requests {
  internal class GetFriends {
    private readonly Action _failureCallback;
    private readonly Action<FBUser[]> _successCallback;

    public GetFriends(Action<FBUser[]> success, Action failure) {
      _successCallback = success;
      _failureCallback = failure;

      FB.API("me/friends", HttpMethod.GET, Callback);
    }

    private void Callback(FBResult fbResult) {
      if (fbResult.Error == null) {
        // Parsing has no try block, so a reply without a "data" list or with other value types
        // throws rather than reaching the failure callback.
        var result = (IDictionary) global::Facebook.MiniJSON.Json.Deserialize(fbResult.Text);

        var data = (IList) result["data"];

        var friends = new FBUser[data.Count];

        for (var i = 0; i < data.Count; i++) {
          var entry = (IDictionary) data[i];
          // Only the id and name fields are read from each entry.
          friends[i] = new FBUser {Id = (string) entry["id"], Name = (string) entry["name"]};
        }

        _successCallback(friends);

      } else {
        _failureCallback();
      }
    }
  }
}
