/*
 * Drops the main-screen button in from above on startup. It waits one frame and then rewrites each
 * position tween to end at the place the anchor chose. It also plays a short delayed sound. Its
 * sign callback either logs the user out and refreshes the main screen, or opens a single popup
 * under the UI root.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Main screen u.i button. Scripte for the buttons of the main screen like Insegna and Settings, handles the animations of their appereance.
/// </summary>
public class MainScreenUIButton : MonoBehaviour 
{
	public GameObject callbackPopupPrefab;
	
	TweenPosition[] tweenPos;
	private UIRoot uiRoot;
	UIAnchor anchor;

	GameObject settingsPopupGO;
	
	void Awake()
	{
		tweenPos = GetComponents<TweenPosition>();
		anchor = GetComponent<UIAnchor>();
	}
	
	void Start()
	{
		StartCoroutine(Tween());
	}

	// On main screen startup, makes the button fall from the top.
	IEnumerator Tween()
	{
		anchor.runOnlyOnce = true;
		// The wait lets the anchor place the button first, so localPosition below is the final
		// layout position.
		yield return new WaitForEndOfFrame();
		
		anchor.runOnlyOnce = true;
		
		foreach(TweenPosition tp in tweenPos)
		{
			// A tween with almost zero duration only has its target x moved to the button's
			// column, and its y stays. Any other tween runs from its own start height to the
			// anchored position.
			if(tp.duration < 0.01)
			{
				tp.to = new Vector2(transform.localPosition.x, tp.to.y);
			}
			else
			{
				tp.from = new Vector2(transform.localPosition.x, tp.from.y);
				tp.to = transform.localPosition;
				tp.ResetToBeginning();
			}
			
			tp.PlayForward();
		}
	}
	
	public void PlaySignSound() 
	{
		// The delay is 0.005 seconds, so the sound starts one wait step after the call.
		StartCoroutine(PlayInsegna(0.005f));
	}
	
	IEnumerator PlayInsegna(float delay) 
	{
		yield return new WaitForSeconds(delay);		
		Audio.manager.PlaySFX("sfx_sign_drop");
	}

	public void LogSignCallback()
	{
		if(UserDataSync.syncAgent.logged)
		{
			UserDataSync.syncAgent.LogOut();
			MainScreenCtrl.controller.UpdateUI();
		}
		else
		{
			ShowSetting();
		}
	}

	public void ShowSetting() {
		// Only one popup can exist at a time. After the popup is destroyed, Unity's null
		// comparison is true again, so a new one can open.
		if(settingsPopupGO != null) return;
		
		if(uiRoot == null)
		{
			uiRoot = GetComponentInParent<UIRoot>();
		}
		settingsPopupGO = Instantiate(callbackPopupPrefab, Vector3.zero, Quaternion.identity) as GameObject;		
		// The popup goes under the UI root with its local transform reset, so it sits at the
		// root's centre at unit scale.
		settingsPopupGO.transform.parent = uiRoot.transform;		
		settingsPopupGO.transform.localPosition = Vector3.zero;
		settingsPopupGO.transform.localScale = Vector3.one;
		settingsPopupGO.transform.rotation = Quaternion.identity;
	}
}
