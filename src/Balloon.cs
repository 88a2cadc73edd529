/*
 * Shows a speech or thought balloon holding one icon sprite from Registry.balloonIcons, plays that
 * icon's sound, and can hide the balloon after a delay. The object[] overload lets SendMessage or
 * BroadcastMessage callers pass type, icon and an optional lifetime in one argument. It dispatches
 * to the typed overloads, which all end in ShowBalloon(BalloonType, int). Awake hides everything
 * and starts an endless pulsing scale.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Balloon : MonoBehaviour {

	public SpriteRenderer balloon, cloud, iconCanvas;

    [HideInInspector]
    public List<int> forbiddenBalloons = new List<int>();

    public int icon {
        set {
            // A negative value clears the sprite; any other value indexes Registry.balloonIcons
            // directly.
            if (value < 0)
                iconCanvas.sprite = null;
            else
                iconCanvas.sprite = Registry.balloonIcons[value];
        }
    }
	
	// Use this for initialization
	void Awake () {
        HideBalloon();
        iTween.ScaleBy(gameObject, iTween.Hash("time", .5f, "amount", Vector3.one*1.05f,
                                               "easetype", iTween.EaseType.easeInOutSine, "looptype", iTween.LoopType.pingPong));
	}
	
	
	public void ShowBalloon(object[] args){
		// Arrays with fewer than two entries or the wrong types are ignored. A third entry is used
		// only when it is a float; without it the balloon stays until hidden.
		if( args.Length >= 2 && args[0] is BalloonType && (args[1] is int || args[1] is BalloonIcon) ){
			if( args.Length > 2 && args[2] is float){
				if(args[1] is int){
					ShowBalloon((BalloonType)args[0], (int)args[1],(float) args[2]);
				}
				else{
					ShowBalloon((BalloonType)args[0], (BalloonIcon)args[1],(float) args[2]);
				}
			}
			else{
				if(args[1] is int){
					ShowBalloon((BalloonType)args[0], (int)args[1]);
				}
				else{
					ShowBalloon((BalloonType)args[0], (BalloonIcon)args[1]);
				}
			}
		}
	}
	
	public void ShowBalloon(BalloonType type, BalloonIcon icon, float life){
		ShowBalloon(type,(int) icon, life);
	}
	
	public void ShowBalloon(BalloonType type, int icon, float life){
		ShowBalloon(type, icon);
		// The timer starts only after the show, because the show's StopAllCoroutines would
		// otherwise cancel it at once.
		StartCoroutine( AutoHideBalloon(life) );
	}
	
	public void ShowBalloon(BalloonType type, BalloonIcon icon){		
		ShowBalloon(type,(int) icon);
	}
	
	public void ShowBalloon(BalloonType type, int icon){

        if (forbiddenBalloons.Contains(icon))
            return;

        // An earlier timed balloon's hide is dropped, and hiding first ensures only one of the
        // talk or think shapes shows.
        StopAllCoroutines();
        HideBalloon();
		switch(type){
			case BalloonType.Talk:
				balloon.enabled = true;
			break;
			
			case BalloonType.Think:
				cloud.enabled = true;
			break;
		}
		
		iconCanvas.enabled = true;
		iconCanvas.sprite = Registry.balloonIcons[icon];	
		PlaySound(icon);
	}
	
	public void HideBalloon(){
		balloon.enabled = iconCanvas.enabled = cloud.enabled = false;
	}
	
	public void PlaySound(int icon){
		string file = string.Empty;
		// Only icon indices 0 to 4 have a sound file here.
		switch(icon){
			case 0:
				file = "sfx_client_hasty";
			break;
			case 1:
				file = "sfx_baloon_angry";
			break;
			case 2:
				file = "sfx_baloon_discontent";
			break;
			case 3:
				file = "sfx_baloon_enthusiastic";
			break;		
			case 4:
				file = "sfx_baloon_happy";
			break;
			default:
				break;
		}
		Audio.manager.PlaySFX(file);
	}	
	
	IEnumerator AutoHideBalloon(float life){
		yield return new WaitForSeconds(life);
		yield return new WaitForEndOfFrame();
		HideBalloon();
	}
}
