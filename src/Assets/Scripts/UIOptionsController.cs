/*
 * Runs the options screen. Start localises token texts and loads the volumes, touch snap and
 * scale, login state and player ID into the controls. Update keeps the login label and the hidden
 * touch diagnostics current. Slider callbacks write straight into SaveLoad or GameMaster, and Exit
 * saves player data before GameMaster hides the screen. SFXTimer delays the sample sound after an
 * SFX volume change so it plays once the slider stops moving.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms; 
using UnityEngine.UI;				//Access standard Unity's UI library
using SmartLocalization;

public class UIOptionsController : MonoBehaviour 
{
	public Slider SFXVolumeSlider;
	public Slider MusicVolumeSlider;
	public Text PlayerID;
	
	public Text Touch1;
	public Text Touch2;
	
	public Slider SnapSlider;
	public Slider ScaleSlider;
	
	public Text SnapText;
	public Text ScaleText;
	public Text FacebookLoginText;
	
	public Text[] LocaliseText;
	
	/// <summary>
	/// Toggled by SecretTouch; while true, Update rewrites both touch diagnostic labels every
	/// frame.
	/// </summary>
	private bool TouchOptions;
	
	/// <summary>
	/// Seconds left until the sample sound plays; zero means no sound is pending.
	/// </summary>
	private float SFXTimer;
	
	void Start()
	{
		SFXTimer = 0.0f;
		
		//correctly localise all the buttons from tokens
		foreach(var item in LocaliseText)
		{
			item.text = LanguageManager.Instance.GetTextValue(item.text);
		}
		
		if(SaveLoad.instance)
		{
			// Without SaveLoad the volume sliders keep their editor values.
			SFXVolumeSlider.value = SaveLoad.instance.GetSFXVolume();
			MusicVolumeSlider.value = SaveLoad.instance.GetMusicVolume();
		}
		
		GameMaster gm = GameMaster.instance;
		if(gm)
		{
			SnapSlider.value = gm.PressForceSnap;
			ScaleSlider.value = gm.PressForceScale;
			
			SnapText.text = "Snap: " + gm.PressForceSnap.ToString();
			ScaleText.text = "Scale: " + gm.PressForceScale.ToString();
		}
		
		if(SocialHandler.instance)
		{
			if(SocialHandler.instance.IsFBLoggedIn())
			{
				FacebookLoginText.text = LanguageManager.Instance.GetTextValue("FE.FACEBOOKLOGOUT");
			}
			else
			{
				FacebookLoginText.text = LanguageManager.Instance.GetTextValue("FE.FACEBOOKLOGIN");
			}
		}
		
		if(DatabaseInterface.instance)
		{
			PlayerID.text = LanguageManager.Instance.GetTextValue("FE.PLAYERID") + " - " + DatabaseInterface.instance.PlayerID.ToString();
		}
	}
	
	void Update()
	{
		// Each SFX volume change resets the timer to 0.25 s, so dragging the slider keeps pushing
		// the sound back; it plays once, about 0.25 s after the last change.
		if(SFXTimer > 0)
		{
			SFXTimer -= Time.deltaTime;
			if(SFXTimer <= 0)
			{
               UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Hard);

                SFXTimer = 0.0f;
            }
		}

		if(TouchOptions)
		{
			if(ForceTouchPlugin.IsTracking())
			{
				Touch1.text = "3D Touch is tracking";
			}
			else
			{
				Touch1.text = "3D Touch isn't tracking";
			}
			
			if(GameManager.instance)
			{
				Touch2.text = "Touch force: " + GameManager.instance.PressForce;
			}
		}
		
		// Checked every frame, so the label changes as soon as IsFBLoggedIn reports a different
		// state.
		if(SocialHandler.instance)
		{
			if(SocialHandler.instance.IsFBLoggedIn())
			{
				FacebookLoginText.text = LanguageManager.Instance.GetTextValue("FE.FACEBOOKLOGOUT");
			}
			else
			{
				FacebookLoginText.text = LanguageManager.Instance.GetTextValue("FE.FACEBOOKLOGIN");
			}
		}
	}
	
	public void Exit()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);

		SaveLoad.instance.SavePlayerData();
		GameMaster.instance.HideOptionsScreen();
	}
	
	public void SFXVolChanged(float value)
	{
		if(SaveLoad.instance)
		{
			SaveLoad.instance.SetSFXVolume(value);

        	// Start SFX timer if we've changed the volume...
        	// (We only want to trigger the SFX on release of the button, and having the OnRelease event does not fire if we release anywhere else on screen)
        	SFXTimer = 0.25f;
		}
	}
	
	public void MusicVolChanged(float value)
	{
		if(SaveLoad.instance)
		{
			SaveLoad.instance.SetMusicVolume(value);
		}
	}

	public void Rate()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		SocialHandler.instance.RateTheGame();
	}
	
	public void Report()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		SocialHandler.instance.SendReportEmail();
	}
	
	public void Credits()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		if(GameMaster.instance)
		{
			GameMaster.instance.LoadCredits();
		}
	}
	
	public void FacebookLogin()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);
	
		SocialHandler.instance.FacebookLogin();
	}
	
	public void SecretTouch()
	{
		// Each call flips the diagnostics on or off and shows or hides both labels to match.
		TouchOptions = !TouchOptions;
		
		Touch1.gameObject.SetActive(TouchOptions);
		Touch2.gameObject.SetActive(TouchOptions);
	}
	
	public void TouchSnapChanged(float value)
	{
		if(GameMaster.instance)
		{
			// Unlike the volume sliders, this value goes straight into GameMaster rather than
			// through SaveLoad.
			GameMaster.instance.PressForceSnap = value;
			SnapText.text = "Snap: " + GameMaster.instance.PressForceSnap.ToString();
		}
	}
	
	public void TouchScaleChanged(float value)
	{
		if(GameMaster.instance)
		{
			GameMaster.instance.PressForceScale = value;

			ScaleText.text = "Scale: " + GameMaster.instance.PressForceScale.ToString();
		}
	}
	
	public void TestFBPost()
	{
		SocialHandler.instance.FacebookShare("Hello, I'm a test FB message!");
	}

	public void TestTwitterPost()
	{
		SocialHandler.instance.TwitterShare("Hello, I'm a test TWITTER message!");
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
