using System.Collections.Generic;
using UnityEngine;
using AssetType = AvatarAssetToggle.AssetType;
using AssetGender = AvatarAssetToggle.AssetGender;

/// <summary>
/// Level 2, the avatar creation screen: the avatar tagged "Avatar" on a stand with the tornado
/// particles, the name input, the category tabs and one widget of asset toggles per category (by
/// gender where the assets differ) with their colour grids, Save and the invalid-name popup.
/// </summary>
public static class AvatarCustomizationScene {

	// Widget: name, asset type, asset gender, toggle count, then a second row (Legs) or a colour grid.
	// The widgets are direct children of the assets container, as the gender change walks them.
	static readonly string[] WIDGETS = {
		"GenderTab Gender Unisex 2", "SkinTab Skin Unisex 2", "HeadTab Head Unisex 5",
		"BodyMaleTab Body Male 5", "BodyFemaleTab Body Female 5 Legs",
		"HairMaleTab Hair Male 6 HairColor", "HairFemaleTab Hair Female 6 HairColor",
		"EyesTab Eyes Unisex 6 EyesColor", "NoseTab Nose Unisex 6", "MouthTab Mouth Unisex 6",
		"GlassesTab Glasses Unisex 6 GlassesMaterial"
	};
	// Category tabs show <category>Tab, or <category>MaleTab / <category>FemaleTab by the avatar's gender
	static readonly string[] CATEGORIES = { "Gender", "Skin", "Head", "Body", "Hair", "Eyes", "Nose", "Mouth", "Glasses" };

	public static void Build() {
		// The avatar on its stand near z 0 (the stars of hair and glasses stand at z -0.5, in front
		// of the face); the stand also holds the tornado of the gender change
		Transform stage = UIKit.Node(null, "AvatarStage", new Vector3(1.2f, -1.4f, 0f)).transform;
		ParticleSystem tornado = UIKit.Node(stage, "Tornado").AddComponent<ParticleSystem>();
		tornado.playOnAwake = tornado.loop = false;
		tornado.duration = 1.5f;
		CharacterAvatar avatar = AvatarBuilder.Build(stage, "Avatar", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Hybrid);
		avatar.tag = "Avatar";
		avatar.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
		avatar.gameObject.AddComponent<AvatarRotation>();
		UIKit.Node(avatar.transform, "Trail", Vector3.up).AddComponent<TrailRenderer>().enabled = false;

		UIRoot uiRoot = UIKit.Root(true);
		Transform root = uiRoot.transform;
		// The camera stands 5 units in front of the avatar
		root.position = new Vector3(0f, 0f, -5f);
		LoadingScene.AddSceneLoader();
		AvatarCustomizationCtrl ctrl = UIKit.Node(null, "AvatarCustomizationCtrl").AddComponent<AvatarCustomizationCtrl>();
		ctrl.uiRoot = uiRoot;
		ctrl.gameBGM = Resources.Load<AudioClip>("Audio/Nokia_Music_Loop");
		UIKit.Label(root, "Title", "avatarTitle", new Vector3(0f, 320f, 0f), true, true);

		// The name field: a click selects it, typing changes it
		GameObject input = UIKit.Clickable(root, "NameInput", new Vector3(350f, 250f, 0f), 400, 60, Color.white);
		UIKit.Label(input.transform, "Caption", "avatarName", new Vector3(0f, 50f, 0f), true);
		ctrl.avatarNameUII = input.AddComponent<UIInput>();
		ctrl.avatarNameUII.label = UIKit.Label(input.transform, "Label", "");
		ctrl.avatarNameUII.onChange.Add(new EventDelegate(ctrl, "UpdateAvatarCard"));
		UIKit.Button(root, "SaveButton", new Vector3(450f, -300f, 0f), ctrl, "SaveAvatar", "avatarSave");
		ctrl.invalidAvatarName = UIKit.Prefab("InvalidNamePopup", UIKit.UI, p => {
			UIPopUpHandler handler = p.AddComponent<UIPopUpHandler>();
			MainScreenScene.Frame(p.transform, "avatarInvalidName");
			UIKit.Button(p.transform, "CloseButton", new Vector3(0f, -200f, 0f), handler, "Close", "buttonClose");
		}).GetComponent<UIPopUpHandler>();

		// The asset widgets
		Transform container = UIKit.Node(root, "Assets", new Vector3(-350f, 150f, 0f)).transform;
		ctrl.assetsContainer = container.gameObject;
		Dictionary<string, GameObject> widgets = new Dictionary<string, GameObject>();
		List<GameObject> order = new List<GameObject>();
		for(int w = 0; w < WIDGETS.Length; w++) {
			string[] d = WIDGETS[w].Split(' ');
			Transform widget = UIKit.Node(container, d[0]).transform;
			widgets[d[0]] = widget.gameObject;
			order.Add(widget.gameObject);
			AssetType type = (AssetType)System.Enum.Parse(typeof(AssetType), d[1]);
			AssetGender gender = (AssetGender)System.Enum.Parse(typeof(AssetGender), d[2]);
			AssetToggles(widget, type, gender, int.Parse(d[3]), 0, 10 + w);
			if(d.Length > 4 && d[4] == "Legs")
				AssetToggles(widget, AssetType.Legs, gender, 5, 2, 50 + w);
			else if(d.Length > 4)
				ColorGrid(widget, (AvatarColorToggle.ColorToggle)System.Enum.Parse(typeof(AvatarColorToggle.ColorToggle), d[4]), 50 + w);
		}
		ctrl.assetsWidgets = order.ToArray();

		// The category tabs; Gender is open first
		Transform tabs = UIKit.Node(root, "Categories", new Vector3(-580f, 250f, 0f)).transform;
		for(int i = 0; i < CATEGORIES.Length; i++) {
			string c = CATEGORIES[i];
			UIToggle tab = UIKit.Toggle(tabs, "Category" + c, new Vector3(0f, -65f * i, 0f), 1, i == 0, null, null, null, 120, 60);
			UIKit.Label(tab.transform, "Label", "avatar" + c, Vector3.zero, true, true);
			AvatarCategoryToggle category = tab.gameObject.AddComponent<AvatarCategoryToggle>();
			category.maleAssetTab = widgets.ContainsKey(c + "Tab") ? widgets[c + "Tab"] : widgets[c + "MaleTab"];
			category.femaleAssetTab = widgets.ContainsKey(c + "Tab") ? widgets[c + "Tab"] : widgets[c + "FemaleTab"];
		}
	}

