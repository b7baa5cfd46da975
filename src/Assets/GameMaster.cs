using UnityEngine;
using UnityEngine.Audio;
using SmartLocalization;

/// <summary>
/// Game master.
/// Central class for everything that has to be loaded/created / running in the background
/// Is also used to store common data between levels
/// </summary>
public class GameMaster : MonoBehaviour 
{
	// Common Constants
	public enum CommonDefs
	{
		kNumLevels = 20,
		kNumThemes = 4,
	}

	// *******************************
	// *** EXPOSED VARIABLES
	// *******************************
	public GameDefinition GameDef;
	
	// Structure defining the times needed to complete each level
	[System.Serializable]
	public struct LevelInfo
	{
		public string Name; // name
		/// <summary>
		/// This is matched against the scene index CurrentLevel + LevelOffset to pick this entry's
		/// save slot.
		/// </summary>
		public int Index; 	// the (2nd) index where the score is stored
		public int MaxPoints;	// the maximum points the level can award
		/// <summary>
		/// Finishing at or above MaxTime earns no time score.
		/// </summary>
		public int MaxTime;		// max time in seconds
	};
	public LevelInfo[] SavableLevels;

	// Structure defining the upgrade types and points required
	public enum UpgradeType
	{
		kUpgradeSpeed,	// Robot speed
		kUpgradeShield, // Extra shield
	}
	[System.Serializable]
	public struct UpgradeInfo
	{
		public int Points;
		public UpgradeType Type;
	};
	/// <summary>
	/// Keep these sorted by rising Points, because upgrade counting stops at the first threshold
	/// not reached.
	/// </summary>
	public UpgradeInfo[] Upgrades;

	[SerializeField]
	public int CreditsLevelIndex;
	// The number of actual game levels. We may have some extra scenes, like the Frontend
	public int NumLevels;
	// The manual version number. Used to desctribe the purpose of the save data.
	// Saves from previous or conflicting builds can then be detected.
	public int VersionNum = 1; 
	// Basic points awarded for each level regardless of times
	public int BasePoints = 1; 

	// Basic speed of the robot. Should be non-zero
	public float BaseSpeed = 1.5f;
	// Levelup speed multiplier 
	public float SpeedUpgradePct = 0.1f;
	// Score bonus if the user GD message is posted
	public float PostBonusPct = 0.1f;
	// Hold time (in seconds) to snap digging back to fixed digging depth
	public float PressForceSnap = 0.25f;
	// Current application of player fixed press force
	public float PressForceScale = 1.0f;

	/// <summary>
	/// -1 means the current scene has no save slot. 0 is the start slot, which is never saved.
	/// </summary>
	[SerializeField]
	private int CurrentLevelSaveIndex = -1;

	// *** MATERIALS
	// Using this since we can't share layered materials in webplayer mode
	public Material LevelupMaterial;

	// *** PREFABS
	// User interface transforms 
	public Transform PauseMenuPrefab;
	public Transform InGameHUDPrefab;
	public Transform ResultsScreenPrefab;
	public Transform OptionsScreenPrefab;
	public Transform IntroScreenPrefab;
	public Transform InfoTextPrefab;	// Win/failure level text
	public Transform UpgradeScreenPrefab;
	public Transform GDMessagePrefab;	// Display the user GD message
	
	// *** AUDIO MIXING
	public AudioMixerGroup MixerSFXGroup;
	public AudioMixerGroup MixerMusicGroup;
	
	public bool PendingUpgrade;		// we have earned an upgrade, but perhaps haven't seen it yet...
	public bool HasAwardedForPosting;	// Have we awarded a point for posting? 
	// *******************************
	// *** PRIVATE FIELDS
	// *******************************
	private float LastLevelTime;	// Last delta time to update UI
	private float CurrentBestTime;	// Best time for completng level
	// Current instances of different ui's
	private Transform PauseMenu;
	private Transform InGameHUD;
	private Transform ResultsScreen;
	private Transform OptionsScreen;
	private Transform IntroScreen;
	private Transform InfoText;
	private Transform UpgradeScreen;
	private Transform GDMessageScreen;
	private UIController HUDController;	// For showing the level time
	public CanvasGroup FrontendGroup;	// for switching off UI properties
	public CanvasGroup HUDGroup;
	public CanvasGroup ResultsGroup;
	private int CurrentLevel; 			// index for caching level
	private bool IsWarning;				// Does the text box show a warning or an innformational blurb
	private bool HasChangedLanguage;	// Have we already changed the language
	private AudioSource ThemeMusic;
	// *******************************
	// *** Accessors
	// *******************************
	public bool IsAllowedInGameInput()
	{
		// The override wins: while any overlay has cleared it, input stays off whatever
		// SetInGameMovement last set.
		if(AllowInGameInputOverride == false)
			return false;
		return AllowInGameInput;
	}
	
