using System.Linq;
using UnityEngine;

/// <summary>
/// Level 1, the main screen: MainScreenCtrl, the dropping menu buttons (Play, Avatar, settings, the
/// login sign), the settings popup prefab, the SALE letters, the player's avatar on display and a
/// few animated props.
/// </summary>
public static class MainScreenScene {

	public static void Build() {
		UIRoot uiRoot = UIKit.Root(true);
		Transform root = uiRoot.transform;
		LoadingScene.AddSceneLoader();
		UIKit.Node(null, "EditorSceneLoader").AddComponent<EditorSceneLoader>();
		UIKit.Node(null, "PCDedicatedActions").AddComponent<PCDedicatedActions>();
		GameObject reporter = UIKit.Node(null, "Reporter");
		reporter.AddComponent<Reporter>();
		reporter.AddComponent<ReporterGUI>();

		MainScreenCtrl ctrl = UIKit.Node(root, "MainScreenCtrl").AddComponent<MainScreenCtrl>();
		GameObject settings = SettingsPopupPrefab();
		MenuButton(root, "PlayButton", UIAnchor.Side.Bottom, new Vector2(0f, 250f), 0.2f, "mainScreenPlay", ctrl, "Play", null);
		MenuButton(root, "AvatarButton", UIAnchor.Side.Bottom, new Vector2(0f, 120f), 0.4f, "mainScreenAvatar", ctrl, "EditAvatar", null);
		MenuButton(root, "SettingsButton", UIAnchor.Side.TopRight, new Vector2(-80f, -80f), 0.6f, null, null, "ShowSetting", settings);
		MainScreenUIButton sign = MenuButton(root, "LoginSign", UIAnchor.Side.Top, new Vector2(0f, -90f), 0f, null, null, "LogSignCallback", settings);
		ctrl.loginLabel = UIKit.Label(sign.transform, "Label", "");
		// The sign's drop animation calls PlaySignSound as it starts falling
		sign.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController()
			.AddState("sign_drop", 1f, false).AddEvent("sign_drop", 0.3f, "PlaySignSound");

		Transform best = UIKit.Node(root, "BestScore").transform;
		UIAnchor anchor = best.gameObject.AddComponent<UIAnchor>();
		anchor.side = UIAnchor.Side.TopLeft;
		anchor.pixelOffset = new Vector2(150f, -60f);
		UIKit.Label(best, "Caption", "mainScreenBestScore", Vector3.zero, true, true);
		ctrl.bestScoreLabel = UIKit.Label(best, "Value", "0", new Vector3(0f, -40f, 0f));

		// The avatar on display loads the saved one (and sets the save path Play checks)
		CharacterAvatar avatar = AvatarBuilder.Build(null, "PlayerAvatar", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Avatar, new Vector3(1.8f, -1.6f, 6f));
		avatar.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		SpotLightSimulator spot = UIKit.Node(null, "SpotLight").AddComponent<SpotLightSimulator>();
		spot.target = avatar.transform;

		SalesLetters();
		Props(root);
	}

	// A menu button that drops in from above to its anchored place, calling target.method (its own MainScreenUIButton when no target)
	static MainScreenUIButton MenuButton(Transform root, string name, UIAnchor.Side side, Vector2 offset, float delay, string caption, MonoBehaviour target, string method, GameObject popup) {
		UIButton b = UIKit.Button(root, name, Vector3.zero, null, null, caption, 300, 100);
		UIAnchor anchor = b.gameObject.AddComponent<UIAnchor>();
		anchor.side = side;
		anchor.pixelOffset = offset;
		TweenPosition tween = b.gameObject.AddComponent<TweenPosition>();
		tween.from = new Vector3(0f, Screen.height, 0f);
		tween.delay = delay;
		tween.enabled = false;
		MainScreenUIButton m = b.gameObject.AddComponent<MainScreenUIButton>();
		m.callbackPopupPrefab = popup;
		b.onClick.Add(new EventDelegate(target ?? m, method));
		return m;
	}

	// S, A, L, E fall from their hang points to their places
	static void SalesLetters() {
		SalesHang hang = UIKit.Node(null, "SalesHang", new Vector3(-1f, 1.4f, 7f)).AddComponent<SalesHang>();
		hang.showOnStart = true;
		Transform[] letters = new Transform[4], points = new Transform[4];
		for(int i = 0; i < 4; i++) {
			Vector3 p = new Vector3(i * 0.5f, 0f, 0f);
			letters[i] = UIKit.Text3D(hang.transform, "SALE".Substring(i, 1), "SALE".Substring(i, 1), p, 0.3f).transform;
			points[i] = UIKit.Node(hang.transform, "Hang" + i, p + Vector3.up * 3f).transform;
		}
		hang.s = letters[0].gameObject; hang.a = letters[1].gameObject; hang.l = letters[2].gameObject; hang.e = letters[3].gameObject;
		hang.sH = points[0]; hang.aH = points[1]; hang.lH = points[2]; hang.eH = points[3];
	}

