/*
 * Plays a sound and punches or shakes two pad objects with iTween when its ClickListener reports a
 * click, ignoring clicks while a dialogue runs or an earlier animation is still going.
 * CompeteAnimation clears the animating flag, called by pad1's punch completion or by a timed
 * Invoke.
 */
using UnityEngine;

public class Xbox : MonoBehaviour {

	public GameObject pad0, pad1;
	public ClickListener clickListener;
	
	private bool animating;
	public bool punch = true;
	public bool isXbox = true;
	
	private void Awake() {
		
		// The click handler is hooked up only if a listener is assigned at load.
		if (clickListener != null) clickListener.OnElementClicked += HandleOnElementClicked;
		
		}
	
	public void Animate(){
		
		// isXbox picks both the clip and the second argument, 1.5 or 0.5.
		Audio.manager.PlaySFX(isXbox == true ? "sfx_xbox_achieve" : "sfx_headphones_dubstep", isXbox == true ? 1.5f : .5f);
		
		animating = true;
		// Only pad1's punch reports completion; without it the animation ends at the same time.
		if(!punch || pad1 == null) Invoke("CompeteAnimation", 2.05f);
		
		if(pad0 != null){
			// pad0's 1.8 s punch ends before pad1's delayed 2 s one, so pad1's completion marks
			// the end.
			if(punch) iTween.PunchPosition(pad0, iTween.Hash("time", 1.8f, "y", 0.25f, "space", Space.World));
			if(isXbox) iTween.ShakeRotation(pad0, iTween.Hash("delay", 0.05f,"time", 1.5f, "z", 10f));
		}
		
		if(pad1 != null){
			if(punch) iTween.PunchPosition(pad1, iTween.Hash("delay", 0.05f, "time", 2f, "y", 0.25f, "space", Space.World, "oncompletetarget", this.gameObject, "oncomplete", "CompeteAnimation"));
			if(isXbox) iTween.ShakeRotation(pad1, iTween.Hash("delay", 0.05f,"time", 1.5f, "z", 10f));
		}
	}
	
	private void CompeteAnimation(){
		
		animating = false;
	}
	
	private void HandleOnElementClicked(ClickListener sender) {
		
		// to avoid error
		if(StoreManager.instance != null && StoreManager.instance.dialogueSystem != null && StoreManager.instance.dialogueSystem.IsDialogueOnGoing) {
			return;
		}
			
		// Clicks during an animation are dropped, not queued.
		if(animating)
			return;
		
		Animate();
		}
}
