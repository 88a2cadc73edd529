using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds views in code for the scenes (Unity keeps them in scene and prefab files): nodes, the UI
/// root and its camera, NGUI widgets, buttons and toggles wired to methods, cached prefabs.
/// Placeholder art: sprites are names only, textures blank.
/// </summary>
public static class UIKit {

	public const int UI = 5;

	static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

	// A child at pos (local), on its parent's layer
	public static GameObject Node(Transform parent, string name, Vector3 pos = default(Vector3)) {
		GameObject go = new GameObject(name);
		if(parent != null) {
			go.layer = parent.gameObject.layer;
			go.transform.parent = parent;
		}
		go.transform.localPosition = pos;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go;
	}

	// A prefab (outside the scene) built once per engine reset, like an asset
	public static GameObject Prefab(string name, int layer, Action<GameObject> fill) {
		GameObject p;
		if(!prefabs.TryGetValue(name, out p) || p == null) {
			prefabs[name] = p = Host.CreatePrefab(name);
			p.layer = layer;
			fill(p);
		}
		return p;
	}

	// "UI Root" with its "Camera" (taking UI input, the main one if asked); scaled so that a unit
	// is a screen pixel 10 units in front of the camera, where NGUIOverlayOnSceneObject measures
	public static UIRoot Root(bool mainCamera) {
		GameObject root = Node(null, "UI Root");
		root.layer = UI;
		root.transform.localScale = Vector3.one * (20f * Mathf.Tan(30f * Mathf.Deg2Rad) / Screen.height);
		GameObject cam = Node(root.transform, "Camera");
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		if(mainCamera)
			cam.tag = "MainCamera";
		return root.AddComponent<UIRoot>();
	}

	public static T Widget<T>(Transform parent, string name, Vector3 pos, int w, int h) where T : UIWidget {
		GameObject go = Node(parent, name, pos);
		go.layer = UI;
		T widget = go.AddComponent<T>();
		widget.width = w;
		widget.height = h;
		return widget;
	}

	public static UIPanel Panel(Transform parent, string name, Vector3 pos = default(Vector3)) {
		GameObject go = Node(parent, name, pos);
		go.layer = UI;
		return go.AddComponent<UIPanel>();
	}

	// A localized label takes its text as the key (LocalizedLabel swaps it in Awake)
	public static UILabel Label(Transform parent, string name, string text, Vector3 pos = default(Vector3), bool localized = false, bool upper = false) {
		UILabel label = Widget<UILabel>(parent, name, pos, 200, 40);
		label.text = text;
		if(localized)
			label.gameObject.AddComponent<LocalizedLabel>().setUpperCase = upper;
		return label;
	}

	public static UISprite Sprite(Transform parent, string name, string sprite, Vector3 pos = default(Vector3), int w = 100, int h = 100) {
		UISprite s = Widget<UISprite>(parent, name, pos, w, h);
		s.spriteName = sprite;
		return s;
	}

	public static UITexture Texture(Transform parent, string name, Texture tex, Vector3 pos = default(Vector3)) {
		UITexture t = Widget<UITexture>(parent, name, pos, 100, 100);
		t.mainTexture = tex;
		t.MakePixelPerfect();
		return t;
	}

	// A clickable sprite (collider as big as the widget) in the given colour
	public static GameObject Clickable(Transform parent, string name, Vector3 pos, int w, int h, Color color) {
		UISprite s = Sprite(parent, name, name, pos, w, h);
		s.color = color;
		s.gameObject.AddComponent<BoxCollider>().size = new Vector3(w, h, 1f);
		return s.gameObject;
	}

	// A button calling target.method() (void, no parameters); an optional localized caption
	public static UIButton Button(Transform parent, string name, Vector3 pos, MonoBehaviour target, string method, string captionKey = null, int w = 200, int h = 80) {
		UIButton b = Clickable(parent, name, pos, w, h, Color.white).AddComponent<UIButton>();
		if(target != null)
			b.onClick.Add(new EventDelegate(target, method));
		if(captionKey != null)
			Label(b.transform, "Label", captionKey, Vector3.zero, true, true);
		return b;
	}

	// A toggle (UIToggle before its UIButton, as the avatar toggles expect) starting at value,
	// calling target.method() on change when given
	public static UIToggle Toggle(Transform parent, string name, Vector3 pos, int group, bool value, MonoBehaviour target = null, string method = null, Color? color = null, int w = 100, int h = 100) {
		GameObject go = Clickable(parent, name, pos, w, h, color ?? Color.white);
		UIToggle t = go.AddComponent<UIToggle>();
		t.group = group;
		t.value = value;
		if(target != null)
			t.onChange.Add(new EventDelegate(target, method));
		go.AddComponent<UIButton>();
		return t;
	}

	// A full-screen clear sprite with a collider that blocks clicks behind a popup
	public static UIButton Obscuration(Transform parent) {
		return Clickable(parent, "Obscuration", Vector3.zero, Screen.width, Screen.height, new Color(0f, 0f, 0f, 0.5f)).AddComponent<UIButton>();
	}

	// A 3D renderer part with its own material
	public static MeshRenderer Part(Transform parent, string name, Vector3 pos, string shader = "Toon/Basic") {
		MeshRenderer r = Node(parent, name, pos).AddComponent<MeshRenderer>();
		r.sharedMaterial = new Material(Shader.Find(shader));
		return r;
	}

	// A 3D text (TextMesh with its renderer)
	public static TextMesh Text3D(Transform parent, string name, string text, Vector3 pos, float size = 0.1f) {
		TextMesh t = Node(parent, name, pos).AddComponent<TextMesh>();
		t.text = text;
		t.characterSize = size;
		t.anchor = TextAnchor.MiddleCenter;
		return t;
	}

	public static Texture2D Blank(string name, int w, int h) {
		return new Texture2D(w, h) { name = name };
	}
}
