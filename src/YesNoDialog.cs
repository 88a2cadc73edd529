using UnityEngine;

/// <summary>
/// Confirmation dialog of the pause menu: "save and exit?" or "discard this game?".
/// </summary>
public class YesNoDialog : MonoBehaviour {

	public event System.Action<bool> OnDialogResult;

	public bool save;
	public UILabel questionLabel;

	void Start() {
		questionLabel.text = LocalizationService.GetString(save ? "yesNoSaveAndExit" : "yesNoDiscardGame");
	}

	public void Yes() {
		Close(true);
	}

	public void No() {
		Close(false);
	}

	private void Close(bool result) {
		if(OnDialogResult != null)
			OnDialogResult(result);
		Destroy(gameObject);
	}
}
