// The main screen's props and helpers: localized labels, text input box, text fitting,
// built meshes, scene animation and props, small helpers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PropsTests : GameTest
{
	/// <summary>
	/// Looks up the object at the given scene path with the base class's Find and returns its
	/// component of type T.
	/// </summary>
	static T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
	/// <summary>
	/// Expected strings come from LocalizationService, so the asserts follow whichever language the
	/// run loads.
	/// </summary>
	static string L(string key) { return LocalizationService.GetString(key); }

	/// <summary>
	/// Builds a bare, centred TextMesh on a new object outside any prop, so the wrapping and
	/// fitting tests start from known text and size.
	/// </summary>
	static TextMesh Text(string text, float size = 1f)
	{
		TextMesh t = new GameObject("Text").AddComponent<TextMesh>();
		(t.text, t.characterSize, t.anchor) = (text, size, TextAnchor.MiddleCenter);
		return t;
	}

	[Fact]
	public void LocalizedLabelsSwapKeysThenRemoveThemselves()
	{
		BootToMainScreen();
		// Both labels must show the localized strings in upper case, so the keys they held at boot
		// were looked up and upper-cased.
		Assert.Equal((L("mainScreenPlay").ToUpper(), L("mainScreenNewModels").ToUpper()), (Get<UILabel>("UI Root/PlayButton/Label").text, Get<UILabel>("PhoneCaption").text));
		// The note board gets the localized text unchanged in case.
		Assert.Equal(L("mainScreenNote"), Get<TextMesh>("Props/NoteBoard").text);	// a text mesh, as written
		// After the swap no LocalizedLabel is left anywhere; the true argument makes the search
		// include inactive children.
		Assert.Empty(Host.Roots().SelectMany(r => r.GetComponentsInChildren<LocalizedLabel>(true)));
		// The object starts inactive, so the component's Awake waits until setUpperCase is set;
		// activating it then runs the swap with that flag on.
		GameObject go = new GameObject("Odd");
		go.SetActive(false);
		UILabel odd = go.AddComponent<UILabel>();
		odd.text = "noSuchKey";
		go.AddComponent<LocalizedLabel>().setUpperCase = true;
		go.SetActive(true);	// Awake: swapped, then gone at once
		Assert.Equal("NOSUCHKEY", odd.text);	// a missing key stays itself
		Assert.Null(odd.GetComponent<LocalizedLabel>());
		// The missing key also leaves one warning naming it.
		Assert.True(Logged("[warning] Missing localized string [noSuchKey]"));
	}

	[Fact]
	public void TextInputBoxTypesStripsBlinksAndCompletesOnce()
	{
		BootToMainScreen();
		GameObject note = Find("Props/NoteBoard");
		TextInputBox box = note.GetComponent<TextInputBox>();
		TextMesh field = note.GetComponent<TextMesh>();
		// A copy of the note board made before any typing, so its box starts with the same text;
		// it serves as the second box later.
		GameObject other = UnityEngine.Object.Instantiate(note) as GameObject;
		string start = box.text;
		var done = new List<string>();
		box.OnTextInputCompleted += done.Add;
		note.SendMessage("MouseUp");	// a release without a press opens nothing
		Assert.False(TouchScreenKeyboard.visible);
		Host.Click(note);
		Assert.True(TouchScreenKeyboard.visible);
		TouchScreenKeyboard keyboard = TextInputManager.keyboard;
		Assert.Equal(start, keyboard.text);
		// Types after the starting text, which the keyboard received when it opened.
		Host.Type(" ok: 42!");
		Host.RunFrames(1);
		// The expected value runs the same filter over the whole string, keeping only ASCII
		// letters, digits and spaces, so " ok: 42!" ends as " ok 42"; one frame later the keyboard
		// and the box must both hold it.
		string typed = Regex.Replace(start + " ok: 42!", "[^a-zA-Z0-9 ]", "");
		Assert.Equal((typed, typed), (keyboard.text, box.text));
		var seen = new HashSet<string>();
		// Over seventy frames the field may show only the plain text and the text with a trailing
		// caret, and must show both.
		for (int i = 0; i < 70; i++) { Host.Frame(); seen.Add(field.text); }
		Assert.Equal(new HashSet<string> { typed, typed + "|" }, seen);	// the caret blinks
		Host.Click(note);	// editing already: no second keyboard
		Assert.Same(keyboard, TextInputManager.keyboard);
		Host.SubmitKeyboard();
		Host.RunFrames(5);
		// Submitting fires the completion event once with the filtered text, and the field is left
		// without the caret.
		Assert.Equal(new[] { typed }, done);
		Assert.Equal(typed, field.text);

		// Calls Input's non-public static MouseDown or MouseUp by reflection with position zero
		// and button 0, to press and release without the host's click helper.
		Action<string> mouse = m => typeof(Input).GetMethod(m, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { Vector2.zero, 0 });
		// The press is held for three frames before the release, and the keyboard opens on that
		// release.
		mouse("MouseDown");
		note.SendMessage("OnMouseDown");
		Host.RunFrames(3);	// a mouse held on a screen without touch
		mouse("MouseUp");
		note.SendMessage("OnMouseUp");
		Assert.True(TouchScreenKeyboard.visible);
		Host.Click(other);	// another box takes the keyboard: this one's edit ends with its own text
		Host.Type("zz");
		Host.RunFrames(2);
		Host.SubmitKeyboard();
		Host.RunFrames(5);
		// Switching boxes completed the first box a second time with its unchanged text, while
		// "zz" went only to the copy.
		Assert.Equal(new[] { typed, typed }, done);
		Assert.Equal((typed, start + "zz"), (box.text, other.GetComponent<TextInputBox>().text));
	}

	[Fact]
	public void WelcomeSignIsWrappedAndKeptNarrow()
	{
		BootToMainScreen();
		TextMesh sign = Get<TextMesh>("Props/WelcomeSign");
		Assert.Equal("Benvenuto nel\nnegozio!\nTocca Gioca per\naprire le porte ai\nclienti", sign.text);	// $NL$, then 18 characters a line
		float width = sign.GetComponent<Renderer>().bounds.size.x;
		// The fitted width must be at most 2.5 and above 2.375, which is 2.5 × 0.95, so the sign
		// sits within one shrink step of its limit.
		Assert.True(width <= 2.5f && width > 2.5f * 0.95f, "width " + width);
		// The fitting is done by scaling the sign down, not by cutting text.
		Assert.True(sign.transform.localScale.x < 1f);
	}

	[Fact]
	public void WrapTextMeshRowsAndLineLength()
	{
		WrapTextMesh wrap = Text("").gameObject.AddComponent<WrapTextMesh>();
		wrap.maxLineChars = 10;
		// With a limit of 10, "aa bb cc" is 8 characters and adding " dd" would make 11, so the
		// row breaks there; of the two $NL$ markers only one break survives.
		wrap.UpdateText("aa bb cc dd ee$NL$$NL$x");
		Assert.Equal("aa bb cc\ndd ee\nx", wrap.text);	// the first word counts; empty rows go
		wrap.maxLineChars = 5;
		// With a limit of 5, "longfirstword" stays whole on its own row, "a bbbb" would be 6 so
		// "bbbb" moves down, "bbbb cc" would be 7, and "cc dd" is exactly 5 and fits.
		wrap.UpdateText("longfirstword a bbbb cc dd");
		Assert.Equal("longfirstword\na\nbbbb\ncc dd", wrap.text);	// a wrapped word counts on its new line
		// The language is read from GAME_LANGUAGE here; the finally clears it so later tests see
		// the default.
		Environment.SetEnvironmentVariable("GAME_LANGUAGE", "Chinese");
		try { wrap.maxLineChars = 3; wrap.UpdateText("你好世界"); }
		finally { Environment.SetEnvironmentVariable("GAME_LANGUAGE", null); }
		Assert.Equal("你好世\n界", wrap.text);	// a character a word, with no spaces
	}

	[Fact]
	public void TextBoundsLimiterShrinksBySteps()
	{
		BootToMainScreen();
		TextMesh t = Text(new string('x', 20));	// 2 units wide
		// The 30 degree turn checks that fitting keeps the rotation; the expected count below
		// matches the unrotated 2-unit width.
		t.transform.rotation = Quaternion.Euler(0f, 30f, 0f);
		t.gameObject.AddComponent<TextBoundsLimiter>().maxWidth = 1f;
		Host.RunFrames(2);
		// 2 × 0.95^13 ≈ 1.03 is still over the 1-unit limit, while 2 × 0.95^14 ≈ 0.98 fits, so the
		// scale stops at 0.95^14.
		Assert.Equal(Mathf.Pow(0.95f, 14f), t.transform.localScale.x, 3);	// the first 0.95 step that fits
		Assert.Equal(30f, t.transform.eulerAngles.y, 2);
		t.text = "xxx";
		Host.RunFrames(1);
		// Three characters fit at full size, so the scale returns to 1 instead of staying shrunk.
		Assert.Equal(1f, t.transform.localScale.x, 3);	// grows back
	}

	[Fact]
	public void NineSliceMeshFollowsSizeAndBorder()
	{
		BootToMainScreen();
		Scale9Sprite board = Get<Scale9Sprite>("Props/SignBoard");
		Mesh m = board.GetComponent<MeshFilter>().sharedMesh;
		// A 4 × 4 vertex grid gives 16 vertices and nine quads of two triangles each, 9 × 2 × 3 =
		// 54 indices.
		Assert.Equal((16, 54), (m.vertices.Length, m.triangles.Length));
		// On the 3 × 1 board with border 0.2, vertex 0 is the top-left corner, vertex 5 the inner
		// corner 0.2 in from it, and vertex 15 the bottom-right corner.
		Assert.Equal((new Vector3(-1.5f, 0.5f), new Vector3(-1.3f, 0.3f), new Vector3(1.5f, -0.5f)), (m.vertices[0], m.vertices[5], m.vertices[15]));
		Assert.Same(board.scale9Texture, board.GetComponent<Renderer>().sharedMaterial.mainTexture);
		Assert.Equal((new Vector2(0f, 1f), new Vector2(1f, 0f)), (m.uv[0], m.uv[15]));	// the top row takes the texture's top
		(board.widthHeight, board.borderSize) = (new Vector2(0.2f, 2f), 0.3f);	// narrower than two borders: widened
		Host.RunFrames(1);
		m = board.GetComponent<MeshFilter>().sharedMesh;
		// The width is raised to two borders, 0.6, so the corners sit at ±0.3 and both inner
		// columns meet at x 0; the height 2 is kept, with the inner row 0.3 below the top at 0.7.
		Assert.Equal((new Vector3(-0.3f, 1f), new Vector3(0f, 0.7f), new Vector3(0.3f, -1f)), (m.vertices[0], m.vertices[5], m.vertices[15]));
		Scale9Sprite bare = new GameObject("Bare").AddComponent<Scale9Sprite>();	// no texture: removes itself
		Host.RunFrames(1);
		// Unity's overloaded == reports the destroyed component as null.
		Assert.True(bare == null);
	}

	[Fact]
	public void SpotRingFollowsItsTarget()
	{
		BootToMainScreen();
		SpotLightSimulator spot = Get<SpotLightSimulator>("SpotLight");
		Camera cam = Camera.main;
		Mesh ring = spot.GetComponent<MeshFilter>().mesh;
		// 72 indices make 24 triangles over the 24 vertices.
		Assert.Equal((24, 72), (ring.vertices.Length, ring.triangles.Length));
		spot.target.position = new Vector3(-1f, 0.5f, 5f);
		Host.RunFrames(30);
		Assert.Same(ring, spot.GetComponent<MeshFilter>().mesh);	// rebuilt in place, no new mesh each frame
		Vector3 v = cam.WorldToViewportPoint(spot.target.position);
		// The expected position is the target's viewport point at 1.05 times the near clip
		// distance, so the ring sits just in front of the near plane over the target.
		Vector3 at = cam.ViewportToWorldPoint(new Vector3(v.x, v.y, cam.nearClipPlane * 1.05f));
		Assert.True(Vector3.Distance(at, spot.transform.position) < 0.001f, spot.transform.position + " vs " + at);
	}

	[Fact]
	public void PropsSpinFaceAnchorFollowAndGo()
	{
		BootToMainScreen();
		Camera cam = Camera.main;
		Transform phone = Find("Props/Phone").transform, sign = Find("Props/WelcomeSign").transform;
		Renderer phoneR = phone.GetComponent<Renderer>();
		Assert.Equal(("Props", 2), (phoneR.sortingLayerName, phoneR.sortingOrder));
		// The renderer has the "Props" layer and order 2 while the component that set them is
		// gone.
		Assert.Null(phone.GetComponent<SetSortingLayerAndOrder>());
		float y = phone.eulerAngles.y;
		Host.RunSeconds(1f);
		// DeltaAngle wraps the difference into -180..180, so the check holds when the angle passes
		// 360.
		Assert.Equal(100f, Mathf.DeltaAngle(y, phone.eulerAngles.y), 1);	// 100 degrees a second
		// The welcome sign's forward axis points at the camera within half a degree.
		Assert.True(Vector3.Angle(sign.forward, cam.transform.position - sign.position) < 0.5f);
		Transform logo = Find("Props/CornerLogo").transform;	// kept 0.5 from the right edge
		// The camera's distance to (2.5, 1.5, 6) is the depth at which the top-right screen corner
		// is turned into a world point for the expected x.
		float dist = Vector3.Distance(new Vector3(2.5f, 1.5f, 6f), cam.transform.position);
		Assert.Equal(cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, dist)).x - 0.5f, logo.position.x, 3);

		phone.position = new Vector3(-1f, 0.5f, 5f);
		Host.RunFrames(1);
		LineRenderer cable = Get<LineRenderer>("Props/Cable");
		// One frame after the move the cable runs from the phone's new position to the sign board.
		Assert.Equal((phone.position, Find("Props/SignBoard").transform.position), (cable.GetPosition(0), cable.GetPosition(1)));
		Vector3 vp = cam.WorldToViewportPoint(phone.position);
		Vector3 caption = Find("PhoneCaption").transform.localPosition;
		// The caption's local position is the phone's viewport offset from the screen centre in
		// pixels, so it stays over the phone; AvatarTests.Near allows 0.5 either way.
		Assert.Equal(((vp.x - 0.5f) * Screen.width, (vp.y - 0.5f) * Screen.height), (caption.x, caption.y), new AvatarTests.Near(0.5f));
		Assert.NotNull(Host.Find("Props/Confetti"));
		Host.RunSeconds(2f);	// the burst lasts 3 s
		Assert.Null(Host.Find("Props/Confetti"));
	}

	[Fact]
	public void EditorAndPcOnlyObjectsGoReporterDrawsEachLineOnce()
	{
		BootToMainScreen();
		// The editor-only loader object is gone from the scene.
		Assert.Null(Host.Find("EditorSceneLoader"));
		// The PC actions object stays but without its component, so Escape requests no quit.
		Assert.Null(Find("PCDedicatedActions").GetComponent<PCDedicatedActions>());
		Host.KeyPress(KeyCode.Escape);	// no PC quit on the main screen
		Assert.False(Host.quitRequested);
		Debug.Log("hello");
		Host.RunFrames(3);
		// A single Debug.Log gives exactly one reporter line across three frames.
		Assert.Equal(1, Host.log.Count(l => l == "[reporter] [log] hello"));
	}
}
