/*
 * Creates the pause popup under the given UI root. It does nothing while the store is in tutoring
 * mode or if either reference is missing.
 */
using UnityEngine;

public class PauseButtonManager : MonoBehaviour 
{
	/// <summary>
	/// Canvas
	/// </summary>
	public Transform uiRoot;
	public PausePopup pauseMenu;

	/// <summary>
	/// Shows the pause menu.
	/// </summary>
	public void ShowPauseMenu()
	{
		if(StoreManager.instance != null && StoreManager.instance.tutoring) return;

		if( uiRoot == null || pauseMenu == null ) return;

		PausePopup pauseMenuInstance = Instantiate(pauseMenu) as PausePopup;

		// The popup gets the root so it can parent its own dialogs and settings to it.
		pauseMenuInstance.uiRoot = uiRoot;

		Transform trans = pauseMenuInstance.transform;
		// The local transform is reset so the popup sits at the root's origin at unit scale.
		trans.parent = uiRoot;
		trans.localPosition = Vector3.zero;
		trans.localScale = Vector3.one;
		trans.localRotation = Quaternion.identity;
	}
	
}
