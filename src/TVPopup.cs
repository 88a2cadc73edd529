/*
 * Runs a popup with three states: device list, device detail and closed. It opens from a click
 * listener when nothing else is going on. ChangeState is the one place that sets the input
 * blocker, the panel alpha and camera panning for each state. The device and legend grids fill
 * only while empty, and closing clears the device list. The detail view is split into pages.
 * Buttons, a centre-on-child drag and toggle broadcasts share currentPage.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class TVPopup : MonoBehaviour 
{
	public enum LumiapediaState
	{
		DeviceList = 0,
		LumiaDex,
		Closed
	}

	public LayerMask layerMask;
	
	public UIPanel deviceListPanel;
	public UIPanel deviceDexPanel;
	
	public GameObject deviceEntryPrefab;
	public GameObject legendEntryPrefab;
	
	public SpriteRenderer arrow;
	
	public UIButton[] buttons;

	public BoxCollider storeInputBlockerCol;

	/// <summary>
	/// The event starts as an empty delegate, so ChangeState can invoke it without a null check.
	/// </summary>
	public event System.Action OnLumiadexClosed = () => {};

	public DialogueSystem dSys;
	public ClickListener clickListener;
	
	/// <summary>
	/// Start applies whatever value this field holds, so a scene can open the popup in any state.
	/// </summary>
	public LumiapediaState currState = LumiapediaState.Closed;
	
	private UIPanel rootPopupPanel;

	private UIGrid deviceGrid;
	private UIGrid legendGrid;

	private Device currentDevice;

	private DeviceDexMgr lumiaDexMgr;

	/// <summary>
	/// This is an index into childPages, and toggles.Length decides where the last page is.
	/// </summary>
	private int currentPage = 0;

	public UIToggle[] toggles;

	private UICenterOnChild childCenterer;
	public Transform[] childPages;
	private TweenScale deviceListPanelTS;
	
	// Use this for initialization
	void Start () 
	{
		if(clickListener != null)
		{
			clickListener.OnElementClicked += HandleOnElementClicked;
		}

		rootPopupPanel = GetComponent<UIPanel>();

		if(storeInputBlockerCol != null)
		{
			storeInputBlockerCol.enabled = false;
		}

		childCenterer = GetComponentInChildren<UICenterOnChild>();
		childCenterer.onCenter += DragFinishCallback;

		// The pages are the centerer's children, in sibling order.
		childPages = new Transform[childCenterer.transform.childCount];
		for(int i = 0; i < childPages.Length; i++)
		{
			childPages[i] = childCenterer.transform.GetChild(i);
		}

		UIGrid[] grids = GetComponentsInChildren<UIGrid>();
		// A grid whose name contains "device", in any case, becomes the device grid. Every other
		// grid becomes the legend grid, and the last one found wins.
		foreach(UIGrid grid in grids)
		{
			if(grid.name.ToLower().Contains("device"))
			{
				deviceGrid = grid;
			}
			else
			{
				legendGrid = grid;
			}
		}

		deviceListPanelTS = deviceListPanel.GetComponentInChildren<TweenScale>();
		
		// The start state is applied only after all references are found, because ChangeState uses
		// them.
		ChangeState(currState);
		
		if(arrow != null)
		{
			iTween.MoveBy(arrow.gameObject, iTween.Hash("time", 1f, "islocal", true));
		}
	}

	void Update()
	{
	}

	private void HandleOnElementClicked (ClickListener obj)
	{
		// The popup opens only from the closed state, only with no dialogue running, and only
		// while a store manager exists whose seller is not about to annoy.
		if(currState != LumiapediaState.Closed || dSys.IsDialogueOnGoing || StoreManager.instance == null || StoreManager.instance.sellerIsGoingToAnnoy) return;

		ChangeState(LumiapediaState.DeviceList);
	}

	void ChangeState(LumiapediaState state)
	{
		currState = state;

		// Store input is blocked in every open state. The root panel is fully hidden only when
		// closed.
		storeInputBlockerCol.enabled = currState != LumiapediaState.Closed;

		rootPopupPanel.alpha = currState == LumiapediaState.Closed ? 0f : 1f;

		// Camera panning is turned off first and turned back on only in the Closed case.
		CameraPanZoom.allow = false;

		switch(currState)
		{
		case LumiapediaState.Closed:
			CameraPanZoom.allow = true;

			// Clearing on close means the next opening fills the list again from Registry.devices.
			ClearDeviceList();
			OnLumiadexClosed();
			break;
		case LumiapediaState.DeviceList:
			deviceDexPanel.alpha = 0f;

			StartCoroutine(ShowDeviceList());
			break;
		case LumiapediaState.LumiaDex:
			deviceListPanel.alpha = 0f;
			// currentDevice is only assigned through SetCurrentDevice.
			ShowDeviceDex(currentDevice);

			break;
		}
	}

	void SetCurrentDevice(Device d)
	{
		currentDevice = d;
	}

	IEnumerator ShowDeviceList()
	{
		if(deviceGrid == null)
		{
			deviceGrid = deviceListPanel.GetComponentInChildren<UIGrid>();
		}

		// The grids fill only while empty, so reopening without a clear keeps the existing
		// entries.
		if(deviceGrid.transform.childCount == 0)
		{
			StartCoroutine(PopulateDeviceList());
		}

		if(legendGrid.transform.childCount == 0)
		{
			StartCoroutine(PopulateIconLegend());
		}

		// The panel starts at zero scale. After one frame, its scale tween replays from the
		// beginning, so the list grows in.
		deviceListPanel.transform.localScale = Vector3.zero;
		deviceListPanel.alpha = 1;

		yield return new WaitForEndOfFrame();

		deviceListPanelTS.ResetToBeginning();
		deviceListPanelTS.PlayForward();
	}

	public void ShowDeviceDex(Device device)
	{
		GoToPage(0);
		
		if(lumiaDexMgr == null)
		{
			lumiaDexMgr = GetComponentInChildren<DeviceDexMgr>();
		}
		
		lumiaDexMgr.DeviceDexSetup(device);
		deviceDexPanel.alpha = 1f;
	}

	public void Close()
	{
		ChangeState(LumiapediaState.Closed);
	}

	public void BackToList() 
	{
		ChangeState(LumiapediaState.DeviceList);
	}

	public IEnumerator PopulateDeviceList()
	{
		foreach(Device d in Registry.devices)
		{
			GameObject deviceEntry = Instantiate(deviceEntryPrefab) as GameObject;

			deviceEntry.GetComponent<DeviceListEntry>().Setup(d);

			deviceEntry.transform.parent = deviceGrid.transform;
			
			// Vector3.left × −700 is (700, 0, 0), so each entry starts 700 units to the right
			// until Reposition lays the grid out.
			deviceEntry.transform.localPosition = Vector3.left * -700f;
			deviceEntry.transform.localRotation = Quaternion.identity;
			deviceEntry.transform.localScale = Vector3.one;
		}
		
		deviceGrid.Reposition();
		// The scroll view is reset after the layout, so it shows the first entry.
		deviceGrid.GetComponent<UIScrollView>().ResetPosition();
		
		yield return new WaitForEndOfFrame();
	}

	public void ClearDeviceList()
	{
		// The result also holds the grid's own transform, which the instance ID check keeps from
		// being destroyed.
		Transform[] allDevices = deviceGrid.GetComponentsInChildren<Transform>();

		if(allDevices.Length > 0)
		{
			foreach(Transform d in allDevices)
			{
				if(d.GetInstanceID() != deviceGrid.transform.GetInstanceID())
				{
					Destroy(d.gameObject);
				}
			}
		}
	}

	public IEnumerator PopulateIconLegend()
	{
		// Each IconTypes value makes one legend entry. None is skipped. A value with no case here
		// keeps the defaults set above.
		foreach(IconTypes iconType in System.Enum.GetValues(typeof(IconTypes)))
		{
			string iconName = string.Empty;
			string iconDescription = string.Empty;
			Color bgCol = new Color();

			switch(iconType)
			{
			case IconTypes.QuadCoreCPU:
				iconDescription = LocalizationService.GetString("legendQuadCore");
				iconName = "icon_quadCore";
				// Colours are written as 0–255 channel values divided by 255.
				bgCol = new Color(242f / 255f, 148f / 255f, 0f / 255f);
				break;
			case IconTypes.SuperSensitiveTouch:
				iconDescription = LocalizationService.GetString("legendSuperSensitive");
				iconName = "icon_superSensitive";
				bgCol = new Color(0f / 255f, 146f / 255f, 210f / 255f);
				break;
			case IconTypes.BigSizeScreen:
				iconDescription = LocalizationService.GetString("legendBigScreen");
				iconName = "icon_bigScreen";
				bgCol = new Color(246f / 255f, 40f / 255f, 122f / 255f);
				break;
			case IconTypes.BatteryPerformance:
				iconDescription = LocalizationService.GetString("legendBattery");
				iconName = "icon_batteryPerformance";
				bgCol = new Color(242f / 255f, 148f / 255f, 0f / 255f);
				break;
			case IconTypes.DigitalCompass:
				iconDescription = LocalizationService.GetString("legendCompass");
				iconName = "icon_compass";
				bgCol = new Color(24f / 255f, 175f / 255f, 164f / 255f);
				break;
			case IconTypes.SophisticatedDesign:
				iconDescription = LocalizationService.GetString("legendDesign");
				iconName = "icon_design";
				bgCol = new Color(24f / 255f, 175f / 255f, 164f / 255f);
				break;
			case IconTypes.Lightweight:
				iconDescription = LocalizationService.GetString("legendLightweight");
				iconName = "icon_weigh";
				bgCol = new Color(0f, 80f / 255f, 157f / 255f);
				break;
			case IconTypes.InterchangeableCovers:
				iconDescription = LocalizationService.GetString("legendCover");
				iconName = "icon_cover";
				bgCol = new Color(86f / 255f, 142f / 255f, 212f / 255f);
				break;
			case IconTypes.FastInternetConnection:
				iconDescription = LocalizationService.GetString("legend4G");
				iconName = "icon_internet";
				bgCol = new Color(0f, 80f / 255f, 157f / 255f);
				break;
			case IconTypes.APP_MapAndNavigator:
				iconDescription = LocalizationService.GetString("legendNavigator");
				iconName = "icon_navigator";
				bgCol = new Color(60f / 255f, 158f / 255f, 0f / 255f);
				break;
			case IconTypes.APP_NokiaMusic:
				iconDescription = LocalizationService.GetString("legendNokiaMusic");
				iconName = "icon_music";
				bgCol = new Color(207f / 255f, 39f / 255f, 140f / 255f);
				break;
			case IconTypes.APP_Office13:
				iconDescription = LocalizationService.GetString("legendOffice");
				iconName = "icon_office";
				bgCol = new Color(235f / 255f, 59f / 255f, 0f / 255f);
				break;
			case IconTypes.WirelessCharging:
				iconDescription = LocalizationService.GetString("legendWirelessCharge");
				iconName = "icon_recharge";
				bgCol = new Color(150f / 255f, 190f / 255f, 12f / 255f);
				break;
			case IconTypes.CameraPerformance:
				iconDescription = LocalizationService.GetString("legendCamPerformance");
				iconName = "icon_front_camera-001";
				bgCol = new Color(150f / 255f, 190f / 255f, 12f / 255f);
				break;
			case IconTypes.FrontalCameraPerformance:
				iconDescription = LocalizationService.GetString("legendFrontCamPerformance");
				iconName = "icon_front_camera";
				bgCol = new Color(60f / 255f, 158f / 255f, 0f / 255f);
				break;
			case IconTypes.UpdatedSystem:
				iconDescription = LocalizationService.GetString("legendWP81");
				iconName = "icon_W8";
				bgCol = new Color(128f / 255f, 52f / 255f, 137f / 255f);
				break;
			case IconTypes.None:
				continue;
			}

			GameObject legendEntry = Instantiate(legendEntryPrefab) as GameObject;

			legendEntry.GetComponentInChildren<UILabel>().text = iconDescription;

			UISprite[] sprites = legendEntry.GetComponentsInChildren<UISprite>();

			foreach(UISprite sprite in sprites)
			{
				// A sprite whose name contains "bg" gets the background colour. Every other sprite
				// in the entry shows the icon.
				if(sprite.name.ToLower().Contains("bg"))
				{
					sprite.color = bgCol;
				}
				else
				{
					sprite.spriteName = iconName;
				}
			}

			legendEntry.transform.parent = legendGrid.transform;
			
			legendEntry.transform.localPosition = Vector3.zero;
			legendEntry.transform.localRotation = Quaternion.identity;
			legendEntry.transform.localScale = Vector3.one;
		}
		
		legendGrid.Reposition();
		legendGrid.GetComponent<UIScrollView>().ResetPosition();
		
		yield return new WaitForEndOfFrame();
	}

	public void GoToPage(int pageNumber)
	{
		currentPage = pageNumber;

		// There is no bounds check here. UpdateUI disables the previous button on page 0 and the
		// next button on page toggles.Length − 1.
		childCenterer.CenterOn(childPages[currentPage]);
		
		UpdateUI();
	}

	public void GoToPrev()
	{
		// The decrement changes currentPage first, and GoToPage then assigns the same value again.
		GoToPage(--currentPage);
	}

	public void GoToNext()
	{
		GoToPage(++currentPage);
	}

	public void DragFinishCallback(GameObject centeredGO)
	{
		// The page number is the first character of the centred page's name. For example, a page
		// named "2…" gives page 2.
		currentPage = int.Parse(centeredGO.name.Substring(0, 1));
		
		UpdateUI();
	}

  	public void CenterCallback(int pageNumber)
	{
		currentPage = pageNumber;

		UpdateUI();
	}

	public void UpdateUI(bool updateToggles=true)
	{
		try
		{
			// buttons[0] steps back and buttons[1] steps forward. With 3 toggles, page 2 disables
			// forward and page 0 disables back.
			buttons[0].isEnabled = currentPage > 0;
			buttons[1].isEnabled = currentPage < toggles.Length - 1;

			if(updateToggles)
			{
				// Every child receives UpdateState with the page number. Children without that
				// method are ignored.
				BroadcastMessage("UpdateState", currentPage, SendMessageOptions.DontRequireReceiver);
			}
		}
		catch{}
	}
}
