/*
 * Sets up one row of a device list: the model name, a thumbnail kept at its designed width with
 * the texture's aspect, and a right-aligned run of highlight icons, each with a sprite and
 * background colour per IconTypes value. ChooseDevice grants an achievement and asks ancestors to
 * select this device and switch the popup to the LumiaDex state.
 */
using UnityEngine;

public class DeviceListEntry : MonoBehaviour {
	public UILabel modelLabel;
	public UITexture modelThumbUIT;
	public UISprite[] featureIcons;
	public UIAtlas iconAtlas;
	Device _device;
	
	public void Setup(Device d){
		_device = d;
		modelLabel.text = _device.modelName;
		
		//Get the same size as in Unity and make it Pixel Perfect
		int sizeInUnity = modelThumbUIT.width;
		modelThumbUIT.keepAspectRatio = UIWidget.AspectRatioSource.Free;
		modelThumbUIT.mainTexture = _device.deviceImageLQ;
		modelThumbUIT.MakePixelPerfect();
		// The width read before MakePixelPerfect is restored under BasedOnWidth, so the height
		// follows the texture's aspect.
		modelThumbUIT.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
		modelThumbUIT.width = sizeInUnity;
		
		
		// With no highlights, nothing below runs, and every icon slot keeps its prefab state.
		if(_device.highligths.Length > 0){			
			// diff counts the slots beyond the highlight count. Those leading slots are destroyed
			// and the rest take highlights in order. Example: 4 slots and 3 highlights give diff
			// 1, so slot 0 is removed and slots 1 to 3 show highlights 0 to 2.
			int diff = featureIcons.Length - _device.highligths.Length;
			for(int i = 0; i < featureIcons.Length; i++){
				if( i < diff ){
					//Destroy parent GO ...
					Destroy(featureIcons[i].transform.parent.gameObject);
				}
				else{
					// sp is the icon itself, and its parent's sprite is the coloured background,
					// the same parent that is destroyed for unused slots.
					UISprite sp = featureIcons[i].GetComponent<UISprite>();
					UISprite bg = featureIcons[i].transform.parent.GetComponent<UISprite>();
					// With more highlights than slots, diff is negative and the clamp gives 0, so
					// slot i shows highlight i and the surplus highlights are not shown.
					switch(_device.highligths[i-Mathf.Clamp( diff, 0, diff) ]){
						case IconTypes.QuadCoreCPU:
						#region QuadCoreCPU
							sp.spriteName = "icon_quadCore";
							bg.color = new Color( 242f/255, 148f/255, 0 );								
							break;
						#endregion
						case IconTypes.SuperSensitiveTouch:
						#region SuperSensitiveTouch
							sp.spriteName = "icon_superSensitive";
							bg.color = new Color( 0, 146f/255, 210f/255 );								
							break;
						#endregion
						case IconTypes.BigSizeScreen:
						#region BigSizeScreen
							sp.spriteName = "icon_bigScreen";
							bg.color = new Color( 246f/255, 40f/255, 122f/255 );								
							break;
						#endregion
						case IconTypes.BatteryPerformance:
						#region BatteryPerformance
							sp.spriteName = "icon_batteryPerformance";
							bg.color = new Color( 242f/255, 148f/255, 0 );								
							break;
						#endregion
						case IconTypes.DigitalCompass:
						#region DigitalCompass
							sp.spriteName = "icon_compass";
							bg.color = new Color( 24f/255, 175f/255, 164f/255);								
							break;
						#endregion
						case IconTypes.SophisticatedDesign:
						#region SophisticatedDesign
							sp.spriteName = "icon_design";
							bg.color = new Color( 24f/255, 175f/255, 164f/255);								
							break;
						#endregion
						case IconTypes.Lightweight:
						#region Lightweight
							sp.spriteName = "icon_weigh";
							bg.color = new Color( 0, 80f/255, 157f/255);								
							break;
						#endregion
						case IconTypes.InterchangeableCovers:
						#region InterchangeableCovers
							sp.spriteName = "icon_cover";
							bg.color = new Color( 86f/255, 142f/255, 212f/255);								
							break;
						#endregion
						case IconTypes.FastInternetConnection:
						#region FastInternetConnection
							sp.spriteName = "icon_internet";
							bg.color = new Color( 0, 80f/255, 157f/255);
							break;
						#endregion
						case IconTypes.APP_MapAndNavigator:
						#region APP_MapAndNavigator
							sp.spriteName = "icon_navigator";
							bg.color = new Color( 60f/255, 158f/255, 0 );
							break;
						#endregion
						case IconTypes.APP_NokiaMusic:
						#region APP_NokiaMusic
							sp.spriteName = "icon_music";
							bg.color = new Color( 207f/255, 39f/255, 140f/255 );
							break;
						#endregion
						case IconTypes.APP_Office13:
						#region APP_Office13
							sp.spriteName = "icon_office";
							bg.color = new Color( 235f/255, 59f/255, 0 );
							break;
						#endregion
						case IconTypes.WirelessCharging:
						#region WirelessCharging
							sp.spriteName = "icon_recharge";
							bg.color = new Color( 150f/255, 190f/255, 12f/255 );
							break;
						#endregion
						case IconTypes.CameraPerformance:
						#region CameraPerformance
							sp.spriteName = "icon_front_camera-001";
							bg.color = new Color( 150f/255, 190f/255, 12f/255 );
							break;
						#endregion
						case IconTypes.FrontalCameraPerformance:
						#region FrontalCameraPerformance
							sp.spriteName = "icon_front_camera";
							bg.color = new Color( 60f/255, 158f/255, 0 );
							break;
						#endregion
						case IconTypes.UpdatedSystem:
						#region UpdatedSystem
							sp.spriteName = "icon_W8";
							bg.color = new Color( 128f/255, 52f/255, 137f/255 );
							break;
						#endregion
						// None and unlisted values leave the slot's sprite and colour unchanged.
						case IconTypes.None:
						default:
							break;
					}
				}
			}
		}
	}
	
	public void ChooseDevice(){
		// Before Setup has stored a device, choosing does nothing.
		if(_device != null){
			UserDataSync.syncAgent.GrantAchievement(AchievementsV0.TimeToStudy);
			// Both messages use DontRequireReceiver, so with no listening ancestor only the
			// achievement takes effect.
			SendMessageUpwards("SetCurrentDevice", _device, SendMessageOptions.DontRequireReceiver);
			SendMessageUpwards("ChangeState", TVPopup.LumiapediaState.LumiaDex, SendMessageOptions.DontRequireReceiver);
		}
	}
}
