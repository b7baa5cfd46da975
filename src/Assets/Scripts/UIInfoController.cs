using UnityEngine;
using UnityEngine.UI;				//Access standard Unity's UI library

//SmartLocalization namespace for localizing to our game's current language
//This should be at the top of every script you want to localize with SmartLocalization
using SmartLocalization;

public class UIInfoController : MonoBehaviour 
{
	public Text InfoText;

	/// <summary>
	/// The argument is a localisation key, not display text.
	/// </summary>
	public void SetMessage(string text)
	{
    	InfoText.text = LanguageManager.Instance.GetTextValue(text);
	}
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
