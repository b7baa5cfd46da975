/*
 * Drives the HUD and pause menu. Awake registers the canvas group with GameMaster. Start localises
 * token texts, seeds the pressure slider and, on the pause menu, fills in score, upgrade level and
 * next-upgrade text. Button handlers play a UI sound and then pass the request to GameMaster or
 * Leaderboards. Slider and timer callbacks write straight to GameManager or the timer image.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms; 
using UnityEngine.UI;				//Access standard Unity's UI library
using SmartLocalization;

public class UIController : MonoBehaviour 
{
	public Text Score;
	public Text NextUpgrade;
	public Text Level;
	public bool IsPauseMenu;
	public Text[] LocaliseText;
	public Slider TouchSlider;
	public Image Timer;
	public CanvasGroup TheCanvasGroup;

	void Awake()
	{
    	if(TheCanvasGroup && GameMaster.instance)
		{
			GameMaster.instance.SetHUDGroup(TheCanvasGroup);
		}
	}
	
	void Start()
	{
		//correctly localise all the buttons from tokens
		foreach(var item in LocaliseText)
		{
			// Each Text starts out holding a localisation key, which is replaced by its translated
			// value.
			item.text = LanguageManager.Instance.GetTextValue(item.text);
		}
	
		if(IsPauseMenu && SaveLoad.instance)
		{
			SaveLoad.instance.UpdatedPoints();
		}
		
		GameManager manager = GameManager.instance;
		if(manager && TouchSlider)
		{
			TouchSlider.value = manager.PressForce;
		}
		
		// A best time of exactly zero hides the timer image.
		if(GameMaster.instance && Timer && GameMaster.instance.GetCurrentLevelBestTime() == 0.0f)
		{
			Timer.gameObject.SetActive(false);
		}
		
		if(IsPauseMenu)
		{
			Score.text = SaveLoad.instance.CurrentScore.ToString("n0");
			
			if(GameMaster.instance)
			{
				// The upgrade level is shown one-based, so an internal level 0 displays as 1.
				Level.text = (GameMaster.instance.GetCurrentUpgradeLevel() + 1).ToString();
				
				int NextPointsNeeded = GameMaster.instance.GetNextUpgradePoints();
				// Zero or less hides the next-upgrade line. Otherwise the <NUM> placeholder in the
				// localised template is replaced by the points with group separators, so 12500
				// becomes 12,500 under an English culture.
				if(NextPointsNeeded > 0)
				{
					string NextUpgradeStr = LanguageManager.Instance.GetTextValue("FE.NEXTUPGRADE");
					string Points = GameMaster.instance.GetNextUpgradePoints().ToString("n0");
					NextUpgradeStr = NextUpgradeStr.Replace("<NUM>", Points);
					NextUpgrade.text = NextUpgradeStr;
				}
				else
				{
					NextUpgrade.gameObject.SetActive(false);
				}
			}
		}
	}

	public void ShowPauseMenu()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);
	
		GameMaster.instance.ShowPauseMenu();
	}
	
	public void Continue()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
	
		GameMaster.instance.HidePauseMenu();
	}
	
	public void BackToFrontend()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
	
		GameMaster.instance.BackToFrontend();
	}

	public void LoadNextLevel()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		GameMaster.instance.LoadNextLevel();
	}	
	
	public void LoadPreviousLevel()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		GameMaster.instance.LoadPreviousLevel();
	}
	
	public void Restart()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		GameMaster.instance.ReloadCurrentScene();
	}
	
	public void PressureChanged(float value)
	{
		if(GameManager.instance)
		{
			GameManager.instance.PressForce = value;
		}
	}
	
	public void UpdateTimer(float value)
	{
		if(Timer)
		{
			Timer.fillAmount = value;
		}
	}
	
	public void ShowLeaderboards()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
		
		Leaderboards.instance.ShowLeaderboards();
	}
	
	public void ShowAchievements()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
		
		Leaderboards.instance.ShowAchievements();
	}
	
}
