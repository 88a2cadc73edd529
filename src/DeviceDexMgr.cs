/*
 * Fills a device detail popup from a Device. DeviceDexSetup stores the device, writes image, name
 * and promo text on the main page, then the model name and tech specs on the specs page, and
 * resets each scroll view to its start. The populate methods all read currentDevice, so
 * DeviceDexSetup must set it first.
 */
using UnityEngine;

public class DeviceDexMgr : MonoBehaviour {

	//======= MAIN SPECS PAGE ...
	public UITexture deviceImage;
	public UILabel deviceName, deviceDescription;
	public UIGrid iconsGrid;
	public GameObject specIconPrefab;

	//======= DETAILED SPECS PAGE ...
	public UILabel deviceModelName;
	public UIGrid detailedSpecsGrid;
	public GameObject specEntryPrefab;
	
	Device currentDevice;
	
	void Start () {
	
	}
	
	public void DeviceDexSetup(Device d){
		currentDevice = d;
		PopulateMainPage();
		PopulateSpecsPage();
	}
	
	void PopulateMainPage(){
		//=======  INFO TAB ...
		deviceImage.mainTexture = currentDevice.deviceImage;
		// Free aspect lets MakePixelPerfect size the widget to the texture's native size.
		// Switching to BasedOnHeight then keeps that ratio when the height is forced to 726, so
		// the width follows the image.
		deviceImage.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		deviceImage.MakePixelPerfect();
		deviceImage.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
		deviceImage.height = 726;
		deviceName.text = currentDevice.modelName;
		deviceDescription.text = currentDevice.promoPoints;
		deviceDescription.GetComponentInParent<UIScrollView>().ResetPosition();
	}
	
	void PopulateIconsPage(){
		//======== ICONS ...
		ClearGrid(iconsGrid.transform);
		// Each feature gets one icon parented to the grid, with its local transform reset so
		// Reposition can lay it out.
		for( int i = 0; i < currentDevice.features.Count; i++) {		
			GameObject newIcon = Instantiate(specIconPrefab, Vector3.zero, Quaternion.identity) as GameObject;
			newIcon.transform.parent = iconsGrid.transform;
			newIcon.GetComponentInChildren<UITexture>().mainTexture = currentDevice.deviceImageLQ;
			newIcon.GetComponentInChildren<UILabel>().text = "###ICON-DESCR";
			newIcon.transform.localPosition = Vector3.zero;
			newIcon.transform.localRotation = Quaternion.identity;
			newIcon.transform.localScale = Vector3.one;
		}
		iconsGrid.Reposition();
	}	
	void PopulateSpecsPage(){
		//======== MODEL NAME ...
		if(deviceModelName == null){
			// When no label is assigned, the first UILabel under this object is used.
			deviceModelName = GetComponentInChildren<UILabel>();
		}
		deviceModelName.text = currentDevice.modelName;
		
		//======== DETAILED SPECS ...
		detailedSpecsGrid.GetComponentInChildren<UILabel>().text = currentDevice.techSpecs;
		detailedSpecsGrid.GetComponent<UIScrollView>().ResetPosition();
	}
	
	void ClearGrid(Transform gridT){
		// GetComponentsInChildren includes the grid's own Transform, so that one is skipped by
		// instance ID and only descendants are destroyed.
		Transform[] all = gridT.GetComponentsInChildren<Transform>();
		if(all.Length > 0){
			foreach(Transform t in all){
				if(t.GetInstanceID() != gridT.GetInstanceID()){
					Destroy(t.gameObject);
				}
			}
		}
	}
}