	static void Props(Transform root) {
		Transform props = UIKit.Node(null, "Props").transform;
		// A spinning phone, its caption following it on the UI, its sorting set once
		MeshRenderer phone = UIKit.Part(props, "Phone", new Vector3(-2f, 0f, 6f));
		phone.gameObject.AddComponent<Rotate>();
		SetSortingLayerAndOrder sorting = phone.gameObject.AddComponent<SetSortingLayerAndOrder>();
		sorting.layerName = "Props";
		sorting.orderInLayer = 2;
		UIKit.Label(root, "PhoneCaption", "mainScreenNewModels", Vector3.zero, true, true).gameObject.AddComponent<NGUIOverlayOnSceneObject>().target = phone.transform;

		// A welcome sign on a nine-slice board, wrapped, kept narrow and facing the camera
		Scale9Sprite board = UIKit.Node(props, "SignBoard", new Vector3(0f, 1.6f, 7.1f)).AddComponent<Scale9Sprite>();
		board.widthHeight = new Vector2(3f, 1f);
		board.borderSize = 0.2f;
		board.scale9Texture = UIKit.Blank("board9", 48, 48);
		TextMesh welcome = UIKit.Text3D(props, "WelcomeSign", "mainScreenWelcome", new Vector3(0f, 1.6f, 7f), 1.5f);
		welcome.gameObject.AddComponent<LocalizedLabel>();
		welcome.gameObject.AddComponent<WrapTextMesh>().maxLineChars = 18;
		welcome.gameObject.AddComponent<TextBoundsLimiter>().maxWidth = 2.5f;
		welcome.gameObject.AddComponent<FaceCamera>();

		// A note board to write on: a tap opens the keyboard
		TextMesh note = UIKit.Text3D(props, "NoteBoard", "mainScreenNote", new Vector3(-2f, -1.3f, 6f));
		note.gameObject.AddComponent<LocalizedLabel>();
		note.gameObject.AddComponent<ClickListener>();
		note.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.5f, 0.4f, 0.1f);
		TextInputBox box = note.gameObject.AddComponent<TextInputBox>();
		box.stripOnRegexMatch = "[^a-zA-Z0-9 ]";
		box.maxLenght = 20;

		// A logo kept at the right edge, a cable between phone and board, a burst of confetti that goes when done
		UIKit.Part(props, "CornerLogo", new Vector3(2.5f, 1.5f, 6f)).gameObject.AddComponent<ScreenAnchor>().distanceFromBorder = new Vector2(0.5f, 0f);
		UIKit.Node(props, "Cable").AddComponent<LineRendererPoints>().points = new Transform[] { phone.transform, board.transform };
		ParticleSystem confetti = UIKit.Node(props, "Confetti", new Vector3(0f, 2f, 7f)).AddComponent<ParticleSystem>();
		confetti.loop = false;
		confetti.duration = 3f;
		confetti.gameObject.AddComponent<ParticleBehaviour>();

		props.gameObject.AddComponent<ObjectsCollection>().elements = props.Cast<Transform>().Select(t => (Object)t.gameObject).ToArray();
	}

	// The settings popup (the Store's pause menu opens it too)
	public static GameObject SettingsPopupPrefab() {
		return UIKit.Prefab("SettingsPopup", UIKit.UI, p => {
			Transform t = p.transform;
			SettingsPopup s = p.AddComponent<SettingsPopup>();
			p.AddComponent<UIPanel>();
			Frame(t, "settingsTitle");
			s.musicSlider = Slider(t, "MusicSlider", "settingsMusic", 150f, s, "UpdateMusicVolume");
			s.sfxSlider = Slider(t, "SfxSlider", "settingsSfx", 70f, s, "UpdateSFXVolume");
			s.tutorialToggle = UIKit.Toggle(t, "TutorialToggle", new Vector3(-150f, -20f, 0f), 0, false, s, "UpdateShowTutorial", null, 60, 60);
			UIKit.Label(s.tutorialToggle.transform, "Label", "settingsTutorial", new Vector3(150f, 0f, 0f), true);
			s.shortMessagesToggle = UIKit.Toggle(t, "ShortMessagesToggle", new Vector3(-150f, -100f, 0f), 0, false, s, "UpdateShortMessages", null, 60, 60);
			UIKit.Label(s.shortMessagesToggle.transform, "Label", "settingsShortMessages", new Vector3(150f, 0f, 0f), true);
			s.achievementsListButton = UIKit.Button(t, "AchievementsButton", new Vector3(-150f, -200f, 0f), s, "ShowAchievement", "settingsAchievements");
			s.achievementPopup = AchievementsListPrefab();
			UIKit.Button(t, "CloseButton", new Vector3(150f, -200f, 0f), s, "Close", "buttonClose");
		});
	}

	// The list of achievements, closed by its own button
	static GameObject AchievementsListPrefab() {
		return UIKit.Prefab("AchievementsPopup", UIKit.UI, p => {
			UIPopUpHandler handler = p.AddComponent<UIPopUpHandler>();
			Frame(p.transform, "achievementsTitle");
			UIGrid grid = UIKit.Node(p.transform, "Grid", new Vector3(-200f, 180f, 0f)).AddComponent<UIGrid>();
			grid.arrangement = UIGrid.Arrangement.Vertical;
			grid.cellHeight = 40f;
			foreach(AchievementsV0 a in System.Enum.GetValues(typeof(AchievementsV0)))
				if(a != AchievementsV0.None)
					UIKit.Label(grid.transform, a.ToString(), "achievement" + a, Vector3.zero, true);
			UIKit.Button(p.transform, "CloseButton", new Vector3(0f, -250f, 0f), handler, "Close", "buttonClose");
		});
	}

	// A popup's click blocker, frame and title
	public static void Frame(Transform popup, string titleKey) {
		UIKit.Obscuration(popup);
		UIKit.Sprite(popup, "Frame", "popup_frame", Vector3.zero, 700, 600);
		UIKit.Label(popup, "Title", titleKey, new Vector3(0f, 250f, 0f), true, true);
	}

	static UISlider Slider(Transform parent, string name, string captionKey, float y, MonoBehaviour target, string method) {
		UISprite bar = UIKit.Sprite(parent, name, "slider_bar", new Vector3(50f, y, 0f), 400, 30);
		UIKit.Label(bar.transform, "Label", captionKey, new Vector3(-300f, 0f, 0f), true);
		UISlider slider = bar.gameObject.AddComponent<UISlider>();
		slider.onChange.Add(new EventDelegate(target, method));
		return slider;
	}
}
