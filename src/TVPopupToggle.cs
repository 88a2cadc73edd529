/*
 * Ties a page tab to a page index taken from the first character of the object's name, so a name
 * starting with 2 gives index 2, and Awake throws if that character is not a digit. A click sends
 * GoToPage upward with the index, and UpdateState checks the toggle only when the given index
 * matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class TVPopupToggle : MonoBehaviour {
	
	public Transform targetPage;
	int pageIndex;
	
	UIToggle pageToggle;
	UIButton pageBtn;
	
	
	void Awake(){
		pageToggle = GetComponent<UIToggle>();
		pageBtn = GetComponent<UIButton>();
		pageToggle.optionCanBeNone = false;
		pageIndex = int.Parse(name.Substring(0,1));
		List<EventDelegate> evntList = new List<EventDelegate>();	
		// The click handler is added only when the toggle has no onChange delegates.
		if(pageToggle.onChange.Count == 0){
			evntList.Add( new EventDelegate(new EventDelegate.Callback(ChangePage)));
			pageBtn.onClick.AddRange(evntList);
		}
	}
	
	void ChangePage(){
		SendMessageUpwards("GoToPage", pageIndex, SendMessageOptions.DontRequireReceiver);
	}
	
	public void UpdateState(int index){
		pageToggle.value = ( index == pageIndex );
	}
}
