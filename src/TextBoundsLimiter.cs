/*
 * Shrinks this object each frame from its starting scale until its child renderer fits maxWidth,
 * measured unrotated; a maxWidth of 0 or less leaves it alone.
 */
using UnityEngine;

public class TextBoundsLimiter : MonoBehaviour 
{

	public float        maxWidth; //setting maximum of 0 value
							      //ignores shrinking
	private Renderer    r;
    private Transform   t;
    private Vector3     initialScale;
    private Quaternion  cacheQ;
	
    void Start () 
	{
		r = GetComponentInChildren<Renderer>();
		if (r == null) 
		{
			Destroy(this);
		}
        t = transform;
		initialScale = t.localScale;
	}
	
	void LateUpdate() 
	{
		if (maxWidth <= 0 || r == null) { return; }
		
        cacheQ = t.rotation;
        t.rotation = Quaternion.identity;
        
        t.localScale = initialScale;
		    while (r.bounds.size.x > maxWidth) 
		    {
		        // Example: width 12 with maxWidth 10 takes four 5% steps, ending near 9.77.
		        t.localScale *= 0.95f;
		    }
            t.rotation = cacheQ; 
	}
}
