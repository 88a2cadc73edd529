/*
 * Animates a clickable speaker. A click sets the bounce trigger unless the bounce state is already
 * playing, and animation events call PlaySoundAnimation and PlayPulmonSFX. Update pins the device
 * stand to its locator every frame, and Awake finds a ClickListener when none is assigned so Start
 * can subscribe.
 */
using UnityEngine;

public class BluetoothSpeaker : MonoBehaviour {
	public ClickListener clickListener;
	public Animator animator;
	public Transform deviceStand, deviceStandLocator;
	public ParticleSystem particles;

	void Awake(){
		if( clickListener == null)
			clickListener = GetComponentInChildren<ClickListener>();
	}

	// Use this for initialization
	void Start () {
		if( clickListener != null){
			clickListener.OnElementClicked += HandleOnElementClicked;
		}
		
		if(deviceStand != null){
			foreach(Collider c in deviceStand.GetComponentsInChildren<Collider>()){
				Destroy(c);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		if( deviceStand == null || deviceStandLocator == null )			
			return;
		deviceStand.position = deviceStandLocator.position;
	}
	
	public void PlaySoundAnimation(){
		if( particles != null ){
			// Stopping first restarts the burst from the beginning even if it is still playing.
			particles.Stop();
			particles.Play();
		}
	}
	
	public void PlayPulmonSFX(){
		Audio.manager.PlaySFX("sfx_tunz_02");
	}
	
	void HandleOnElementClicked (ClickListener sender)	{
		if(animator == null || animator.GetCurrentAnimatorStateInfo(0).IsName("bluetooth_speaaker_bounce")) return;
		animator.SetTrigger("bounce");
	}
}
