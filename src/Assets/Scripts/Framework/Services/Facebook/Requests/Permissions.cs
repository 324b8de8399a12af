/*
 * Fetches the permission list for the signed-in user and passes the names on as a string array.
 * The request starts in the constructor; a reply with an error goes to the failure callback.
 */
using System;
using System.Collections;
using Facebook;

namespace Assets.Scripts.Framework.Services.Facebook.Requests {
  public class Permissions {
    private readonly Action _failureCallback;
    private readonly Action<string[]> _successCallback;

    public Permissions(Action<string[]> success, Action failure) {
      _successCallback = success;
      _failureCallback = failure;

      FB.API("/me/permissions", HttpMethod.GET, Callback);
    }

    private void Callback(FBResult result) {
      if (result.Error == null) {

        var perms = ReadPermissions(result);

        _successCallback(perms);

      } else {
        _failureCallback();
      }
    }

    private string[] ReadPermissions(FBResult fbResult) {
      // Takes each entry's "permission" value and ignores the rest of the entry, so the caller
      // gets every listed name whatever its grant state.
      var result = (IDictionary) global::Facebook.MiniJSON.Json.Deserialize(fbResult.Text);

      var data = (IList) result["data"];

      var perms = new string[data.Count];

      for (var i = 0; i < data.Count; i++) {
        var entry = (IDictionary) data[i];
        perms[i] = (string) entry["permission"];
      }

      return perms;
    }
  }
}
