using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;


/// <summary>
/// Singleton for progress and audio settings. Level data is stored in PlayerPrefs under each
/// level's name, so renaming an entry in GameMaster.SavableLevels loses its stored time.
/// </summary>
public class SaveLoad : MonoBehaviour 
{
	public static SaveLoad instance { get; private set; }
	public bool ResetScoreDebug = false;							// Debug to reset the scores
	public List<float> BestTimes = new List<float > ();				// Best times chart

	private int NumSavableLevels = 0;
	
	public int CurrentScore ;
	public int CurrentUpgrade ;

	public AudioMixer MasterMixer;

	public int LevelsCompleted;
	public string Predicate;

	public int NumGames;		// The number of games played
	public int NumPlays;		// the number of tiems a play attempt is made

	void Awake()
	{
		// The last instance to run Awake wins. Any later SaveLoad replaces this reference.
		instance = this;
		CurrentUpgrade = 0;
		CurrentScore = 0;
		Predicate = "decal";
	}


	// Public Methods
	public void SetSFXVolume(float value)
	{
		MasterMixer.SetFloat("SFXVol", value);
	}
	
	public void SetMusicVolume(float value)
	{
		MasterMixer.SetFloat("MusicVol", value);
	}
	
	public float GetSFXVolume()
	{
		float Value = 0.0f;
		MasterMixer.GetFloat("SFXVol",out Value);
		return Value;
	}
	
	public float GetMusicVolume()
	{
		float Value = 0.0f;
		MasterMixer.GetFloat("MusicVol",out Value);
		return Value;
	}



	// Load and Save Level Data
	public void LoadGameData()
	{
		// Check Saved Levels from Gamemaster
		GameMaster.LevelInfo[] Levels = GameMaster.instance.SavableLevels;						// Get the number of savable levels
		// Returning here leaves BestTimes untouched, so lookups still see whatever it held before.
		if(Levels.Length == 0)
		{
			Debug.LogWarning("Level count is zero, not loading level data");
			return;
		}

		// Load from playerPrefs for each savable level
		BestTimes.Clear();
		// BestTimes[i] belongs to SavableLevels[i], and SaveGameData refuses to write when the
		// counts differ. A missing key loads as 0, which means "no time yet".
		for(int i=0;i<Levels.Length;i++)
		{
			string PrefName = Levels[i].Name + "_Time";
			BestTimes.Add( PlayerPrefs.GetFloat(PrefName,0.0f) );
		}

		NumGames = PlayerPrefs.GetInt("NumGames",0);
		NumPlays = PlayerPrefs.GetInt("NumPlays",0);
		
		CurrentScore = PlayerPrefs.GetInt("PlayerScore",0);
		// A score of zero or less is never submitted.
		if(CurrentScore > 0)
		{
			Leaderboards.instance.SubmitScore(CurrentScore);
		}

		LevelsCompleted = PlayerPrefs.GetInt("LevelsCompleted",0);

		if(GameMaster.instance)
		{
			CurrentUpgrade = GameMaster.instance.GetCurrentUpgradeLevel();		// Get the current Upgrade level
		}

		Debug.Log("Loaded Level Data - Score:"+CurrentScore +" UpgradeLevel:"+CurrentUpgrade +" LevelsCompleted:"+LevelsCompleted);
		// Material level is refreshed before achievements are checked, in the same order as
		// AddPoints and SaveGameData.
		UpdatedPoints();			// this will refresh the GameMaster MaterialsLevel
		ApplyAchievements();
	}

	public void StartedGame()
	{
		NumGames ++;
		PlayerPrefs.SetInt("NumGames",NumGames);
	}

	public void StartedPlay()
	{
		NumPlays ++;
		PlayerPrefs.SetInt("NumPlays",NumPlays);
	}



	/// <summary>
	/// Returns the previous best time for the level, or 0 if none was stored or the index is out of
	/// range. LevelsCompleted only grows: finishing index 4 makes it at least 5.
	/// </summary>
	public float SaveLevelTime(float levelCompleteTime,int saveIndex)
	{	
		if(saveIndex >= BestTimes.Count)
		{
			Debug.LogWarning("Invalid level Index for saving the time");
			return 0.0f;								// Invalid save index
		}

		int SaveCompleteIndex = saveIndex +1;
		
		// The raised LevelsCompleted reaches PlayerPrefs only through SaveGameData, which runs
		// below only on a new best time.
		if(SaveCompleteIndex > LevelsCompleted)
		{
			// Save a new Level completed
			LevelsCompleted = SaveCompleteIndex;
		}
		Debug.Log("Save level complete index: " + LevelsCompleted);

		float lastTime = BestTimes[saveIndex];			// store the last time result

		// 0 is the "no time" marker, so the first completion always counts as a best.
		if(levelCompleteTime < BestTimes[saveIndex] || BestTimes[saveIndex] == 0.0f)
		{
			BestTimes[saveIndex] = levelCompleteTime;
			SaveGameData();
		}
		return lastTime;
	}

