/*
 * Wraps the Facebook SDK for the game. Awake initializes or reactivates the SDK. Login raises an
 * input-blocking shield and asks for read permissions. AuthCallback handles the answer: it records
 * the user id, fetches profile fields and tracks analytics events. Login stores the caller's
 * completion and error delegates for the later steps. onError fires from AuthCallback when login
 * fails. onComplete fires only from doFacebookCallback, which also clears the connection flags,
 * hides the shield and pays the one-time connect bonus. share posts a link and only logs the
 * outcome.
 */
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;
using com.velvovik.solitaire.data.state;
using QuameVio.PandaPop.GS2;
using System;
using com.velvovik.soliatire;

namespace com.velvovik.solitaire {

  public class FacebookConnect : MonoBehaviour {

    /// <summary>
    /// Each Login call replaces any earlier delegate, and the delegate may be null, so every
    /// invocation checks for null first.
    /// </summary>
    private facebookComplete            onComplete;
    private facebookError               onError;

    /// <summary>
    /// doFacebookConnecting is true from Login until doFacebookCallback clears it.
    /// doFacebookConnected is set true in AuthCallback only when the SDK reports a logged-in user.
    /// </summary>
    public  bool   doFacebookConnecting;
    public  bool   doFacebookConnected;
    public  bool   coinBonusGiven;

    private void Awake() {

      Debug.Log("Facebook Connect: Awake");

      // When the SDK is already initialized, Init is skipped and only an app activation is
      // reported.
      if(!FB.IsInitialized) {
	   	   FB.Init(InitCallback, OnHideUnity);
      } else {
        FB.ActivateApp();       
      }
    }

    private void InitCallback () {

      Debug.Log("Facebook Connect: InitCallback: "+FB.IsInitialized);

      if(FB.IsInitialized) {

        FB.ActivateApp();

        if(isLoggedIn) {
          Debug.Log("FB: Logged in: "+AccessToken.CurrentAccessToken.UserId);
        } else {
          Debug.Log("FB: Logged out");
        }
        
      } else {
        Debug.Log("Failed to Initialize the Facebook SDK");
      } 
    }

    private void OnHideUnity (bool isGameShown) {
      // The SDK calls this when its UI covers or uncovers the game. A timeScale of 0 freezes
      // time-scaled updates and animations until it is set back to 1.
      if (!isGameShown) {
          Time.timeScale = 0;
      } else {
          Time.timeScale = 1;
      }
    }

    public  bool  isLoggedIn        { get { return FB.IsLoggedIn;}}

    public void Login(facebookComplete complete=null,facebookError error=null) {

      // The shield stays active until doFacebookCallback hides it, and that includes a failed or
      // cancelled login.
      MainGame.instance.adShield.SetActive(true);

      doFacebookConnecting =  true;
      doFacebookConnected =   false;

      onComplete =            complete;
      onError =               error;

      Debug.Log("Facebook Connect: Login");

      var perms = new List<string>(){"public_profile", "email", "user_friends"};
      // The login result arrives later in AuthCallback. The start event below is tracked right
      // away, before the user answers.
      FB.LogInWithReadPermissions(perms, AuthCallback);

      var eventData = new Dictionary<string, object> {
        {"social_ref", "ConnectToFacebookSettings"},
        {"event_unix_tm", DataUtils.ToEpochSeconds(DateTime.UtcNow)},
        {"round_id", UserState.gamesPlayed}
      };

      SolitaireClient.instance.TrackEvent("SOCIAL_CONNECT_START", eventData);

    }

    private void AuthCallback(ILoginResult result) {

      Debug.Log("Facebook AuthCallback");

      if (FB.IsLoggedIn) {

        AccessToken aToken = AccessToken.CurrentAccessToken;
        Debug.Log("Connected: "+aToken.UserId);

        doFacebookConnected = true;

        SolitaireClient.instance.SetSocialConnect(aToken.UserId);

        // The profile fetch is a separate request. SOCIAL_CONNECT and the analytics id are sent
        // only if it returns without an error.
        FB.API("/me?fields=email,name,gender", HttpMethod.GET, delegate(IGraphResult graphResult) {

          if (!string.IsNullOrEmpty(graphResult.Error)) {
            Debug.Log("could not get email address");
            return;
          }

          string email =    string.Empty;
          string name =     string.Empty;
          string gender =   string.Empty;

          // A missing key leaves the field as an empty string. A value that is not a string
          // becomes null through the as cast.
          if(graphResult.ResultDictionary.ContainsKey("email"))       email=graphResult.ResultDictionary["email"] as string;
          Debug.Log(email);
          if(graphResult.ResultDictionary.ContainsKey("name"))        name=graphResult.ResultDictionary["name"] as string;
          Debug.Log(name);
          if(graphResult.ResultDictionary.ContainsKey("gender"))      gender=graphResult.ResultDictionary["gender"] as string;
          Debug.Log(gender);

          Dictionary<string, object> options = new Dictionary<string, object>();

          options["user_email"] =     email;
          options["user_name"] =      name;
          options["user_gender"] =    gender;
          options["social_ref"] =     "ConnectToFacebookSettings";
          options["facebook_id"] =     aToken.UserId;
          options["network_id"] =     "facebook";
          options["event_unix_tm"] = DataUtils.ToEpochSeconds(DateTime.UtcNow);

          SolitaireClient.instance.TrackEvent("SOCIAL_CONNECT",options);

          GameAnalyticsSDK.GameAnalytics.SetFacebookId(aToken.UserId);

          Debug.Log(email);
        });

      } else {

        Debug.Log("User cancelled login");

        // This path never calls onComplete, which fires only from doFacebookCallback.
        if(onError!=null)    onError();
      }

      // This runs on both branches and may run before the profile request above has returned.
      MainGame.instance.gameBoard.settingsPanel.BindUI();
    }

    public void doFacebookCallback() {

      doFacebookConnecting =  false;
      doFacebookConnected =   false;

      MainGame.instance.adShield.SetActive(false);

      // The persisted flag makes the bonus one-time. Every later connect only resets the flags,
      // hides the shield and fires onComplete.
      if(!UserState.hasConnectedToFacebook) {

        UserState.hasConnectedToFacebook = true;

        coinBonusGiven = true;

        MainGame.instance.gameBoard.showCoinGain(CoinRewardsConfig.facebookConnectBonus);

        var data = new Dictionary<string,object>();

        data["event_unix_tm"] =     DataUtils.ToEpochSeconds(DateTime.UtcNow);
        data["item_id"] =           "fb_connect";
        data["amount"] =            CoinRewardsConfig.facebookConnectBonus;
        data["hc_bal"] =            UserState.coins;
        data["round_id"] =          UserState.gamesPlayed;
        data["currency_cd"] =       "coins";
        data["completion"] =        "success";
        
        SolitaireClient.instance.TrackEvent("GAME_BONUS", data);

      }
      if(onComplete!=null)    onComplete();
    }

    public void share() {

      FB.ShareLink(
        new System.Uri("https://developers.facebook.com/"),
        string.Empty,
        string.Empty,
        null,
        ShareCallback
      );
    }

    private void ShareCallback (IShareResult result) {
      // Cancellation and errors share one branch. A success with no post id is logged separately.
      if (result.Cancelled || !string.IsNullOrEmpty(result.Error)) {
        Debug.Log("ShareLink Error: " + result.Error);
      } else if (!string.IsNullOrEmpty(result.PostId)) {
        Debug.Log(result.PostId);
      } else {
        Debug.Log("ShareLink success!");
      }
    }

    public delegate void    facebookComplete();
    public delegate void    facebookError();
  }
}
