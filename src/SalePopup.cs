/*
 * Shows a sale popup: SetSale loads a device image sized to 750 pixels high, while Update spins a
 * sun graphic and destroys the popup on a click.
 */
using UnityEngine;

public class SalePopup : MonoBehaviour
{
	public UITexture lumiaModelUIT;
	public UILabel lumiaModelUIL;
	public GameObject jappoSun;
	public const float ANGLE_PER_SEC = 30.0f;
	
	private float lifetime = 0f;
	
	
	private void Update()
	{
		jappoSun.transform.Rotate(Vector3.forward, Time.deltaTime * ANGLE_PER_SEC);
		// Left click closes the popup only after 3 seconds; right click closes it at any time.
		lifetime += Time.deltaTime * 1f;
		if( (lifetime >= 3.0f && Input.GetMouseButtonUp(0)) || Input.GetMouseButtonUp(1) )
			Destroy(this.gameObject);
	}
	
	
	public void SetSale(Device d)
	{
		lumiaModelUIT.mainTexture								= d.deviceImage;
		lumiaModelUIT.keepAspectRatio							= UIWidget.AspectRatioSource.Free;
		lumiaModelUIT.MakePixelPerfect();
		lumiaModelUIT.keepAspectRatio							= UIWidget.AspectRatioSource.BasedOnHeight;
		lumiaModelUIT.height									= 750;
		lumiaModelUIT.transform.localScale						= Vector3.zero;
	}
	
	
}
