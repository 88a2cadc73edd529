using System.Collections.Generic;
using MiniJSON;
using UnityEngine;

/// <summary>
/// The sales dialogue's view in the Store: the "DialogueController" object with DialogueSystem and
/// its pools, the portraits' gradient and locators, the bar, the caption box that types, the action
/// buttons, the scrolling list of questions or devices and its row prefabs.
/// </summary>
public static class StoreDialogueView {

	public static DialogueSystem Build(Transform root) {
		GameObject go = UIKit.Node(root, "DialogueController");
		Transform t = go.transform;
		DialogueSystem d = go.AddComponent<DialogueSystem>();
		go.AddComponent<QuestionPool>();
		go.AddComponent<SentencePool>();
		go.AddComponent<TutorialPool>();
		d.dislikeThreshold = 0.5f;
		d.advertisementRate = 20;
		d.maxPointGained = 100;
		d.maxSatisfGained = 10;
		d.maxPointLosed = -50;
		d.maxSatisfLosed = -20;
		d.playerAvatar = PlayerPrefab();

		int w = Screen.width, h = Screen.height;
		UISprite gradient = UIKit.Sprite(t, "PortraitGradient", "portrait_gradient", Vector3.zero, w, h);
		gradient.alpha = 0f;
		d.portraitGradientRef = gradient.gameObject;
		// Portraits are avatars, a unit tall is 200 pixels
		d.portraitRootRef = UIKit.Node(t, "PortraitRoot").gameObject;
		d.portraitRootRef.transform.localScale = Vector3.one * 200f;
		d.onScreenLocatorRef = UIKit.Node(t, "OnScreenLocator", new Vector3(-0.3f * w, -0.45f * h, 0f));
		d.outOfScreenLocatorRef = UIKit.Node(t, "OutOfScreenLocator", new Vector3(-0.8f * w, -0.45f * h, 0f));

		// The bar, caption box and interface panel grow by their anchors (DialogueSystem tweens them)
		UISprite bar = Anchored(UIKit.Sprite(t, "DialogueBar", "dialogue_bar"), gradient.transform);
		d.dialogueBarRef = bar.gameObject;
		UISprite box = Anchored(UIKit.Sprite(bar.transform, "CaptionBox", "caption_box"), bar.transform);
		d.dialogueBoxRef = box.gameObject;
		AnimatedText caption = UIKit.Label(box.transform, "Caption", "").gameObject.AddComponent<AnimatedText>();
		caption.StandardTextColor = new Color32(40, 40, 40, 255);
		caption.AnimatingSpeed = 0.03f;
		caption.CaptionNameLabel = UIKit.Label(box.transform, "CaptionName", "", new Vector3(0f, 60f, 0f));
		d.interfacePanelRef = Anchored(UIKit.Sprite(t, "InterfacePanel", "interface_panel"), gradient.transform).gameObject;

		d.panelButtons = UIKit.Widget<UIWidget>(t, "ActionButtons", new Vector3(0f, -0.3f * h, 0f), w, 100).gameObject;
		Transform b = d.panelButtons.transform;
		d.buttonQuestionsRef = UIKit.Button(b, "QuestionButton", new Vector3(-350f, 0f, 0f), d, "OnMakeQuestionClicked", "dialogueQuestion", 320).gameObject;
		d.buttonDeviceRef = UIKit.Button(b, "ProposalButton", Vector3.zero, d, "OnMakeProposalClicked", "dialogueProposal", 320).gameObject;
		d.buttonWaitRef = UIKit.Button(b, "WaitButton", new Vector3(350f, 0f, 0f), d, "OnPleaseWaitClicked", "dialogueWait", 320).gameObject;

		d.panelScrollView = UIKit.Widget<UIWidget>(t, "ScrollView", new Vector3(0f, -0.2f * h, 0f), w, h / 2).gameObject;
		UIPanel list = UIKit.Panel(d.panelScrollView.transform, "ScrollRoot", new Vector3(0f, 0.1f * h, 0f));
		list.gameObject.AddComponent<UIScrollView>();
		d.panelScrollViewRoot = list.gameObject;
		d.scrollViewBackButton = UIKit.Button(d.panelScrollView.transform, "BackButton", new Vector3(0.4f * w, 0.2f * h, 0f), d, "OnBackButtonClicked", "dialogueBack").gameObject;

		d.scrollViewQuestionPrefab = Row("QuestionRow", "Ask", r => r.AddComponent<QuestionHolderController>());
		d.scrollViewDevicePrefab = Row("DeviceRow", "Propose", r => {
			// Five highlight slots, each a coloured background with its icon
			GameObject icons = UIKit.Node(r.transform, "IconContainerRoot", new Vector3(400f, 0f, 0f));
			for(int i = 1; i <= 5; i++)
				UIKit.Sprite(UIKit.Sprite(icons.transform, "Icon_" + i, "icon_bg", new Vector3(90f * i, 0f, 0f), 80, 80).transform, "Sprite", "", Vector3.zero, 60, 60);
			r.AddComponent<DeviceHolderController>().IconContainerRoot = icons;
			UIKit.Texture(r.transform, "Thumbnail", null, new Vector3(-600f, 0f, 0f));
		});
		return d;
	}

	static T Anchored<T>(T rect, Transform target) where T : UIRect {
		rect.leftAnchor.target = rect.rightAnchor.target = rect.bottomAnchor.target = rect.topAnchor.target = target;
		return rect;
	}

	// The player in the dialogue: a copy loads the saved avatar; DialogueSystem reads the name here
	static CharacterAvatar PlayerPrefab() {
		CharacterAvatar player = StoreScene.AvatarPrefab("PlayerAvatar", 0, CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Avatar);
		string file = Registry.SAVE_PATH + "avatars/default.json";
		Dictionary<string, object> saved = Utils.FileExists(file) ? Json.Deserialize(Utils.ReadAllText(file)) as Dictionary<string, object> : null;
		player.username = saved != null && saved.ContainsKey("username") ? saved["username"] as string : "";
		return player;
	}

	// A clickable row with its label (the row's only one) and the "BarGray" divider, named after its label
	static GameObject Row(string name, string prefix, System.Action<GameObject> fill) {
		return UIKit.Prefab(name, UIKit.UI, p => {
			UISprite s = p.AddComponent<UISprite>();
			s.width = 1400;
			s.height = 200;
			p.AddComponent<BoxCollider>().size = new Vector3(1400f, 200f, 1f);
			p.AddComponent<UIButton>();
			fill(p);
			UIKit.Label(p.transform, "Label", "", new Vector3(-200f, 0f, 0f));
			UIKit.Sprite(p.transform, "BarGray", "bar_gray", new Vector3(0f, 103f, 0f), 1400, 4);
			p.AddComponent<RowName>().prefix = prefix;
		});
	}
}
