using UnityEngine;

/// <summary>
/// The quit confirmation UserDataSync opens on Escape: Yes quits; No closes it and lets Escape
/// open it again.
/// </summary>
public class QuitConfirmPopup : MonoBehaviour {

	public void Yes() {
		Application.Quit();
	}

	public void No() {
		UserDataSync.syncAgent.popupIsVisible = false;
		Destroy(gameObject);
	}
}
