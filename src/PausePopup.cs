/*
 * Freezes game time while the popup exists: Start sets the time scale to 0 and OnDestroy sets it
 * back to 1. Every button handler returns early while a level is loading. New game and exit each
 * open a yes/no dialog, and the dialog's result comes back to a handler. For a new game the
 * handler clears the save and closes the game. For exit it saves and then loads the main screen
 * asynchronously.
 */
using UnityEngine;
using System.Collections;

public class PausePopup : MonoBehaviour 
{
	public SettingsPopup settingsPopup;
	public Transform uiRoot;
	public YesNoDialog exitConfirmDialog;
	public GameOverScreen gameOverScreen;
	public UIButton settingsButton;
	public UISprite frame;

	private AsyncOperation levelLoad;
	
	// Use this for initialization
	void Start () 
	{
		Time.timeScale = 0f;

		if(settingsButton != null)
		{
			// The settings button is clickable only when a settings prefab is assigned.
			settingsButton.isEnabled = settingsPopup != null;
		}
	}

	void OnDestroy()
	{
		Time.timeScale = 1f;
	}
	
	public void ContinuePressed()
	{
		if(Application.isLoadingLevel) return;
		
		Audio.manager.PlaySFX("sfx_select");

		Destroy(gameObject);
	}

	public void NewPressed()
	{
		if(Application.isLoadingLevel) return;
		
		Audio.manager.PlaySFX("sfx_select");

		// Passing false sets the dialog's save flag off for a new game. Exit uses the overload
		// that passes true.
		ShowYesNoDialog(false).OnDialogResult += HandleYesNoDialogNew;
	}
	
	public void ExitPressed()
	{
		if(Application.isLoadingLevel) return;
		
		Audio.manager.PlaySFX("sfx_select");

		ShowYesNoDialog().OnDialogResult += HandleYesNoDialogExit;
	}
	
	public void SettingsPressed()
	{
		if(Application.isLoadingLevel || uiRoot == null || settingsPopup == null) return;
		
		Transform settingsPopupInstance = (Instantiate(settingsPopup) as SettingsPopup).transform;
		Audio.manager.PlaySFX("sfx_select");
		
		ParentToUiRoot(settingsPopupInstance);	

		Transform obscuration = settingsPopupInstance.FindChild("Obscuration");

		if(obscuration != null)
		{
			UIButton button  = obscuration.GetComponentInChildren<UIButton>();
			
			Color col = button.defaultColor;
			// An alpha of 1/255 keeps the obscuration button almost invisible in every state. The
			// button can still receive clicks.
			col.a = 1f / 255f;
			
			button.defaultColor = col;
			
			button.hover = col;
			button.pressed = col;
			button.disabledColor = col;
		}
	}
	
	YesNoDialog ShowYesNoDialog()
	{
		return ShowYesNoDialog(true);
	}

	YesNoDialog ShowYesNoDialog(bool saveChanges)
	{
		if(uiRoot == null || exitConfirmDialog == null) return null;
		
		if(frame != null)
		{
			// The frame is hidden while a dialog is shown. Both result handlers set it back to
			// white.
			frame.color = Color.clear;
		}

		YesNoDialog yesNoDialogInstance = Instantiate(exitConfirmDialog) as YesNoDialog;
		yesNoDialogInstance.save = saveChanges;
		
		ParentToUiRoot(yesNoDialogInstance.transform);

		return yesNoDialogInstance;
	}

	IEnumerator LoadNext(string sceneName)
	{
		// The event is named NewGame when the scene is "Store" and BackToMenu for any other scene.
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent(){name="UI:PauseMenu:" + (sceneName=="Store"?"NewGame":"BackToMenu")});

		if(Application.isLoadingLevel) yield break;

		levelLoad = Application.LoadLevelAsync(sceneName);
		// With activation held back, Unity's load progress stops at 0.9. The loop waits for that
		// point and then lets the scene switch.
		levelLoad.allowSceneActivation = false;
		levelLoad.priority = 1;

		while(levelLoad.progress < 0.9f)
			yield return new WaitForEndOfFrame();

		levelLoad.allowSceneActivation = true;
	}
	
	private void HandleYesNoDialogExit(bool confirmed)
	{
		if(frame != null)
		{
			frame.color = Color.white;
		}

		if(confirmed)
		{
			// The game is saved before the main screen starts loading.
			StoreManager.instance.SaveGame();
			
			StartCoroutine(LoadNext("MainScreen"));
		}
	}
	
	private void HandleYesNoDialogNew(bool confirmed)
	{
		if(frame != null)
		{
			frame.color = Color.white;
		}

		if(confirmed)
		{
			StoreManager.instance.ClearSavedGame();
			
			StoreManager.instance.scoreUI.SendMessage("CloseGame");

			// Destroying the popup runs OnDestroy, which sets the time scale back to 1 and so
			// resumes play.
			Destroy(gameObject);
		}
	}

	void ParentToUiRoot(Transform addOn)
	{
		addOn.parent = uiRoot;
		addOn.localPosition = Vector3.zero;
		addOn.localScale = Vector3.one;
		addOn.localRotation = Quaternion.identity;
	}
}
