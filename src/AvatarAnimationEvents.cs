/*
 * Drives a character's idle behaviour from animation events. Each call of PlayLookAroundAnimation
 * counts an idle loop, and once the count reaches a random threshold it turns the character toward
 * the first nearby device. It then plays a clip chosen by the character's gender and the walker's
 * hasty flag. PlayClientSFX plays a voice effect matching the mood state on animator layer 0, but
 * only while some enabled child renderer is visible. Start must run before either event, since it
 * caches the sibling components and picks the first threshold.
 */
using UnityEngine;
using PathologicalGames;
using System;

public class AvatarAnimationEvents : MonoBehaviour {

	private int idleLoops;
    private CharacterAvatar avatar;
    private Animator animator;
    private Walker walker;
    private Customer customer;

    /// <summary>
    /// Idle loops to wait before the next look-around. Start and each trigger reset it to 1 or 2
    /// for thieves and 4 to 7 for others, since the int Random.Range excludes its upper bound.
    /// </summary>
    private int nextLookAround = 5;
    private string[] burpSFX = new string[] { "sfx_stinky_burp_01", "sfx_stinky_burp_02", "sfx_stinky_fart_01", "sfx_stinky_fart_02" };


    Vector3[] cacheV3A = new Vector3[0];

	void Start () {
        avatar = GetComponentInChildren<CharacterAvatar>();
        walker = GetComponentInChildren<Walker>();
		customer = GetComponentInChildren<Customer>();
		animator = GetComponentInChildren<Animator>();

        nextLookAround = avatar.gender == CharacterAvatar.Gender.Thief ? UnityEngine.Random.Range(1, 3) : UnityEngine.Random.Range(4, 8);
	}

	public void PlayLookAroundAnimation(){
        // While the walker is not heading toward devices, or the customer is queued at the store,
        // the event returns at once without counting the loop.
        if (walker != null && !walker.headTowardsDevices) return;
        if (customer != null && StoreManager.instance != null && StoreManager.instance.IsCustomerInQueue(customer)) return;

        // Example: with nextLookAround at 5, calls one to five raise idleLoops from 0 to 5 and the
        // sixth call triggers, so a trigger comes once every threshold plus one calls.
        if (idleLoops >= nextLookAround){

            if (avatar.gender == CharacterAvatar.Gender.Stink && burpSFX.Length > 0)
            {
                Audio.manager.PlaySFX(burpSFX[UnityEngine.Random.Range(0, burpSFX.Length)]);
            }
            
            idleLoops = 0;
            nextLookAround = avatar.gender == CharacterAvatar.Gender.Thief ? UnityEngine.Random.Range(1, 3) : UnityEngine.Random.Range(4, 8);

            // Any exception while turning or playing is swallowed, so the counter and threshold
            // reset above still hold.
            try
            {
                bool noneNear = false;

                if (avatar != null)
                {
                    cacheV3A = avatar.NearDevices();
                    if (cacheV3A.Length > 0)
                    {
                        // The target's height is set to the avatar's own, so LookAt only turns the
                        // character around its vertical axis instead of tilting it.
                        cacheV3A[0].y = avatar.transform.position.y;
                        avatar.transform.LookAt(cacheV3A[0], Vector3.up);
                    }
                    else
                    {
                        noneNear = true;
                    }
                }
                else
                {
                    noneNear = true;
                }

                // Thieves steal when a device is near and look around otherwise. For others, a
                // Stink avatar always scratches, no nearby device gives look_around, a hasty
                // walker gives hasty, and otherwise one of the two look_devices clips plays at
                // even odds.
                if (avatar.gender == CharacterAvatar.Gender.Thief)
                {
                    (animator ?? (animator = GetComponentInChildren<Animator>())).Play(noneNear ? "look_around" : "thief_steal");
                }
                else
                {
                    (animator ?? (animator = GetComponentInChildren<Animator>())).Play(noneNear || (avatar != null && avatar.gender == CharacterAvatar.Gender.Stink) ? (avatar != null && avatar.gender == CharacterAvatar.Gender.Stink ? "stinky_scratch" : "look_around") : (walker != null && walker.hasty ? "hasty" : (UnityEngine.Random.Range(0, 2) == 0 ? "look_devices" : "look_devices_alt")));
                }

                if (walker != null && walker.hasty)
                {
                    // Only Male and Female hasty walkers broadcast the think balloon, in the array
                    // form that Balloon.ShowBalloon(object[]) accepts, with a 1.5 second life.
                    if (avatar.gender == CharacterAvatar.Gender.Male || avatar.gender == CharacterAvatar.Gender.Female)
                        walker.BroadcastMessage("ShowBalloon", new object[]{
                            BalloonType.Think,
                            BalloonIcon.Hurried,
                            1.5f
                        });
                }
            }
            catch
            {
            }
        }
        else {
            idleLoops++;
        }
	}

	public void PlayClientSFX(){
		if(animator != null){
			Renderer[] ren = GetComponentsInChildren<Renderer>();	
			// The first enabled, visible renderer decides, and break stops the loop after it, so
			// at most one sound plays per event. Nothing plays if no renderer is on screen or the
			// state is none of the four moods.
			foreach(Renderer r in ren ){
				if(r.enabled && r.isVisible){
					if(animator.GetCurrentAnimatorStateInfo(0).IsName("angry")){
						Audio.manager.PlaySFX("sfx_voice_angry");
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).IsName("happy")){
						Audio.manager.PlaySFX("sfx_voice_happy");
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).IsName("discontent")){
						Audio.manager.PlaySFX("sfx_voice_discontent");
					}
					else if(animator.GetCurrentAnimatorStateInfo(0).IsName("enthusiastic")){
						Audio.manager.PlaySFX("sfx_voice_enthusiastic");
					}
					break;
				}
			}
		}
	}
}
