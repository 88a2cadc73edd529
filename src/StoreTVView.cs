/*
 * Builds the TV encyclopaedia popup under the UI root and returns its TVPopup, wired to the sales
 * dialogue, the TV's click listener and the arrow sprite. Build stacks a full-screen input
 * blocker, then the device pages panel run by DeviceDexMgr with its toggles and buttons, then the
 * list panel with its two grids and entry prefabs, and finally the Close button. Entry fills in
 * each list row prefab.
 */
using UnityEngine;

/// <summary>
/// The TV encyclopaedia's popup in the Store: TVPopup with the device list (entries and the icon
/// legend) and the device pages (DeviceDexMgr, paged by UICenterOnChild, toggles and prev / next),
/// the blocker of store input and the Close button.
/// </summary>
public static class StoreTVView {

	public static TVPopup Build(Transform root, DialogueSystem dialogue, ClickListener tv, SpriteRenderer arrow) {
		UIPanel panel = UIKit.Panel(root, "TVPopup");
		Transform t = panel.transform;
		TVPopup p = panel.gameObject.AddComponent<TVPopup>();
		p.dSys = dialogue;
		p.clickListener = tv;
		p.arrow = arrow;
		// The blocker is a clear collider as large as the screen, centred on the panel, so taps
		// aimed at the store behind the popup hit it instead; TVPopup gets its BoxCollider.
		p.storeInputBlockerCol = UIKit.Clickable(t, "StoreInputBlocker", Vector3.zero, Screen.width, Screen.height, Color.clear).GetComponent<BoxCollider>();

		// The pages first: TVPopup takes the grid named "device" for the list and the last other grid for the legend
		p.deviceDexPanel = UIKit.Panel(t, "DeviceDexPanel");
		Transform dex = p.deviceDexPanel.transform;
		DeviceDexMgr mgr = dex.gameObject.AddComponent<DeviceDexMgr>();
		Transform pages = UIKit.Node(dex, "Pages").transform;
		pages.gameObject.AddComponent<UICenterOnChild>();
		pages.gameObject.AddComponent<BoxCollider>().size = new Vector3(1000f, 600f, 1f);	// dragged to turn the page
		// The two pages sit 1000 units apart in x, which is also the width of the drag collider
		// above, so each page fills one collider's width.
		Transform info = UIKit.Node(pages, "0Info").transform, specs = UIKit.Node(pages, "1Specs", new Vector3(1000f, 0f, 0f)).transform;
		mgr.deviceImage = UIKit.Texture(info, "Image", null, new Vector3(-300f, 0f, 0f));
		mgr.deviceName = UIKit.Label(info, "Name", "", new Vector3(200f, 250f, 0f));
		GameObject description = UIKit.Node(info, "Description", new Vector3(200f, 0f, 0f));
		description.AddComponent<UIScrollView>();
		mgr.deviceDescription = UIKit.Label(description.transform, "Text", "");
		mgr.deviceModelName = UIKit.Label(specs, "Model", "", new Vector3(0f, 250f, 0f));
		mgr.detailedSpecsGrid = UIKit.Node(specs, "SpecsGrid").AddComponent<UIGrid>();
		mgr.detailedSpecsGrid.gameObject.AddComponent<UIScrollView>();
		UIKit.Label(mgr.detailedSpecsGrid.transform, "Text", "");
		p.toggles = new UIToggle[2];
		for(int i = 0; i < 2; i++) {
			// Toggle i goes at x = -30 + 60·i, which puts toggle 0 at -30 and toggle 1 at 30; only
			// toggle 0 starts checked, and there is one toggle per page.
			p.toggles[i] = UIKit.Toggle(dex, i + "Toggle", new Vector3(-30f + 60f * i, -300f, 0f), 0, i == 0, null, null, null, 40, 40);
			p.toggles[i].gameObject.AddComponent<TVPopupToggle>();
		}
		p.buttons = new UIButton[] { UIKit.Button(dex, "PrevButton", new Vector3(-550f, 0f, 0f), p, "GoToPrev", null, 80, 120), UIKit.Button(dex, "NextButton", new Vector3(550f, 0f, 0f), p, "GoToNext", null, 80, 120) };
		UIKit.Button(dex, "BackButton", new Vector3(-400f, -300f, 0f), p, "BackToList", "dialogueBack");

		p.deviceListPanel = UIKit.Panel(t, "DeviceListPanel");
		Transform list = p.deviceListPanel.transform;
		// The list pops in by scaling up from zero over 0.3 s; the tween starts disabled, so the
		// list does not pop until the tween is played.
		TweenScale pop = list.gameObject.AddComponent<TweenScale>();
		pop.from = Vector3.zero;
		pop.duration = 0.3f;
		pop.enabled = false;
		UIGrid devices = UIKit.Node(list, "DeviceGrid", new Vector3(-400f, 250f, 0f)).AddComponent<UIGrid>();
		devices.arrangement = UIGrid.Arrangement.Vertical;
		// Rows are 110 apart, which leaves 10 units between the 100-high rows that Entry builds.
		devices.cellHeight = 110f;
		devices.gameObject.AddComponent<UIScrollView>();
		UIGrid legend = UIKit.Node(list, "LegendGrid", new Vector3(250f, 250f, 0f)).AddComponent<UIGrid>();
		legend.arrangement = UIGrid.Arrangement.Vertical;
		// Legend cells are 35 high, which fits the 30-high icon background that each legend entry
		// carries.
		legend.cellHeight = 35f;
		legend.gameObject.AddComponent<UIScrollView>();
		p.deviceEntryPrefab = UIKit.Prefab("DeviceListEntry", UIKit.UI, Entry);
		p.legendEntryPrefab = UIKit.Prefab("LegendEntry", UIKit.UI, e => {
			UIKit.Sprite(UIKit.Sprite(e.transform, "IconBg", "icon_bg", Vector3.zero, 30, 30).transform, "Icon", "", Vector3.zero, 24, 24);
			UIKit.Label(e.transform, "Description", "", new Vector3(200f, 0f, 0f));
		});

		UIKit.Button(t, "CloseButton", new Vector3(500f, 300f, 0f), p, "Close", "buttonClose");
		return p;
	}

	// A row of the list: a click on it opens the device's pages
	static void Entry(GameObject e) {
		DeviceListEntry entry = e.AddComponent<DeviceListEntry>();
		UISprite row = e.AddComponent<UISprite>();
		row.width = 700;
		row.height = 100;
		// The collider matches the 700 by 100 sprite, so a click anywhere on the row reaches the
		// button and runs ChooseDevice.
		e.AddComponent<BoxCollider>().size = new Vector3(700f, 100f, 1f);
		e.AddComponent<UIButton>().onClick.Add(new EventDelegate(entry, "ChooseDevice"));
		entry.modelLabel = UIKit.Label(e.transform, "Model", "", new Vector3(-100f, 0f, 0f));
		entry.modelThumbUIT = UIKit.Texture(e.transform, "Thumbnail", null, new Vector3(-300f, 0f, 0f));
		entry.modelThumbUIT.width = 50;
		entry.featureIcons = new UISprite[5];
		// Each of the five feature icons is a 40-pixel sprite set on a 50-pixel background, and
		// they are spaced 60 apart in x starting from the row's centre.
		for(int i = 0; i < 5; i++)
			entry.featureIcons[i] = UIKit.Sprite(UIKit.Sprite(e.transform, "IconBg" + i, "icon_bg", new Vector3(60f * i, 0f, 0f), 50, 50).transform, "Icon", "", Vector3.zero, 40, 40);
		e.AddComponent<RowName>().prefix = "Study";
	}
}
