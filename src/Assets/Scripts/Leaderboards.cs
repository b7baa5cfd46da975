/*
 * Sends Unity's Social calls to the Google Play Games platform and offers score, achievement and
 * UI calls through a static instance. Awake sets the instance, restores the cached user name and
 * id from PlayerPrefs, fills the id list and activates the platform. Start then requests sign-in.
 * A successful sign-in loads achievements and writes any non-empty name and id back to
 * PlayerPrefs.
 */
using System.Collections.Generic;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

public class Leaderboards : MonoBehaviour {
    /// <summary>
    /// Set in each Awake, so the last instance to wake replaces any earlier one.
    /// </summary>
    public static Leaderboards instance {get;private set;}

    public string LocalUserName = string.Empty;
    public string GCID = string.Empty;

    string LeaderboardName;
    /// <summary>
    /// Indexed by AchievementIDs ordinal, so entries must stay in enum order; for example, Chapter1
    /// is index 2.
    /// </summary>
    List<string> AchievementNames;

    static System.Action<bool> tc;

    public enum AchievementIDs {
        SpeedUpgrade, ShieldUpgrade, Chapter1, Chapter2, Chapter3, Chapter4
    }

    void SetupNames() {
        AchievementNames = new List<string> ();
        LeaderboardName = "YOUR_LEADERBOARD_ID";
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_1");
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_2");
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_3");
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_4");
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_5");
        AchievementNames.Add("YOUR_ACHIEVEMENT_ID_6");
    }

    public void ShowLeaderboards () {
        Social.ShowLeaderboardUI ();
    }

    public void ShowAchievements () {
		Social.ShowAchievementsUI ();
	}

    public void SubmitScore (int score) {
        Social.ReportScore (score, LeaderboardName, (bool success) => {
            Debug.Log(success ? "Reported score successfully" : "Failed to report score");
        });
    }

    public void CompletedAchievement (AchievementIDs achievement) {
        int achieveIndex = (int)achievement;
        // An ordinal beyond the list is ignored, and nothing is reported unless the player is
        // signed in. The achievement is reported as 100 percent complete.
        if (achieveIndex < AchievementNames.Count) {
            string achievementKey = AchievementNames[achieveIndex];
            if (Social.localUser.authenticated) {
                Debug.Log("Achievement Completed: " + achievementKey);
                Social.ReportProgress(achievementKey, 100.0f, HandleAchievement);
            }
        }
    }

    void HandleAchievement (bool success) {
        Debug.Log("Handled Achievement " + success);
    }

	void Awake()
	{
        instance = this;

        LocalUserName = PlayerPrefs.GetString("LocalUserName", string.Empty);
        GCID = PlayerPrefs.GetString("GCID", string.Empty);
        SetupNames ();
		// Activation makes Play Games the active Social platform, which AuthenticatePlayer then
		// uses from Start.
		PlayGamesPlatform.Activate ();
	}

    void Start() {
        AuthenticatePlayer ();
    }

    void AuthenticatePlayer () {
        Social.localUser.Authenticate (ProcessAuthentication);
    }

    void ProcessAuthentication (bool success) {
        if (success) {
            Debug.Log("Authenticated, checking achievements");
            // Request loaded Achievements and process them with the ProcessLoadedAchievements Function
            Social.LoadAchievements (ProcessLoadedAchievements);

            // Null or empty values are skipped so a blank result does not overwrite the cached
            // name or id.
            string gUsr = Social.localUser.userName;
            if (gUsr != null && gUsr != string.Empty) {
                LocalUserName = gUsr;
                PlayerPrefs.SetString("LocalUserName", LocalUserName);
            }

            string gID = Social.localUser.id;
            if (gID != null && gID != string.Empty) {
                GCID = gID;
                PlayerPrefs.SetString("GCID", GCID);
            }

            PlayerPrefs.Save();

            Debug.Log("GCUsername " + LocalUserName + " GCUserID " + GCID);
        }
        else {
            Debug.Log("Failed to authenticate");
        }
    }

    void ProcessLoadedAchievements (IAchievement[] achievements) { 
        if (achievements.Length == 0) {
            Debug.Log("Error: no achievements found"); 
        } else {
            Debug.Log("Got " + achievements.Length.ToString() + " achievements"); 
        }
    }
}
