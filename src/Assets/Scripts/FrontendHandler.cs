/*
 * Runs the front-end menu. Start turns the saved level index into a 0 to 1 progress value and sets
 * the clock animation and handle from it. SetClockProgress maps a progress value to a one-based
 * level and chapter and refreshes the labels. StartGame launches the level SetClockProgress last
 * chose. Update polls the database interface for messages and point changes.
 */
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

public class FrontendHandler : MonoBehaviour
{
	public Text ChapterText;
	public Text LevelText;

	public Text ScoreText;
	public Text UpgradeText;

	public Transform TimeObject;
	public Text BestTime;

	public CanvasGroup FrontendGroup;

	public ActionLevelObject AnimClock;
	public InteractLevelObject Handle;
	public GameObject FrontendArrow;

	public Text[] LocaliseText;

	/// <summary>
	/// One-based level chosen by SetClockProgress. StartGame reads it.
	/// </summary>
	int CurrentLevel; 

	/// <summary>
	/// Keeps StartGame from running twice.
	/// </summary>
	bool StartedGame;

	// Use this for initialization
	void Start()
	{
		// Replace text with friendly names
		foreach ( Text text in LocaliseText )
		{
			text.text = LanguageManager.Instance.GetTextValue( text.text );
		}

		float progress = 0.0f;
		// Calculate during
		if (GameMaster.instance)
		{
			// E.g. with 20 levels and index 5, progress is 0.25. That gives clock progress 2.5 and
			// a handle angle of 900 degrees, ten full turns over the whole range.
			progress = GameMaster.instance.GetCurrentLevelIndex() / (float)GameMaster.CommonDefs.kNumLevels;
		}

		// Clamp 
		if ( progress < 0.0f )
			progress = 0.0f;
		else if ( progress > 1.0f )
			progress = 1.0f;

		AnimClock.SetProgress( progress * 10.0f );
		Handle.ForceAngle( progress * 3600.0f );

		// Force Update to show Level
		SetClockProgress( progress );


		// Show or hide the tutorial arrow
		if ( CurrentLevel > 1 )
		{
			FrontendArrow.SetActive( true );
		}
		else
		{
			FrontendArrow.SetActive( false );
		}


		// Set score/upgrade
		if ( SaveLoad.instance )
		{
			ScoreText.text = SaveLoad.instance.CurrentScore.ToString( "n0" );
			// The upgrade is stored from zero and shown from one.
			UpgradeText.text = ( SaveLoad.instance.CurrentUpgrade + 1 ).ToString();
		}

		// Pass the frontend group to the game master
		if ( FrontendGroup && GameMaster.instance )
		{
			GameMaster.instance.SetFrontendGroup( FrontendGroup );
		}

		if ( DatabaseInterface.instance )
		{
			DatabaseInterface.instance.LogOn();
		}
	}

	/// <summary>
	/// Maps CurrentLevel to its SavableLevels entry, whose Index is the level actually started.
	/// </summary>
	public void StartGame()
	{
		if ( !StartedGame )
		{
			int LevelIndex = 0;
			if ( GameMaster.instance )
			{
				LevelIndex = GameMaster.instance.SavableLevels[CurrentLevel - 1].Index;
			}

			UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Begin );

			if ( SaveLoad.instance )
			{
				SaveLoad.instance.StartedGame();
			}

			GameMaster.instance.StartGame( LevelIndex );

			StartedGame = true;
		}
	}

	public void ShowLeaderboards()
	{
		UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Hard );
		Leaderboards.instance.ShowLeaderboards();
	}

	public void ShowOptions()
	{
		UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Hard );
		GameMaster.instance.ShowOptionsScreen();
	}

	public void FacebookButton()
	{
		UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Soft );
		SocialHandler.instance.GotoGDFacebook();
	}

	public void TwitterButton()
	{
		UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Soft );
		SocialHandler.instance.GotoGDTwitter();
	}

	public void PlayerProfile()
	{
		UIAudioManager.PlayUIAudio( UIAudioManager.UISound.Soft );
		Debug.Log( "Player profile button" );
	}
    
	/// <summary>
	/// Level is round(value × total) + 1, capped at the total. Chapter is ceil(level ÷ levels per
	/// chapter), capped at 4. E.g. with 20 levels, 0.25 gives level 6 and chapter ceil(6 ÷ 5) = 2;
	/// 1.0 gives 21, capped to 20, chapter 4. Labels refresh only when the level changes.
	/// </summary>
	public void SetClockProgress( float value )
	{
		FrontendArrow.SetActive( false );

		float TotalLevels = (float)GameMaster.CommonDefs.kNumLevels;
		float ChapterCount = 4;
		float LevelsPerChapter = TotalLevels / ChapterCount;

		int Level = Mathf.RoundToInt( value * TotalLevels ) + 1;
		if ( Level > TotalLevels )
		{
			Level = (int)TotalLevels;
		}

		int Chapter = Mathf.CeilToInt( Level / LevelsPerChapter );
		if ( Chapter > ChapterCount )
		{
			Chapter = (int)ChapterCount;
		}

		if ( Level != CurrentLevel )
		{
			// Fallback name, used when no GameMaster exists.
			string LevelName = "Once upon a time...";

			bool ShowTime = false;
			if ( GameMaster.instance )
			{
				GameMaster.LevelInfo Info = GameMaster.instance.SavableLevels[Level - 1];

				LevelName = Info.Name;

				if ( SaveLoad.instance )
				{
					float LevelTime = SaveLoad.instance.GetBestLevelTime( Level - 1 );
					// A time of zero or less is treated as no recorded best.
					if ( LevelTime > 0.0f )
					{
						BestTime.text = HelperFunctions.ComposeTimeString( LevelTime );
						ShowTime = true;
					}
				}

				// Level 1 never shows a best time.
				if ( Level == 1 )
				{
					ShowTime = false;
				}
			}

			TimeObject.gameObject.SetActive( ShowTime );

			ChapterText.text = LanguageManager.Instance.GetTextValue( "FE.CHAPTER" ) + " " + Chapter.ToString();
			LevelText.text = Level.ToString() + ". \"" + LanguageManager.Instance.GetTextValue( LevelName ) + "\"";

			CurrentLevel = Level;
		}
	}

	// Update is called once per frame
	void Update()
	{
		if ( DatabaseInterface.instance )
		{
			DatabaseInterface DBase = DatabaseInterface.instance;

			if ( DBase.PendingMessage )
			{
				GameMaster.instance.ShowGDMessageScreen();
			}

			// Refreshes the score labels, then calls UpdatedPoints on SaveLoad.
			if ( DBase.PendingChange )
			{
				if ( SaveLoad.instance )
				{
					ScoreText.text = SaveLoad.instance.CurrentScore.ToString( "n0" );
					UpgradeText.text = ( SaveLoad.instance.CurrentUpgrade + 1 ).ToString();

					SaveLoad.instance.UpdatedPoints();
				}
			}
		}
	}
}
