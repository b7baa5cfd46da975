using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using SmartLocalization;

public class DatabaseInterface : MonoBehaviour {
	public int PlayerID;
	public string DeviceID;
	public string UniqueID;
	public bool PendingMessage; 
	public bool PendingChange;

	//predac= means getting some more dosh
	//gromp= setting player score
	//bartle= setting player upgrade


	public string DBMessage;

	// The game server's log on script
	public string ServerURL = "https://www.gameserver.example/php/DreamMachine.php";

	/// <summary>
	/// Set in Awake, so the last instance to wake is the one reached through this property.
	/// </summary>
	public static DatabaseInterface instance {
		get; private set;
	}
	void Awake() {
		instance = this;
	}

	public void LogOn() {
		int platformInt = SocialHandler.instance.GetPlatformNumber ();

		// Each parameter begins with &, because they are appended after "?command=LogOn".
		string uploadDataPara = "&playerID="+PlayerID.ToString();
		uploadDataPara += "&deviceID=" + DeviceID;
		uploadDataPara += "&uniqueID=" + UniqueID;
		uploadDataPara += "&GCID=" + Leaderboards.instance.GCID;
		// Names and email are URL-escaped, while numeric and ID values are appended as they are.
		uploadDataPara += "&userName=" + WWW.EscapeURL( Leaderboards.instance.LocalUserName);
		uploadDataPara += "&platform=" + platformInt.ToString();

		uploadDataPara += "&vers=" + GameMaster.instance.VersionNum.ToString();

		// Social profile fields are sent only while logged in to Facebook.
		if (Facebook.Unity.FB.IsLoggedIn) {
			uploadDataPara += "&fbID=" + SocialHandler.instance.FBUserID;
			uploadDataPara += "&fbName=" + WWW.EscapeURL(SocialHandler.instance.FBName);
			uploadDataPara += "&email=" + WWW.EscapeURL(SocialHandler.instance.FBUserEmail);
		}
		uploadDataPara += "&score=" + SaveLoad.instance.CurrentScore.ToString();
		uploadDataPara += "&upgrade=" + SaveLoad.instance.CurrentUpgrade.ToString();
		uploadDataPara += "&pred=" + SaveLoad.instance.Predicate;
		uploadDataPara += "&levels=" + SaveLoad.instance.LevelsCompleted.ToString();
		uploadDataPara += "&numGames=" + SaveLoad.instance.NumGames.ToString();
		uploadDataPara += "&numPlays=" + SaveLoad.instance.NumPlays.ToString();
		// A language code is sent only when LanguageManager exists and supports the device
		// culture.
		if (LanguageManager.Instance) {
			SmartCultureInfo currentLang = LanguageManager.Instance.GetDeviceCultureIfSupported ();
			if (currentLang != null) {			
				uploadDataPara += "&lang=" + currentLang.languageCode;
			}
		}


		string logOnURL = ServerURL + "?command=LogOn"+uploadDataPara;
		WWW www = new WWW (logOnURL);
		StartCoroutine(WaitForLogOn(www));
	}

	IEnumerator WaitForLogOn(WWW www) {
		yield return www;

		// check for errors
		if (www.error == null) {
			// Tokens that match no known prefix are ignored.
			string[] dbResponse = www.text.Split(',');
			foreach(string s in dbResponse)
			{
				ReadParam (s);
			}
		} else {
			Debug.Log ("WWW Error: " + www.error);
		}   
	}

	void ReadParam(string logParam) {
		if (logParam.StartsWith ("playerID=")) {
			// Only the text between the first and second '=' is used as the value.
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				// int.Parse throws on a non-numeric value, which ends the coroutine and skips the
				// remaining tokens.
				PlayerID = int.Parse (split[1]);

			}
			Debug.Log ("Player ID = "+PlayerID);
		} else if (logParam.StartsWith ("pred=")) {
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				SaveLoad.instance.HandlePredicate (split [1]);
			}
		} else if (logParam.StartsWith ("message=")) {
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				DBMessage = split [1];
				PendingMessage = true;
				Debug.Log ("DB: Message " + DBMessage);
			}
		} else if (logParam.StartsWith ("predac=")) {
			// Adds to the current points, while "gromp=" overwrites the score outright.
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				int amt = int.Parse (split[1]);
				SaveLoad.instance.AddPoints (amt);
				PendingChange = true;
				Debug.Log ("DB: Adding Cogs " + amt);
			}
		} else if (logParam.StartsWith ("gromp=")) {
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				int amt = int.Parse (split[1]);
				SaveLoad.instance.CurrentScore = amt;
				SaveLoad.instance.SaveGameData ();
				PendingChange = true;
				Debug.Log ("DB: Setting score " + amt);
			}
		} else if (logParam.StartsWith ("wrent=")) {
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				int v = int.Parse (split[1]);
				// Levels and upgrades only ever rise; a lower value from the server is ignored.
				if (v > SaveLoad.instance.LevelsCompleted) {
					SaveLoad.instance.LevelsCompleted = v;
					SaveLoad.instance.SaveGameData ();
					PendingChange = true;
					Debug.Log ("DB: Unlocking levels " + v);
				}
			}
		} else if (logParam.StartsWith ("bartle=")) {
			string[] split = logParam.Split('=');
			if (split.Length > 1) {
				int v = int.Parse (split[1]);
				if (v > SaveLoad.instance.CurrentUpgrade) {
					SaveLoad.instance.CurrentUpgrade = v;
					SaveLoad.instance.SaveGameData ();
					PendingChange = true;
					Debug.Log ("DB: Upgrade level to " + v);
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		UniqueID = PlayerPrefs.GetString("UniqueID",string.Empty);
		// Missing means first run, so a new GUID is stored and saved to keep the same ID across
		// sessions.
		if (UniqueID == string.Empty)
		{
			UniqueID = System.Guid.NewGuid().ToString();
			PlayerPrefs.SetString("UniqueID", UniqueID);
			PlayerPrefs.Save();
		}

		InitPlayerInfo ();
	}
		
	void InitPlayerInfo() {
		DeviceID = SystemInfo.deviceUniqueIdentifier;
	}
}
