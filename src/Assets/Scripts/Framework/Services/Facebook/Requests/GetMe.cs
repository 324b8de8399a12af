/*
 * Requests the signed-in user's profile and hands back an FBUser built from its id and name. The
 * request starts in the constructor, and the SDK's answer goes to either the success or the
 * failure callback.
 */
using System;
using System.Collections;
using Facebook;

namespace Assets.Scripts.Framework.Services.Facebook.Requests {
  internal class GetMe {
    private readonly Action _failureCallback;
    private readonly Action<FBUser> _successCallback;

    public GetMe(Action<FBUser> success, Action failure) {
      _successCallback = success;
      _failureCallback = failure;

      FB.API("/me", HttpMethod.GET, Callback);
    }

    private void Callback(FBResult fbResult) {
      if (fbResult.Error == null) {
        var result = (IDictionary) global::Facebook.MiniJSON.Json.Deserialize(fbResult.Text);

        // Casts assume both fields are strings; any other shape throws here instead of calling the
        // failure callback.
        var aUser = new FBUser {Id = (string) result["id"], Name = (string) result["name"]};

        _successCallback(aUser);
        
      } else {
        _failureCallback();
      }
    }
  }
}
