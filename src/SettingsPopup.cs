/*
 * Copies the saved music volume, effects volume, tutorial setting and short-message setting from
 * Registry into the controls on Start. Each Update method writes one control's value back to
 * Registry. Close saves PlayerPrefs before removing the popup.
 */
using UnityEngine;

public class SettingsPopup : MonoBehaviour 
{
	public UISlider musicSlider;
	public UISlider sfxSlider;
	public UIToggle tutorialToggle;
	public UIToggle shortMessagesToggle;
	public UIButton achievementsListButton;

	public GameObject achievementPopup;

	// Use this for initialization
	void Start () 
	{
		if(musicSlider != null)
		{
			musicSlider.value = Registry.savedMusicVolume;
		}

		if(sfxSlider != null)
		{
			sfxSlider.value = Registry.savedSFXVolume;
		}

		if(tutorialToggle != null)
		{
			// The tutorial toggle only accepts clicks once the first tutorial is done, but it
			// still shows the saved value.
			tutorialToggle.GetComponent<UIButton>().isEnabled = Registry.firstTutorialDone;
			tutorialToggle.value = Registry.showTutorial;
		}
		
		if(shortMessagesToggle != null)
		{
			shortMessagesToggle.value = Registry.shortMessages;
		}

		if(achievementsListButton != null)
		{
			// The achievements list can only be opened while the user is logged in.
			achievementsListButton.isEnabled = UserDataSync.syncAgent.logged;
		}
	}
	
	public void UpdateMusicVolume()
	{
		Registry.savedMusicVolume = musicSlider.value;
	}
	
	public void UpdateSFXVolume()
	{
		Registry.savedSFXVolume = sfxSlider.value;
	}
	
	public void UpdateShowTutorial()
	{
		Audio.manager.PlaySFX("sfx_select");

		Registry.showTutorial = tutorialToggle.value;
	}

	public void UpdateShortMessages()
	{
		Audio.manager.PlaySFX("sfx_select");
		
		Registry.shortMessages = shortMessagesToggle.value;
	}
	
	public void Close()
	{
		// PlayerPrefs.Save writes pending preference changes to disk before the popup goes away.
		PlayerPrefs.Save();
		
		Audio.manager.PlaySFX("sfx_select");
		
		Destroy(gameObject);
	}
	
	public void ShowAchievement()
	{
		GameObject achievementListInstance = Instantiate(achievementPopup, Vector3.zero, Quaternion.identity) as GameObject;
		
		// The list is a child of this popup, so destroying the popup destroys the list with it.
		achievementListInstance.transform.parent = transform;
		
		achievementListInstance.transform.localScale = Vector3.one;
		achievementListInstance.transform.localPosition = Vector3.zero;
		achievementListInstance.transform.localRotation = Quaternion.identity;
	}
}
