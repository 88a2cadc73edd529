using UnityEngine;

/// <summary>
/// The main screen: login sign and best score labels, Play and Avatar buttons.
/// </summary>
public class MainScreenCtrl : MonoBehaviour {

	// This scene's instance
	public static MainScreenCtrl controller;

	public UILabel loginLabel;
	public UILabel bestScoreLabel;

	void Awake() {
		controller = this;
	}

	void OnDestroy() {
		if(controller == this)
			controller = null;
	}

	void Start() {
		UpdateUI();
	}

	public void UpdateUI() {
		loginLabel.text = UserDataSync.syncAgent.logged ? UserDataSync.syncAgent.username : LocalizationService.GetString("mainScreenLogin");
		bestScoreLabel.text = Registry.bestScore.ToString();
	}

	// A saved avatar goes straight to the store, else the avatar has to be made first
	public void Play() {
		if(CharacterAvatar.defaultPresent)
			SceneLoader.instance.LoadStore();
		else
			SceneLoader.instance.LoadAvatarCustomization();
	}

	public void EditAvatar() {
		SceneLoader.instance.LoadAvatarCustomization();
	}
}
