/*
 * Shows the message held by DatabaseInterface on its own screen and clears its pending flag after
 * copying the text. Exit saves player data before GameMaster hides the screen. The two social
 * buttons forward to SocialHandler.
 */
using UnityEngine;
using UnityEngine.UI;				//Access standard Unity's UI library
using SmartLocalization;

public class UIGDMessageController : MonoBehaviour 
{
	public Text[] LocaliseText;
	public Text GDMessage;
	
	void Start()
	{
		//correctly localise all the buttons from tokens
		foreach(var item in LocaliseText)
		{
			item.text = LanguageManager.Instance.GetTextValue(item.text);
		}	
		
		GDMessage.text = DatabaseInterface.instance.DBMessage;
		
		// The flag is cleared only after the message text has been copied into the label.
		DatabaseInterface.instance.PendingMessage = false;
	}
	
	public void Exit()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
		
		SaveLoad.instance.SavePlayerData();
		
		GameMaster.instance.HideGDMessageScreen();
	}
	
	public void FacebookButton()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);

		SocialHandler.instance.GotoGDFacebook();
	}
	
	public void TwitterButton()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Soft);

		SocialHandler.instance.GotoGDTwitter();
	}
}
