using Facebook.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

/*! \class SocialHandler is a singleton class that handles the interface between facebook/twitter

	Main Facebook and Twitter interface for the application.

*/
public class SocialHandler : MonoBehaviour
{
	const string TWITTER_ADDRESS = "http://twitter.com/intent/tweet";
	public static SocialHandler instance { get; private set; }					/// static instance of the class

	private bool TwitterShareCheck ;			/// Status of whether checking on the status of the twitter post
	public string FBUserID = "0";				/// The identifying user ID
	public string FBUserEmail = string.Empty ;	/// The facebook email for this user
	public string FBName = string.Empty ;		/// The facebook name for this user

	void Awake()
	{
		instance = this;
	}

	
	/// share a message and score to Twitter
	public void TwitterShare(string message)
	{
		TwitterPost.ShareOnTwitter(message);												/// Note the share has no callback confirmation
		TwitterShareCheck = true;
	}

	/// Poll the status of the twitter post
	void Update()
	{
		if(TwitterShareCheck)
		{
			TwitterPost.TwitterReturn ShareResult = TwitterPost.DidShare();
			if(ShareResult == TwitterPost.TwitterReturn.Successful)
			{
				Debug.Log("Twitter post successful!");
				if(GameMaster.instance)
				{
					GameMaster.instance.AwardForPosting();
				}
				TwitterShareCheck = false;
			}
			else if(ShareResult == TwitterPost.TwitterReturn.Cancelled)
			{
				Debug.Log("Twitter post cancelled");
				TwitterShareCheck = false;
			}
		}
	}
			

	// Methods for FB sharing

	///Share a message and score to Facebook
	public void FacebookShare(string message)
	{
		string DisplayLink = "http://play.google.com/store/apps/details?id=com.zalravel.DreamMachineAndroid";
		FB.ShareLink(new System.Uri(DisplayLink), "Dream Machine", message, null, ShareCallback);
	}

	///Login or Logout from Facebook
	public void FacebookLogin()
	{
		if (FB.IsLoggedIn)
		{
			FB.LogOut();
		} 
		else
		{
			var perms = new List<string>(){"public_profile", "email","user_friends"};
			FB.LogInWithReadPermissions(perms, AuthCallback);
		}
	}

	/// Are we logged into FB?
	public bool IsFBLoggedIn()
	{
		return FB.IsLoggedIn;
	}
			

	// Callbacks

	///authentication complete callback from FB
	void AuthCallback(ILoginResult result) 
	{
		if (FB.IsLoggedIn)
		{
			AccessToken token = AccessToken.CurrentAccessToken;
			FBUserID = token.UserId;										/// Get the users unique identifer and other information
			// Request for email address
			FB.API("/me?fields=email", HttpMethod.GET, 
			       delegate(IGraphResult graphResult)
			       {
					if (!String.IsNullOrEmpty( graphResult.Error ))
					{
						Debug.Log("could not get email address");
					}
					else
					{
						// Get our the email address, if the user has granted it
						object email;
						if (graphResult.ResultDictionary.TryGetValue("email", out email))
							FBUserEmail = email as string ;
						Debug.Log("FB Email " + FBUserEmail);
					}
				}
			);

			// request for name
			FB.API("/me?fields=name", HttpMethod.GET, 
				delegate(IGraphResult graphResult)
				{
					if (!String.IsNullOrEmpty( graphResult.Error ))
					{
						Debug.Log("could not get email address");
					}
					else
					{
						// Get our the name
						FBName = graphResult.ResultDictionary["name"] as string ;
						Debug.Log("FB name " + FBName);
					}
				}
			);
		}
		else 
		{
			Debug.Log("User cancelled login");
		}
	}

	/// Share callback from FB
	void ShareCallback(IShareResult result) 
	{
		if (result.Cancelled || !String.IsNullOrEmpty(result.Error)) 
		{
			Debug.Log("ShareLink Error: " + result.Error);
		} 
		else if (!String.IsNullOrEmpty(result.PostId)) 
		{
			// Print post identifier of the shared content
			Debug.Log(result.PostId);
			// Award the foxus component
			if(GameMaster.instance)
			{
				GameMaster.instance.AwardForPosting();
			}
		} 
		else 
		{
			// Share succeeded without postID
			Debug.Log("ShareLink success!");
			// Award the foxus component
			if(GameMaster.instance)
			{
				GameMaster.instance.AwardForPosting();
			}
		}
	}

	private void FBInit()
	{
		if (!FB.IsInitialized) 
		{
			Debug.Log("FB init called");
			// Initialize the Facebook SDK
			FB.Init(InitCallback, OnHideUnity, null);
		} 
		else 
		{
			// Already initialized, signal an app activation App Event
			FB.ActivateApp();
		}
	}

	private void InitCallback()
	{
		if (FB.IsInitialized) 
		{
			// Signal an app activation App Event
			FB.ActivateApp();
			AuthCallback(null);
		} 
		else 
		{
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown)
	{
		if (!isGameShown)
		{
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		}
		else
		{
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}


	public void Initialise()
	{
		FBInit();
	}

	public void GotoGDFacebook()
	{
		Debug.Log("Open Facebook page");
		Application.OpenURL("http://m.facebook.com/ZalraVel");		// Mobile Version only URL
	}
	
	public void GotoGDTwitter()
	{
		Debug.Log("Open Twitter page");
		Application.OpenURL("http://m.twitter.com/ZalraVel");
	}
	
	public void RateTheGame()
	{
		Application.OpenURL("market://details?id=com.zalravel.DreamMachineAndroid");
	}

	public void SendReportEmail()
	{
		Debug.Log("Send Report Email");
		// Append all of the relevant information we have collected
		string EventBody = SmartLocalization.LanguageManager.Instance.GetTextValue("EMAIL.SUPPORT1") + "\n\n";		// Add text for support

		// Tutorial + User information
		EventBody += SmartLocalization.LanguageManager.Instance.GetTextValue("EMAIL.SUPPORT2") + "\n\n";
		EventBody += "Format:" + GetPlatformNumber() + "\n";

		// Version of the game
		EventBody += "Version:" + GameMaster.instance.VersionNum + "\n";

		// Unique Device registered with server
		EventBody += "UID:" + DatabaseInterface.instance.UniqueID + "," + DatabaseInterface.instance.DeviceID +"\n";

		EventBody += "PlayerID:" + DatabaseInterface.instance.PlayerID + "\n\n";

		// Closing Line
		EventBody += SmartLocalization.LanguageManager.Instance.GetTextValue("EMAIL.SUPPORT3") + "\n\n";

		string email = "support@dreammachine.example";
		string emailSubject = MyEscapeURL("Dream Machine - Issue Report");
		string EscapeBody = MyEscapeURL(EventBody);

		Application.OpenURL("mailto:"+email+"?subject=" + emailSubject + "&body=" + EscapeBody);
	}
	 


	public int GetPlatformNumber()
	{
		#if UNITY_ANDROID
		return (1);
		#elif UNITY_IPHONE
		return (2);
		#elif UNITY_MAC
		return (3);
		#elif UNITY_WIN
		return (4);
		#else
		return (0);
		#endif
	}

	private string MyEscapeURL(string url)
	{
		return WWW.EscapeURL(url).Replace("+","%20");
	}
}
