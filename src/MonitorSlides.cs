/*
 * Cycles a monitor through four slides laid out as quadrants of one texture by tweening the
 * material's texture offset. Every changeRate seconds an iTween value tween runs for a quarter of
 * that period. Slide applies each step, and SlideComplete advances currSlide, which nextSlide
 * wraps from 3 back to 0.
 */
using UnityEngine;

public class MonitorSlides : MonoBehaviour {
	public Renderer slideRenderer;
	public float changeRate = 4f;
	int currSlide;
	Vector2[] slidesOffset;
	
	void Start () {
		slidesOffset = new Vector2[4]{
			new Vector2(0,.5f),
			new Vector2(.5f,.5f),
			new Vector2(.5f,0),
			new Vector2(0,0),
		};
		
		slideRenderer.material.mainTextureOffset = slidesOffset[currSlide];
		InvokeRepeating("ChangeSlides", changeRate, changeRate);
	}
	
	void ChangeSlides(){
		iTween.ValueTo( slideRenderer.gameObject, 
			iTween.Hash("from", slidesOffset[currSlide], "to", slidesOffset[nextSlide], "time", changeRate/4,
			"easetype", iTween.EaseType.easeOutQuart,
            "onupdate", "Slide", "onupdatetarget", gameObject,
            "oncomplete", "SlideComplete", "oncompletetarget", gameObject)
        );
	}
	
	void Slide(Vector2 texOffset){
		slideRenderer.material.mainTextureOffset = texOffset;
	}
	
	void SlideComplete(){
		currSlide = nextSlide;
	}
	
	int nextSlide {
		get{
			return currSlide < slidesOffset.Length - 1 ? currSlide + 1 : 0;
		}
	}
}