	public void AddPoints(int points)
	{
		CurrentScore += points;								// Append the extra points onto the total
		// Written but not flushed. Only SaveGameData calls PlayerPrefs.Save.
		PlayerPrefs.SetInt("PlayerScore",CurrentScore);

		// GameMaster.instance is read without a check here, so it must exist before points are
		// added.
		CurrentUpgrade = GameMaster.instance.GetCurrentUpgradeLevel();		// Get the current Upgrade level
		if(CurrentScore > 0)
		{
			Leaderboards.instance.SubmitScore(CurrentScore);
		}

		UpdatedPoints();			// this will refresh the GameMaster MaterialsLevel
		ApplyAchievements();
	}

	public void HandlePredicate(string predicate) 
	{
		if(predicate != Predicate) DecodePredicate(1);
	}

	/// <summary>
	/// Uses the same bounds rule as SaveLevelTime. 0 means no recorded time.
	/// </summary>
	public float GetBestLevelTime(int saveIndex)
	{
		if(saveIndex >= BestTimes.Count)
		{
			Debug.LogWarning("Invalid level Index for saving the time");
			return 0.0f;									// Invalid save index
		}
		return BestTimes[saveIndex];
	}

	public void SaveGameData()
	{
		// Save the new Times along with Score and Levels completed
		GameMaster.LevelInfo[] Levels = GameMaster.instance.SavableLevels;	// Get the number of levels

		if(Levels.Length == 0)
		{
			Debug.LogWarning("Level count is zero, not saving level data");
			return;
		}

		// Check Best Times Count matches the Levels
		if(BestTimes.Count != Levels.Length)
		{
			Debug.LogWarning("Number of Best Times doesn't match the level data");
			return;
		}

		// Save to playerPrefs for each savable level
		for(int i=0;i<Levels.Length;i++)
		{
			string PrefName = Levels[i].Name + "_Time";
			PlayerPrefs.SetFloat(PrefName,BestTimes[i]);
		}

		// Save Score
		PlayerPrefs.SetInt("PlayerScore",CurrentScore);
		PlayerPrefs.SetInt("LevelsCompleted",LevelsCompleted);

		Debug.Log("Saved Level Data");
		// Flushes every pending PlayerPrefs write, including the NumGames and NumPlays counters.
		PlayerPrefs.Save();

		if(CurrentScore > 0)
		{
			Leaderboards.instance.SubmitScore(CurrentScore);
		}

		UpdatedPoints();			// this will refresh the GameMaster MaterialsLevel
		ApplyAchievements();
	}

	// Private Methods

	private void DecodePredicate(int i) 
	{
		int Decoder = CurrentScore;
		Decoder &= ~CurrentUpgrade;
		Decoder += LevelsCompleted;
		if(i > 0) DecodePredicate( i ++);
	}



	// Player Prefs (Local device)

	public void LoadPlayerData()
	{
		// Audio levels
		SetSFXVolume(PlayerPrefs.GetFloat("SFXVolume",0.0f));
		// Volumes are stored as raw mixer parameter values, mirroring SavePlayerData.
		SetMusicVolume(PlayerPrefs.GetFloat("MusicVolume",0.0f));
	}


	// Save Player Data
	public void SavePlayerData()
	{
		// Sound levels
		PlayerPrefs.SetFloat("SFXVolume",GetSFXVolume());
		PlayerPrefs.SetFloat("MusicVolume",GetMusicVolume());
	}
	
	// Private Methods

	private void ApplyAchievements()
	{
		GameMaster Game = GameMaster.instance;
		Leaderboards Boards = Leaderboards.instance;
		
		// Unity's bool test on these objects also treats destroyed ones as missing.
		if(Game && Boards)
		{
			// Upgrades
			if(Game.HasUpgradeType(GameMaster.UpgradeType.kUpgradeSpeed))
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.SpeedUpgrade);
			}

			if(Game.HasUpgradeType(GameMaster.UpgradeType.kUpgradeShield))
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.ShieldUpgrade);
			}
			
			// Chapters Complete
			if(LevelsCompleted >= 5)
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.Chapter1);
			}
			
			if(LevelsCompleted >= 10)
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.Chapter2);
			}
			
			if(LevelsCompleted >= 15)
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.Chapter3);
			}
			
			if(LevelsCompleted >= 20)
			{
				Boards.CompletedAchievement(Leaderboards.AchievementIDs.Chapter4);
			}
		}
	}

	public void UpdatedPoints()
	{
		if(GameMaster.instance)
		{
			GameMaster.instance.UpdateLevelupMaterial(CurrentScore);			// Update score sent to Upgrade screen
		}
	}
}
