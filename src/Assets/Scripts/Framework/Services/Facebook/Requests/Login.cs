/*
 * Starts an SDK login for the given comma-separated scope as soon as it is built and reports the
 * outcome through one of two callbacks.
 */
using System;
using Facebook;
using UnityEngine;

namespace Assets.Scripts.Framework.Services.Facebook.Requests {
  public class Login {
    private readonly Action _failureCallback;
    private readonly Action _successCallback;

    public Login(string scope, Action success, Action failure) {
      _successCallback = success;
      _failureCallback = failure;

      FB.Login(scope, AuthCallback);
    }

    private void AuthCallback(FBResult result) {
      // A reply with no error still counts as failure when the SDK reports that no one is logged
      // in afterwards.
      if (result.Error == null && FB.IsLoggedIn) {

        _successCallback();
        
      } else {
        _failureCallback();
      }
    }
  }
}