	// A row of asset toggles in one group; gender toggles pick the gender, skin toggles (clicked) the skin, the rest set parts
	static void AssetToggles(Transform widget, AssetType type, AssetGender gender, int count, int row, int group) {
		GameObject[] icons = new GameObject[2];
		if(type == AssetType.Gender)
			for(int i = 0; i < 2; i++)
				icons[i] = UIKit.Sprite(widget, (i == 0 ? "Male" : "Female") + "Icon", "gender_icon", new Vector3(110f * i, 120f, 0f), 60, 60).gameObject;
		for(int i = 0; i < count; i++) {
			string name = type == AssetType.Gender ? (i == 0 ? "Male" : "Female") : type.ToString() + i;
			UIToggle t = UIKit.Toggle(widget, name, new Vector3(110f * (i % 3), -110f * (row + i / 3), 0f), group, false);
			AvatarAssetToggle a = t.gameObject.AddComponent<AvatarAssetToggle>();
			a.assetType = type;
			a.assetIndex = i;
			a.assetGender = type == AssetType.Gender ? (i == 0 ? AssetGender.Male : AssetGender.Female) : gender;
			a.toggleCanBeNone = type == AssetType.Hair || type == AssetType.Glasses;
			if(type == AssetType.Gender) {
				a.genderIconPro = icons[i];
				a.genderIconCon = icons[1 - i];
				t.onChange.Add(new EventDelegate(a, "SetGender"));
			} else if(type == AssetType.Skin)
				// On click, not on change: the init's ActivateToggle would reset the loaded body and legs
				t.GetComponent<UIButton>().onClick.Add(new EventDelegate(a, "SetSkin"));
		}
	}

	// Colour toggles named from their index digit, in a grid that sizes them; hair colours are the buttons' own colours
	static void ColorGrid(Transform widget, AvatarColorToggle.ColorToggle kind, int group) {
		GameObject grid = UIKit.Widget<UIWidget>(widget, "Colors", new Vector3(0f, -400f, 0f), 600, 80).gameObject;
		grid.AddComponent<UIGrid>();
		grid.AddComponent<UIAvatarColorGrid>().cellPadding = 10;
		for(int i = 0; i < 6; i++) {
			Color color = kind == AvatarColorToggle.ColorToggle.HairColor ? CharacterAvatar.HAIR_COLORS[i] : Color.white;
			// The first glasses colour starts chosen, so new glasses get a colour
			UIToggle t = UIKit.Toggle(grid.transform, i + kind.ToString(), Vector3.zero, group, i == 0 && kind == AvatarColorToggle.ColorToggle.GlassesMaterial, null, null, color, 80, 80);
			t.gameObject.AddComponent<AvatarColorToggle>().materialToggle = kind;
		}
	}
}
