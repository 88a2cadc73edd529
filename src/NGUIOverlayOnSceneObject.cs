/*
 * Keeps a UI element over a 3D target by mapping the target's main-camera viewport position into
 * the parent's local space.
 */
using UnityEngine;

public class NGUIOverlayOnSceneObject : MonoBehaviour {
    
    public Transform target;
    
    private Transform t;
    private Vector3 cacheV3 = new Vector3();
    private Vector2 nguiScreenResolution = Vector2.one;
    
    void Awake() {
        t = this.transform;

		float scale = this.t.parent.localScale.x;
		Camera cam = this.t.parent.GetComponentInChildren<Camera>();
		
		// Width and height of the parent camera's view at depth 10, divided by the parent's x
		// scale, give the full screen's size in local units.
		nguiScreenResolution.x = Vector3.Distance(cam.ViewportToWorldPoint(new Vector3(0f, 0f, 10f)), cam.ViewportToWorldPoint(new Vector3(1f, 0f, 10f))) / scale;
		nguiScreenResolution.y = Vector3.Distance(cam.ViewportToWorldPoint(new Vector3(0f, 0f, 10f)), cam.ViewportToWorldPoint(new Vector3(0f, 1f, 10f))) / scale;
    }
    
    void LateUpdate() {
        if (target == null) {
            return;
        }
        
        cacheV3 = Camera.main.WorldToViewportPoint(target.position);
		// The viewport range 0..1 is centred to -0.5..0.5 and then scaled: viewport x 0.75 with
		// width 800 gives local x 200.
		cacheV3.x -= 0.5f;
		cacheV3.x *= nguiScreenResolution.x;

		cacheV3.y -= 0.5f;
		cacheV3.y *= nguiScreenResolution.y;


		this.transform.localPosition = cacheV3;
    }
}
