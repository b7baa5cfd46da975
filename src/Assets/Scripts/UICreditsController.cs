/*
 * Sets up the credits screen. It localises and upper-cases token texts and shows the RedKite
 * object only when the saved score is at least 10000. When SaveLoad is absent, RedKite keeps its
 * editor state. A fixed name is appended to the first credit line, and Exit returns to the front
 * end.
 */
using UnityEngine;
using UnityEngine.UI;				//Access standard Unity's UI library
using SmartLocalization;

public class UICreditsController : MonoBehaviour 
{
	public Text[] LocaliseText;
	public Text Cred01;
	public GameObject RedKite;
	
	void Start()
	{
		//correctly localise all the buttons from tokens
		foreach(var item in LocaliseText)
		{
			string localised = LanguageManager.Instance.GetTextValue(item.text);
			item.text = localised.ToUpper();
		}	
		
		if(SaveLoad.instance)
		{
			if(SaveLoad.instance.CurrentScore >= 10000)
			{
				RedKite.SetActive(true);
			}
			else
			{
				RedKite.SetActive(false);
			}
		}
	
		Cred01.text = LanguageManager.Instance.GetTextValue("FE.CRED01") + " - Alex Morgan";
	}
	
	public void Exit()
	{
		UIAudioManager.PlayUIAudio(UIAudioManager.UISound.Back);
	
		if(GameMaster.instance)
		{
			GameMaster.instance.BackToFrontend();
		}
	}
}