	public static GameMaster instance { get; private set; }
	
	// Controlling important user inputs
	private bool AllowInGameInput = true;
	private bool AllowInGameInputOverride = true;
	/// <summary>
	/// This is the build index of the first game level; scenes below it are treated as menus.
	/// CurrentLevel counts from here, so CurrentLevel 2 is scene 5.
	/// </summary>
	private int LevelOffset = 3; // Where do the levels start

	// Switch in game movement on or off
	public void SetInGameMovement(bool OnOff)
	{
		Debug.Log ("Allow ingame movement " + OnOff);
		AllowInGameInput = OnOff;
	}

	public void ResetInputOverride()
	{
		AllowInGameInputOverride = true;
	}

	public void SetFrontendGroup(CanvasGroup group)
	{
		FrontendGroup = group;
	}

	public void SetHUDGroup(CanvasGroup group)
	{
		HUDGroup = group;
	}

	public void SetResultsGroup(CanvasGroup group)
	{
		ResultsGroup = group;
	}
	
	// jump to function in Awake
	void Awake () 
	{
		// Singleton design pattern - Only allow one GameMaster instance
		instance = this;
		// We will never ever want to destroy ourselves
		DontDestroyOnLoad(gameObject);

		// Get away from here quickly
		Application.LoadLevel("Startup");

		// Music Audio source
		ThemeMusic = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_Music);
		// Looping and ignoring the listener pause keep the theme playing while the pause menu sets
		// AudioListener.pause.
		ThemeMusic.loop = true;
		ThemeMusic.ignoreListenerPause = true;
	}

	void Start()
	{
		SocialHandler.instance.Initialise();

		// Load the player data, which includes score, upgrades and game data
		SaveLoad.instance.LoadPlayerData();
		SaveLoad.instance.LoadGameData();

		// This restores the save slot of the last loaded level, or 0 when nothing has been stored
		// yet.
		CurrentLevelSaveIndex = PlayerPrefs.GetInt("LastSaveLevelIndex", 0);

	}

	#region Events
	void OnLevelWasLoaded(int level)
	{
		// The device language is tried only on the first scene load; later loads keep whatever
		// language is active.
		if (!HasChangedLanguage)
		{
			var languageManager = LanguageManager.Instance;
			var deviceCulture = languageManager.GetDeviceCultureIfSupported();
			if (deviceCulture != null)
			{
				languageManager.ChangeLanguage(deviceCulture);
				Debug.Log("Setting Language to " + deviceCulture.englishName);

			}
			else
			{
				Debug.Log ("The device language is not available in the current application. Loading default.");
			}
			HasChangedLanguage = true;
		}


		bool InhibitGameStart = false;

		// This is cleared on every load, including the credits scene, before the early return
		// below.
		PendingUpgrade = false;

		// The credits scene gets no HUD and never calls StartTheLevel.
		if (level == CreditsLevelIndex)
		{
			// Credits - we will stop here quick and show the credits
			return;
		}

		// Only want to initialise in game level stuff in certain levels
		if(level >= LevelOffset)
		{

			// Create the acutal game HUD for the level
			InGameHUD = Instantiate(InGameHUDPrefab);
			HUDController = InGameHUD.GetComponentInChildren<UIController>();

			// update which level we are currently in
			// Which level we have loaded
			int levelIndex = CurrentLevel + LevelOffset;
			// levelIndex comes from CurrentLevel, not from the loaded scene number, so it assumes
			// CurrentLevel was set by the methods that load game levels.
			Debug.Log ("Level Index loaded: " + levelIndex);

			// get the savable level index
			// (skipped only when the saved entry is this level's own)
			if(CurrentLevelSaveIndex != levelIndex || SavableLevels[CurrentLevelSaveIndex].Index != levelIndex)
			{
				// Now find the saved level data
				CurrentLevelSaveIndex = -1;
				// The slot stays -1 when no SavableLevels entry has this scene index. Then no
				// intro is shown, the level starts at once, and saving, best time and the time
				// bonus are all skipped.
				for (int i = 0; i < SavableLevels.Length;i++)
				{					
					LevelInfo li = SavableLevels[i];
					if (li.Index == levelIndex)
					{
						CurrentLevelSaveIndex = i;
						// The slot is persisted so Start can restore it on the next launch.
						PlayerPrefs.SetInt("LastSaveLevelIndex", CurrentLevelSaveIndex);

						// Show the intro first
						ShowIntroScreen();
						// The intro takes the place of the immediate start, so StartTheLevel is
						// not called below for this load.
						InhibitGameStart = true;
						break;
					}
				}
			}

			// The scene just before the second savable level maps to slot 0, which the methods
			// below treat as the game start: never savable and no best time. It runs after the
			// search, so it overrides any slot found there, and SavableLevels needs at least two
			// entries.
			if(levelIndex == SavableLevels[1].Index - 1)
			{
				CurrentLevelSaveIndex = 0;
				PlayerPrefs.SetInt("LastSaveLevelIndex", CurrentLevelSaveIndex);
			}

			// Update best time for a level, if there is one
			CurrentBestTime = GetCurrentLevelBestTime();
		}
		else
		{
			// Make sure we can see things
			Time.timeScale = 1.0f;
		}
		

		// For now we will just start the level, once it has been instantiated
		if( !InhibitGameStart && GameManager.instance)
			GameManager.instance.StartTheLevel();
	}
	#endregion

	// We only award points for the first completion of a level and bonus points for improved times
	public int CalculatePoints(float previousCompletedTime, float levelCompletedTime )
	{
		// BasePoints is granted on every call, even when the level has no save slot.
		int score = BasePoints;

		// A previous time of 0 is read as never completed.
		if(CurrentLevelSaveIndex != -1)
		{
			LevelInfo li = SavableLevels[CurrentLevelSaveIndex];
			// Only award for the first time completion
			if(previousCompletedTime == 0.0f)
			{
				Debug.Log ("Time : " + levelCompletedTime + " MaxTime: " + li.MaxTime + " MaxPoints: " + li.MaxPoints);
				// Award a base point for simply solving the level
				score += HelperFunctions.TimeToScore(levelCompletedTime, li.MaxTime, li.MaxPoints);
			}
			// Times being shorter is 'a good thing'
			// It's the least faster so far, so award extra bonus points.
			else if( levelCompletedTime < previousCompletedTime)
			{
				// Only the score gain counts. With MaxTime 60 and MaxPoints 10, a previous 45 s
				// scores 2 and a new 30 s scores 5, so 3 extra points. A faster time that is still
				// at or above MaxTime adds nothing.
				int prevScore = HelperFunctions.TimeToScore(previousCompletedTime, li.MaxTime, li.MaxPoints);
				int newScore = HelperFunctions.TimeToScore(levelCompletedTime, li.MaxTime, li.MaxPoints);
				if(newScore > prevScore )
					score += newScore - prevScore;
			}
		}
		return score;
	}

	// Info From the level master
	public bool IsCurrentlLevelSavable()
	{
		// Game start
		if(CurrentLevelSaveIndex == 0)
			return false;

		// We can't load this level
		if(CurrentLevelSaveIndex == -1)
			return false;

		// Slot 0 is the start level and -1 means no slot; every other slot can store a time.
		return true;
	}

	/// Saves the current level time
	public float SaveCurrentLevelTime(float levelCompletedTime)
	{
		if(CurrentLevelSaveIndex != -1)
			return SaveLoad.instance.SaveLevelTime(levelCompletedTime, CurrentLevelSaveIndex);
		return 0;
	}

	/// <summary>
	/// Gets the current level best time.
	/// </summary>
	/// <returns>The current level best time.</returns>
	public float GetCurrentLevelBestTime()
	{
		// Slot 0 never has a best time, and returning 0 turns off the HUD timer in
		// UpdateLevelTime.
		if(CurrentLevelSaveIndex == 0)
			return 0;

		if(CurrentLevelSaveIndex != -1)
			return SaveLoad.instance.GetBestLevelTime(CurrentLevelSaveIndex);
		return 0;
	}

	public string GetCurrentLevelName()
	{
		if(CurrentLevelSaveIndex != -1)
			return SavableLevels[CurrentLevelSaveIndex].Name;
		return "NOT FOUND";
	}

	public int GetCurrentLevelIndex()
	{
		return CurrentLevelSaveIndex;
	}

	/// <summary>
	/// Awards for posting.
	///
	/// Called from the ingame menu screen via Social handler
	/// </summary>
	public void AwardForPosting ( )
	{
		// The award is given once, until HideUpgradeScreen clears HasAwardedForPosting.
		if(!HasAwardedForPosting)
		{
			int awardAmount = GetUpgradePostBonusAmount();
			SaveLoad.instance.AddPoints(awardAmount );
			HasAwardedForPosting = true;
		}
	}

	/// <summary>
	/// Gets the upgrade post bonus amount.
	/// </summary>
	/// <returns>The upgrade post bonus amount.</returns>
	public int GetUpgradePostBonusAmount ( )
	{
		// Get the level amount
		if(SaveLoad.instance )
		{
			// SaveLoad counts reached upgrades from 1, so entry CurrentUpgrade-1 is the latest
			// one. 0 means none and gives no bonus. The value must not exceed Upgrades.Length.
			int CurrentUpgrade = SaveLoad.instance.CurrentUpgrade;
			if(CurrentUpgrade > 0)
			{
				// The bonus is based on the current upgrade
				float awardAmount = Upgrades[CurrentUpgrade -1].Points * PostBonusPct; 
				// The bonus is rounded up: a 25-point upgrade at 0.1 gives 2.5, awarded as 3.
				return Mathf.CeilToInt(awardAmount);
			}
		}
		return 0;
	}

	public int GetCurrentUpgradeLevel ()
	{
		int currentUpgrade = 0;
		int playerScore = SaveLoad.instance.CurrentScore;

		// Run through the upgrades beginning from the top
		// when the score is reached, that is the current upgrade 
		foreach(UpgradeInfo ui in Upgrades)
		{
			// Example: Points 10, 25 and 50 with a score of 30 give 2. The result ranges from 0 to
			// Upgrades.Length and is computed from the score, not from SaveLoad.CurrentUpgrade.
			if(playerScore >= ui.Points)
			{	
				currentUpgrade++;
			}
			else
				break;
		}
		return currentUpgrade;
	}

	public UpgradeType GetCurrentUpgradeType ()
	{
		if(SaveLoad.instance )
		{
			// Get the level amount
			int CurrentUpgrade = SaveLoad.instance.CurrentUpgrade;
			if(CurrentUpgrade > 0)
			{
				return Upgrades[CurrentUpgrade -1].Type;
			}
		}
		// With no upgrade yet, the speed type is reported.
		return UpgradeType.kUpgradeSpeed;
	}

	/// <summary>
	/// Gets the next upgrade points.
	/// </summary>
	/// <returns>The next upgrade points.</returns>
	public int GetNextUpgradePoints()
	{
		int currentLevel = GetCurrentUpgradeLevel(); 
		// Max upgrades reached
		if(currentLevel >= Upgrades.Length)
		{
			// 0 signals that every upgrade has been reached.
			return 0;
		}
		return Upgrades[currentLevel].Points;
	}

	/// <summary>
	/// Updates the levelup material.
	/// </summary>
	/// <param name="totalScore">Total score.</param>
	public void UpdateLevelupMaterial( int totalScore )
	{
		float levelAmount = 0.0f;

		int currentLevel = GetCurrentUpgradeLevel(); 
		int currentUpgradeTotal = 0;
		// The base level has all segments switched on
		if(currentLevel > 0)
		{
			currentUpgradeTotal = Upgrades[currentLevel - 1].Points ; 
		}

		int nextUpgradeTotal = 0;
		// Max upgrades reached
		if(currentLevel < Upgrades.Length)
		{
			nextUpgradeTotal = Upgrades[currentLevel].Points; 
		}

		// This is the fraction of the way from the current threshold to the next. Thresholds 10
		// and 25 with totalScore 16 give 1 - 9/15 = 0.4. At the last upgrade the next total stays
		// 0, the delta is not positive and the amount is 0. Nothing clamps it, so a totalScore
		// outside the two thresholds gives a value outside 0 to 1.
		int scoreDelta = nextUpgradeTotal - currentUpgradeTotal;
		if(scoreDelta > 0)
			levelAmount = 1.0f - (float)(nextUpgradeTotal - totalScore) / scoreDelta; 

		LevelupMaterial.SetFloat("_LevelupAmount", levelAmount);
	}

	/// <summary>
	/// Gets the robot speed.
	/// </summary>
	/// <returns>The robot speed.</returns>
	public float GetRobotSpeed()
	{
		float RobotSpeed = BaseSpeed;

		int currentLevel = GetCurrentUpgradeLevel(); 

		for( int level = 0; level < currentLevel; level++)
		{
			if( Upgrades[level].Type == UpgradeType.kUpgradeSpeed)
			{
				// Speed upgrades compound: BaseSpeed 1.5 with two speed upgrades at 0.1 gives 1.5
				// × 1.1 × 1.1 = 1.815.
				RobotSpeed *= 1.0f + SpeedUpgradePct;
			}
		}

		return RobotSpeed;
	}

	public bool HasUpgradeType(UpgradeType type)
	{
		int currentLevel = GetCurrentUpgradeLevel(); 

		for( int level = 0; level < currentLevel; level++)
		{
			if( Upgrades[level].Type == type)
				return true;
		}
		return false;

	}

	public int GetNumShields()
	{
		int numShields = 0;
		
		int currentLevel = GetCurrentUpgradeLevel(); 
		for( int level = 0; level < currentLevel; level++)
		{
			if( Upgrades[level].Type == UpgradeType.kUpgradeShield)
			{
				numShields ++;
			}
		}
		
		return numShields;
	}

	public void UpdateLevelTime(float levelTimer)
	{
		// Without a recorded best time there is no timer bar to show.
		if(CurrentBestTime <= 0.0f)
			return;
	
		// every half second, update hud
		if(levelTimer - LastLevelTime < 0.5f)
			return;

		// The best time, scaled down by the current level time
		float progress = 1.0f - (levelTimer / CurrentBestTime);

		// Ensure we cap the timer
		if(progress < 0.0f)
			progress = 0.0f;

		// This shows the remaining share of the best time: 20 s into a 40 s best shows 0.5, and
		// once past the best it stays at 0.
		HUDController.UpdateTimer(progress);

	}

	#region Scene Control 
	
	// Give other scripts control of which level to loado
	public void StartGame(int levelIndex)
	{
		// Make sure it's the first level
		if(levelIndex == 0)
		{
			// Reset, then add the level offset
			CurrentLevel = 0;
			// 0 is read as the first game level. Any other positive value is taken as a scene
			// build index: scene 5 gives CurrentLevel 2, while scenes below LevelOffset give a
			// negative CurrentLevel. Negative values load nothing.
			Application.LoadLevel(LevelOffset);
		}
		else if ( levelIndex > 0)
		{
			// Store which level we have chosen to start from
			CurrentLevel = levelIndex - LevelOffset;
			// The levels begin at the offset
			Application.LoadLevel(levelIndex);
		}
	}

	public void ReloadCurrentScene()
	{
		// Every scene change calls this first so that time scale, input and audio are restored.
		HidePauseMenu ();
		// Simply reload the current leveli
		Application.LoadLevel(Application.loadedLevel);
	}

	public void LoadNextLevel ()
	{
		// Always want to find the start of the levels
		int levelIndex = 0;

		HidePauseMenu ();
		// CurrentLevel is left unchanged when the last level returns to the frontend.
		if (CurrentLevel == NumLevels-1)
		{
			// If we're at the end of the game, return to frontend
			Application.LoadLevel("Frontend");
		}
		else
		{
			CurrentLevel++;
			levelIndex = CurrentLevel + LevelOffset;
			Application.LoadLevel(levelIndex); 
		}
	}
	
	public void LoadPreviousLevel ()
	{
		// Always want to find the start of the levels
		int levelIndex = 0; 
		
		HidePauseMenu ();
		// On the first level this reloads that level instead of going below LevelOffset.
		if(CurrentLevel > 0)
		{
			CurrentLevel -= 1;
		}

		levelIndex = CurrentLevel + LevelOffset;
		Application.LoadLevel(levelIndex); 
	}
		
	public void BackToFrontend ()
	{
		HidePauseMenu();
		if(InGameHUD)
		{
			Destroy (InGameHUD.gameObject);
		}

		// This is cleared so no overlay's input lock carries into the frontend.
		AllowInGameInputOverride = true;
		Application.LoadLevel("Frontend");
	}
	
	public void LoadCredits ()
	{
		Application.LoadLevel("Credits");
	}
	#endregion	

	#region In game overlay HUDs
	public void ShowPauseMenu()
	{
		// The null check stops repeated calls from stacking menus or pausing the level timer
		// twice.
		if(PauseMenu == null)
		{	
			// Let the game know that the level is paused
			GameManager.instance.PauseLevelTimer(true);
			
			// Freeze time!
			Time.timeScale = 0.0f;
			PauseMenu = Instantiate(PauseMenuPrefab);
			PauseMenu.gameObject.SetActive(true);
			
			// Stop ingame buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = false;
			}
			// Input and listener audio are blocked together, so IsAllowedInGameInput reports false
			// whatever AllowInGameInput holds.
			AllowInGameInputOverride = false;

			// Mute All (audio Listener Only)
			AudioListener.pause = true;
		}
	}

	public void HidePauseMenu()
	{
		// This undoes every step of ShowPauseMenu and does nothing when no menu exists.
		if(PauseMenu)
		{
			// Let the game know that the level is restumsed
			GameManager.instance.PauseLevelTimer(false);

			Time.timeScale = 1.0f;
			Destroy(PauseMenu.gameObject);
			
			// Re-enable ingame buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = true;
			}
			AllowInGameInputOverride = true;

			// unMute All (audio Listener Only)
			AudioListener.pause = false;
		}
	}

	public void ShowResultsScreen()
	{
		if(ResultsScreen == null)
		{		
			Debug.Log ("Show Results screen...");
			ResultsScreen = Instantiate(ResultsScreenPrefab);
			ResultsScreen.gameObject.SetActive(true);
			
			// Stop ingame buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = false;
			}
			// Show the cursor buttons 
			AllowInGameInputOverride = false;
		}
	}
	
	public void HideResultsScreen()
	{
		if(ResultsScreen)
		{	
			// Show the cursor buttons 
			AllowInGameInputOverride = true;
			Destroy(ResultsScreen.gameObject);
		
			// Re-enable ingame buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = true;
			}
		}
	}
	
	public void ShowOptionsScreen()
	{
		if(OptionsScreen == null)
		{	
			Debug.Log ("Show Options screen...");
			OptionsScreen = Instantiate(OptionsScreenPrefab);
			OptionsScreen.gameObject.SetActive(true);
			
			// Stop frontend buttons from being pressed
			if(FrontendGroup)
			{
				FrontendGroup.interactable = false;
			}
			// Show the cursor buttons 
			AllowInGameInputOverride = false;
		}
	}

	public void HideOptionsScreen()
	{
		// Destory it 
		if(OptionsScreen)
		{
			Destroy(OptionsScreen.gameObject);
			
			// Re-enable frontend buttons from being pressed
			if(FrontendGroup)
			{
				FrontendGroup.interactable = true;
			}
		
		}
		// Show the cursor buttons 
		AllowInGameInputOverride = true;
	}
	
	/// <summary>
	/// Shows the intro screen. 
	/// </summary>
	public void ShowIntroScreen()
	{
		if(IntroScreen == null)
		{	
			Debug.Log ("Show Intro screen...");

			// The screen is created only for a level with a save slot, but the HUD and input locks
			// below are applied either way.
			if(CurrentLevelSaveIndex != -1)
			{
				// Only show it in a savable level
				IntroScreen = Instantiate(IntroScreenPrefab);
				IntroScreen.gameObject.SetActive(true);
			}		
			// Stop frontend buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = false;
			}
			// Show the cursor buttons 
			AllowInGameInputOverride = false;
		}
	}

	/// <summary>
	/// Hides the intro screen and resumes play
	/// </summary>
	public void HideIntroScreen()
	{
		// Destory it 
		if(IntroScreen)
		{
			Destroy(IntroScreen.gameObject);

			// Re-enable frontend buttons from being pressed
			if(HUDGroup)
			{
				HUDGroup.interactable = true;
			}
			// Show the cursor buttons 
			AllowInGameInputOverride = true;
		}
	}

	/// <summary>
	/// Shows the upgrade screen.
	/// </summary>
	public void ShowUpgradeScreen()
	{
		if(UpgradeScreen == null)
		{	
			Debug.Log("Show Upgrade screen");
			UpgradeScreen = Instantiate(UpgradeScreenPrefab);
			UpgradeScreen.gameObject.SetActive(true);

			// mark that we have seen the upgrade
			PendingUpgrade = false;
			
			// Stop results buttons from being pressed
			if(ResultsGroup)
			{
				ResultsGroup.interactable = false;
			}
		}
	}
	
	/// <summary>
	/// Hides the upgrade screen (just hide it now*)
	/// </summary>
	public void HideUpgradeScreen()
	{
		// Destroy it
		if(UpgradeScreen)
		{
			Debug.Log("Hide Upgrade screen");
			Destroy(UpgradeScreen.gameObject);
			// The flag is reset here so the next visit to the upgrade screen can award the posting
			// bonus again.
			HasAwardedForPosting = false;

			// Re-enable results buttons from being pressed
			if(ResultsGroup)
			{
				ResultsGroup.interactable = true;
			}
		}
		
	}

	/// <summary>
	/// Shows the info text and game message
	/// </summary>
	public void ShowInfoText(string text, bool isWarning = true)
	{
		// Only one info box exists at a time; a call made while one is showing is ignored, its
		// text included.
		if(InfoText == null)
		{	
			Debug.Log ("Show info text...");
			InfoText = Instantiate(InfoTextPrefab);
			InfoText.gameObject.SetActive(true);
			
			// Look for the text mesh to set the text
			UIInfoController iic = InfoText.gameObject.GetComponent<UIInfoController>();
			if(iic)
			{	
				iic.SetMessage(text);
			}

			// The kind is remembered so that HideInfoText removes only a box of the same kind.
			IsWarning = isWarning;
		}
	}
	
	/// <summary>
	/// Hides the info text
	/// </summary>
	public void HideInfoText(bool isWarning = true)
	{
		// Destory it 
		if(InfoText)
		{
			// A mismatched call keeps the box but still clears IsWarning, so a later
			// HideInfoText(false) removes it.
			if(isWarning == IsWarning)
			{
				Debug.Log ("Hide info text...");
				Destroy(InfoText.gameObject);
			}
			IsWarning = false;
		}
	}
		
	/// <summary>
	/// Shows the GD message screen
	/// </summary>
	public void ShowGDMessageScreen()
	{
		if(GDMessageScreen == null)
		{	
			Debug.Log ("Show GDMessage screen...");
			GDMessageScreen = Instantiate(GDMessagePrefab);
			GDMessageScreen.gameObject.SetActive(true);
			
			// Stop frontend buttons from being pressed
			if(FrontendGroup)
			{
				FrontendGroup.interactable = false;
			}
			// Show the cursor buttons 
			AllowInGameInputOverride = false;

		}
	}
	
	/// <summary>
	/// Hides the GD message screen
	/// </summary>
	public void HideGDMessageScreen()
	{
		// Destory it 
		if(GDMessageScreen)
		{
			Destroy(GDMessageScreen.gameObject);

			// Re-enable frontend buttons from being pressed
			if(FrontendGroup)
			{
				FrontendGroup.interactable = true;
			}
		}
		// This is lifted even when no message screen exists, which also clears locks set by other
		// overlays.
		AllowInGameInputOverride = true;
	}


	/// <summary>
	/// Plays the theme music if a change is detected
	/// </summary>
	/// <param name="music">Music.</param>
	public void PlayThemeMusic (AudioClip music)
	{
		// When the clip is the same it keeps playing instead of restarting.
		if(ThemeMusic.clip != music)
		{
			ThemeMusic.clip = music;
			ThemeMusic.Play();
		}
	}

	/// <summary>
	/// Stops all theme music
	/// </summary>
	public void StopThemeMusic()
	{
		ThemeMusic.Stop ();
		// Clearing the clip lets a later PlayThemeMusic call with the same clip start it again.
		ThemeMusic.clip = null;
	}

	#endregion
}
