/*
 * Animates an avatar's eyes or mouth by setting the texture offset of its first renderer to zero
 * for a short random time, then back to 0.5. Eyes loop from Start. The mouth loops only while
 * layer 0 of the child Animator is in the talk, angry, happy or discontent state.
 */
using System;
using UnityEngine;
using System.Collections;

public class EyesBlink : MonoBehaviour {
	
	public enum AnimatedPart {
		Eyes = 0,
		Mouth = 1
	}
	
	public float rate = 10.0f;
	public float minDuration = 0.001f;
	public float maxDuration = 0.25f;
	
	public AnimatedPart animatedPart;
	
	private CharacterAvatar avatar;
	private bool isAnimating;

	private Animator animator;
	
	private float _blinkMaxDuration {
		get {
			// The longest blink is maxDuration clamped between minDuration and one beat period; at
			// rate 10 that cap is 6 seconds.
			return Mathf.Clamp(maxDuration, minDuration, 60.0f / rate);
		}
	}
	
	void Start() {
		avatar = GetComponent<CharacterAvatar>();

		if (animatedPart == AnimatedPart.Eyes) {
			StartCoroutine(StartBlinking());
		}

		animator = GetComponentInChildren<Animator>();
	}

	void Update() {
		if (animatedPart == AnimatedPart.Mouth && animator != null) {
			if (animator.GetCurrentAnimatorStateInfo(0).IsName("talk") || animator.GetCurrentAnimatorStateInfo(0).IsName("angry") || animator.GetCurrentAnimatorStateInfo(0).IsName("happy") || animator.GetCurrentAnimatorStateInfo(0).IsName("discontent")){
				if (!isAnimating) {
					StopCoroutine(StartBlinking());
					StartCoroutine(StartBlinking());
				}
			}else{
				// Clearing isAnimating lets the loop end after its current wait and animation.
				if (isAnimating) {
					isAnimating = false;
					StopCoroutine(StartBlinking());
				}
			}
		}

	}
	
	IEnumerator StartBlinking() {
		isAnimating = true;
		
		while (isAnimating) {
			//calculate randomness
			float waitTime = (60.0f - _blinkMaxDuration * rate) / rate;
			waitTime = UnityEngine.Random.Range(waitTime * UnityEngine.Random.Range(0.8f, 1.0f), waitTime);
			
			//wait
			yield return new WaitForSeconds(waitTime);
			
			//animate
			yield return StartCoroutine(Animation());
		}
		
		isAnimating = false;
		
	}
	
	IEnumerator Animation() {
		Renderer rndr = null;
		try {
			switch (this.animatedPart) {
			case AnimatedPart.Eyes :
				rndr = avatar.eyes[0];
				break;
			case AnimatedPart.Mouth :
				rndr = avatar.mouth[0];
				break;
			}
		}catch {
			yield break;
		}

		if (rndr != null) {
			rndr.material.mainTextureOffset = Vector2.zero;
			float blinkDuration = UnityEngine.Random.Range(minDuration, _blinkMaxDuration);
			
			yield return new WaitForSeconds(blinkDuration);
			
			rndr.material.mainTextureOffset = Vector2.up * 0.5f;
		}
		
	}
}
