/*
 * Runs the level intro card. Start freezes game time, fills in chapter, part, name, best time and
 * score, and begins a fade-in. StartLevel restores time, starts the level and begins a fade-out,
 * after which Update asks GameMaster to hide the intro. Fades are timed with realtimeSinceStartup
 * because timeScale is zero during the intro, and Lastframetime keeps the previous sample between
 * frames.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms; 
using UnityEngine.UI;				//Access standard Unity's UI library
using SmartLocalization;

public class UILevelIntroController : MonoBehaviour 
{
	public Text Chapter;
	public Text Part;
	public Text LevelName;
	public Text TotalScore;
	public Text BestTime;
	public Text[] LocaliseText;
	public CanvasGroup TheCanvasGroup;
	public float FadeTime = 0.75f;
	public GameObject BestGroup;
	
	private 	bool 	LevelStarted;
	private	static	float	Lastframetime;
	private 	float 	FadeTimer;	
	private		bool 	FadeIn = true;
	
	public void ShowLeaderboards()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
		
		Leaderboards.instance.ShowLeaderboards();
	}
	
	public void Exit()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);

		GameMaster.instance.BackToFrontend();
	}
	
	public void StartLevel()
	{
		// Taps are ignored while a fade is still running or once the level has started, so a tap
		// during the fade-in or a second tap cannot start the level again.
		if(!LevelStarted && (FadeTimer <= 0.0f))
		{
			Time.timeScale = 1.0f;

			if(GameManager.instance)
			{
				GameManager.instance.StartTheLevel();
			}			
			
			FadeTimer = FadeTime;
			FadeIn = false;
			
			//reset for the intro and level start
			Lastframetime = Time.realtimeSinceStartup;
			
			if(SaveLoad.instance)
			{
				SaveLoad.instance.StartedPlay();
			}

			UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);

			LevelStarted = true;
		}
	}
	
	void Start () 
	{
		//correctly localise all the buttons from tokens
		foreach(var item in LocaliseText)
		{
			item.text = LanguageManager.Instance.GetTextValue(item.text);
		}
		
		Time.timeScale = 0.0f;

		if(GameManager.instance)
		{
			GameManager.instance.Vignette.SetWash(1.0f);
			
			GameManager.instance.PlayMofit();
		}		
		
 		if(GameMaster.instance)
		{
			//get the text info from GM
			string levelNameStr = GameMaster.instance.GetCurrentLevelName();
			
			int levelIndex = GameMaster.instance.GetCurrentLevelIndex() + 1;
			
			float numChapters = 4.0f;
			float partPerChapter = (float)GameMaster.CommonDefs.kNumLevels / numChapters;
			
			// With four chapters, partPerChapter is kNumLevels / 4. If it were 5, level 7 gives
			// ceil(7 / 5) = 2, and the clamp below keeps any higher result at chapter 4.
			int chapterNumber = Mathf.CeilToInt(levelIndex / partPerChapter);
			
			if(chapterNumber > numChapters)
			{
				chapterNumber = (int)numChapters;
			}
		
			Chapter.text = LanguageManager.Instance.GetTextValue("FE.CHAPTER") + " " + chapterNumber;
			
			// The float remainder gives the part within the chapter. With 5 per chapter, 7 % 5 =
			// 2, while 10 % 5 = 0 is mapped to part 5.
			float part = levelIndex % partPerChapter;
			
			int partInChapter = (int)part;
			
			if(partInChapter == 0)
			{
				partInChapter = (int)partPerChapter;
			}
			
			Part.text = LanguageManager.Instance.GetTextValue("FE.PART") + " " + partInChapter;
			
			LevelName.text = LanguageManager.Instance.GetTextValue(levelNameStr);
			
			float bestTime = GameMaster.instance.GetCurrentLevelBestTime();
			if(bestTime == 0)
			{
				BestGroup.SetActive(false);
			}
			else
			{
				BestTime.text = HelperFunctions.ComposeTimeString(bestTime);
			}
			
			TotalScore.text = SaveLoad.instance.CurrentScore.ToString("n0");
			
			FadeTimer = FadeTime;
			FadeIn = true;
			
			//setup for intro screen
			Lastframetime = Time.realtimeSinceStartup;
		}
	}
	
	void Update () 
	{
		if(GameMaster.instance)
		{
			if(FadeTimer > 0.0f)
			{
				//shift on
				float time = Time.realtimeSinceStartup - Lastframetime;
				Lastframetime = Time.realtimeSinceStartup;
				
				FadeTimer -= time;
				
				// Only the fade-out ends the intro. A finished fade-in leaves FadeTimer at or
				// below zero, so this block stops running.
				if(FadeTimer <= 0)
				{
					if(!FadeIn)
					{
						GameMaster.instance.HideIntroScreen();
						
						FadeTimer = 0.0f;
					}
				}
			
				if(FadeIn)
				{
					// Alpha runs from 0 to 1 over the fade-in and from 1 to 0 over the fade-out.
					TheCanvasGroup.alpha = 1.0f - (FadeTimer / FadeTime);
				}
				else
				{
					TheCanvasGroup.alpha = FadeTimer / FadeTime;
				}
			}
		}
	}
}
