// The avatar creation screen, its parts/colours/tabs/gender/rotation/blink, and the avatar model.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using AssetType = AvatarAssetToggle.AssetType;

/// <summary>
/// Each test boots the game, or reaches the avatar screen from the main screen, and drives it
/// through Click, Host.Type and swipes. It then checks the avatar's fields, its renderers' textures
/// and the save file under the data folder that the base class empties before each test.
/// </summary>
public class AvatarTests : GameTest
{
	/// <summary>
	/// Male leaves out legs, glasses and the hair and glasses colour indices, so those come from
	/// the loader's defaults. PartsTabsAndGenderChangeTheAvatar expects the legs at index 4 of
	/// boyLegsWhiteTextures for it.
	/// </summary>
	const string Male = "{\"gender\": \"Male\", \"skin\": \"White\", \"hair\": 1, \"head\": 2, \"body\": 0, \"eyes\": 1, \"eyesColorIndex\": 0, \"nose\": 0, \"mouth\": 0, \"username\": \"Ugo\"}";
	const string Female = "{\"gender\": \"Female\", \"skin\": \"Dark\", \"hair\": 2, \"head\": 3, \"body\": 1, \"legs\": 2, \"eyes\": 2, \"eyesColorIndex\": 3, "
		+ "\"nose\": 4, \"mouth\": 5, \"glasses\": 1, \"glassesMaterialIndex\": 2, \"username\": \"Bea\"}";


	/// <summary>
	/// FindWithTag returns a single object tagged "Avatar", so the screen is expected to hold one
	/// avatar.
	/// </summary>
	static CharacterAvatar Avatar() { return GameObject.FindWithTag("Avatar").GetComponent<CharacterAvatar>(); }
	/// <summary>
	/// SAVE_PATH lies under the data folder the base constructor deletes, so this file exists only
	/// when Open writes it or the screen's Save button does.
	/// </summary>
	static string SavedFile { get { return Registry.SAVE_PATH + "avatars/default.json"; } }
	/// <summary>
	/// On fails the test through Find when the path is missing, and otherwise returns whether that
	/// UIToggle is checked.
	/// </summary>
	static bool On(string path) { return Find("UI Root/" + path).GetComponent<UIToggle>().value; }

	// the avatar screen, from the main screen's Avatar button; a saved avatar first when given
	static CharacterAvatar Open(string saved = null)
	{
		// The file is written before boot so that the screen finds the saved avatar when it loads.
		if (saved != null) {
			Directory.CreateDirectory(Registry.SAVE_PATH + "avatars");
			File.WriteAllText(SavedFile, saved);
		}
		BootToMainScreen();
		Click("UI Root/AvatarButton");
		Assert.True(MainScreenTests.Reach("AvatarCustomization"));
		// Two more frames run after the level change, before the avatar is looked up.
		Host.RunFrames(2);
		return Avatar();
	}

	/// <summary>
	/// Maps a toggle's asset type to the avatar's current index, so each checked toggle can be
	/// compared with the part it stands for. Gender and skin are enum values cast to int, and the
	/// default branch answers for glasses.
	/// </summary>
	static int IndexOf(CharacterAvatar a, AssetType t)
	{
		switch (t) {
			case AssetType.Gender: return (int)a.gender;
			case AssetType.Skin: return (int)a.skin;
			case AssetType.Head: return a.headIndex;
			case AssetType.Body: return a.bodyIndex;
			case AssetType.Legs: return a.legsIndex;
			case AssetType.Hair: return a.hairIndex;
			case AssetType.Eyes: return a.eyesIndex;
			case AssetType.Nose: return a.noseIndex;
			case AssetType.Mouth: return a.mouthIndex;
			default: return a.glassesIndex;
		}
	}

	[Fact]
	public void FirstAvatarIsMadeNamedSavedThenStoreOpens()
	{
		CharacterAvatar av = Open();
		Assert.False(File.Exists(SavedFile));
		// the toggles show the default avatar's parts
		var on = Find("UI Root/Assets").GetComponentsInChildren<AvatarAssetToggle>(true).Where(t => t.GetComponent<UIToggle>().value).ToArray();
		foreach (AvatarAssetToggle t in on)
			Assert.Equal(IndexOf(av, t.assetType), t.assetIndex);
		// The set of checked asset types must fall within these six. No head, hair, legs or
		// glasses toggle may be checked for a new avatar.
		Assert.Subset(new HashSet<AssetType>(on.Select(t => t.assetType)), new HashSet<AssetType> { AssetType.Gender, AssetType.Skin, AssetType.Body, AssetType.Eyes, AssetType.Nose, AssetType.Mouth });
		Click("UI Root/NameInput");
		// Typing "Ann!!  Lee" drops the "!!" and joins the two blanks into one, which gives "Ann
		// Lee" on both the avatar and its name card.
		Host.Type("Ann!!  Lee");
		Assert.Equal(("Ann Lee", "Ann Lee"), (av.username, av.card.text));
		Click("UI Root/SaveButton");
		// A first avatar continues to the Store, not to the main screen, and earns no
		// TimeForChanges.
		Assert.True(MainScreenTests.Reach("Store"));
		Assert.Contains("\"username\":\"Ann Lee\"", File.ReadAllText(SavedFile));
		Assert.False(UserDataSync.syncAgent.AchievementUnlocked(AchievementsV0.TimeForChanges));
	}

	[Fact]
	public void SavedAvatarIsEditedThenMainScreenOpensWithTimeForChanges()
	{
		CharacterAvatar av = Open(Female);
		Assert.Equal((CharacterAvatar.Gender.Female, CharacterAvatar.Skin.Dark, 2, 1, "Bea"), (av.gender, av.skin, av.hairIndex, av.glassesIndex, av.username));
		Assert.Equal("Bea", Find("UI Root/NameInput").GetComponent<UIInput>().value);
		Assert.Equal((1, 2), (av.bodyIndex, av.legsIndex));
		// The Female avatar's hair 2, glasses 1 and legs 2 check the toggles on the female tabs.
		Assert.True(On("Assets/GenderTab/Female") && On("Assets/HairFemaleTab/Hair2") && On("Assets/GlassesTab/Glasses1") && On("Assets/BodyFemaleTab/Legs2"));
		// Colour toggles carry the index as a prefix, so glassesMaterialIndex 2 checks
		// "2GlassesMaterial" and eyesColorIndex 3 checks "3EyesColor".
		Assert.True(On("Assets/GlassesTab/Colors/2GlassesMaterial") && On("Assets/EyesTab/Colors/3EyesColor"));
		Assert.False(On("Assets/HairMaleTab/Hair2"));
		Click("UI Root/SaveButton");
		// Saving an avatar that was already saved returns to the main screen and unlocks
		// TimeForChanges.
		Assert.True(MainScreenTests.Reach("MainScreen"));
		Assert.True(UserDataSync.syncAgent.AchievementUnlocked(AchievementsV0.TimeForChanges));
		Assert.Contains("\"gender\":\"Female\"", File.ReadAllText(SavedFile));
	}

	[Fact]
	public void BlankNameShowsInvalidNamePopup()
	{
		Open();
		Click("UI Root/NameInput");
		Host.Type("  !! ");	// cleaned to a single blank
		Click("UI Root/SaveButton");
		Host.RunFrames(5);
		// The blank name keeps the game on the avatar screen and writes no file.
		Assert.Equal("AvatarCustomization", Application.loadedLevelName);
		Assert.False(File.Exists(SavedFile));
		Click("UI Root/InvalidNamePopup(Clone)/CloseButton");	// UIPopUpHandler
		Host.RunFrames(1);
		Assert.Null(Host.Find("InvalidNamePopup(Clone)"));
	}

	[Fact]
	public void TypedNameIsCleaned()
	{
		CharacterAvatar av = Open(Male);
		UIInput input = Find("UI Root/NameInput").GetComponent<UIInput>();
		// Each pair is typed text and its expected result. "Ann \t  Lee" shows that a run of
		// blanks and tabs becomes one space. "Ann Lee  Smith Jr" shows that only the first space
		// survives, giving "Ann LeeSmithJr".
		foreach (var (typed, clean) in new[] { ("Ann!@#Lee", "AnnLee"), ("Ann \t  Lee", "Ann Lee"), ("Ann Lee  Smith Jr", "Ann LeeSmithJr") }) {
			// Setting the input's value directly, without typing, must also update the avatar's
			// username.
			input.value = typed;
			Assert.Equal((clean, clean), (input.value, av.username));
		}
	}

	[Fact]
	public void PartsTabsAndGenderChangeTheAvatar()
	{
		CharacterAvatar av = Open(Male);
		Assert.Same(Registry.legsTextures[Registry.boyLegsWhiteTextures[4]], av.legs[0].material.mainTexture);	// the last legs of the list
		Click("UI Root/Categories/CategoryHead");
		Assert.True(Find("UI Root/Assets/HeadTab").activeSelf);
		Assert.False(Find("UI Root/Assets/GenderTab").activeSelf);
		// Head3 sets headIndex 3, and as a white male the texture comes from
		// boyHeadWhiteTextures[3].
		Click("UI Root/Assets/HeadTab/Head3");
		Assert.Equal(3, av.headIndex);
		Assert.Same(Registry.headTextures[Registry.boyHeadWhiteTextures[3]], av.head[0].material.mainTexture);
		Assert.NotNull(Host.Find("AV-Custom-Particles(Clone)"));	// stars on the changed part, gone when done
		Host.RunSeconds(1.5f);
		Assert.Null(Host.Find("AV-Custom-Particles(Clone)"));
		Click("UI Root/Categories/CategorySkin");
		Click("UI Root/Assets/SkinTab/Skin1");
		// Skin1 makes the skin Dark, bodyIndex reads 4, and the body texture switches to the black
		// list at the same index.
		Assert.Equal((CharacterAvatar.Skin.Dark, 4), (av.skin, av.bodyIndex));
		Assert.Same(Registry.bodyTextures[Registry.boyBodyBlackTextures[4]], av.body[0].material.mainTexture);
		Host.RunSeconds(1.5f);

		Click("UI Root/Categories/CategoryGender");
		Click("UI Root/Assets/GenderTab/Female");
		Assert.True(Logged("[audio] sfx_avatar_gender"));
		Assert.False(Host.uiInputAllowed());	// no taps while it spins
		bool stars = false;
		// 75 frames make 2.5 s (375 frames are 12.5 s), the time for the spin to finish. No
		// particles may appear in any of those frames.
		for (int i = 0; i < 75; i++) { Host.Frame(); stars |= Host.Find("AV-Custom-Particles(Clone)") != null; }
		Assert.False(stars);	// no stars for the refresh of every part
		Assert.True(Host.uiInputAllowed());
		Assert.Equal(180f, av.transform.eulerAngles.y, 1);
		Assert.Equal(CharacterAvatar.Gender.Female, av.gender);
		// The female avatar draws with the second body renderer and disables the first.
		Assert.Equal((false, true), (av.body[0].enabled, av.body[1].enabled));
		// Head index 3 and the Dark skin carry over, so the head texture now comes from
		// girlHeadBlackTextures[3].
		Assert.Same(Registry.headTextures[Registry.girlHeadBlackTextures[3]], av.head[0].material.mainTexture);	// every part refreshed
		Click("UI Root/Categories/CategoryHair");
		Assert.Equal((false, true), (Find("UI Root/Assets/HairMaleTab").activeSelf, Find("UI Root/Assets/HairFemaleTab").activeSelf));
		Click("UI Root/Categories/CategoryGender");
		// Each swipe first turns the avatar off its front. The alternating clicks start with Male
		// while the avatar is Female, so every click really changes gender and starts a spin.
		for (int i = 0; i < 4; i++) {	// turned by a swipe, it spins either way back to the front
			Host.Swipe(new Vector2(1000f, 360f), new Vector2(800f, 360f));
			Click("UI Root/Assets/GenderTab/" + (i % 2 == 0 ? "Male" : "Female"));
			Host.RunSeconds(2.5f);
			Assert.Equal(180f, av.transform.eulerAngles.y, 1);
		}
	}

	[Fact]
	public void HairAccessoryCyclesColoursApplyGlassesLiftOnFaceTab()
	{
		CharacterAvatar av = Open(Female);
		Click("UI Root/Categories/CategoryHair");
		Click("UI Root/Assets/HairFemaleTab/Hair4");	// a style with an accessory
		Assert.Equal(4, av.hairIndex);
		// The particles' viewport point must lie inside 0..1 on x and y with a positive z, which
		// puts it in front of the camera.
		Vector3 stars = Host.Find("AV-Custom-Particles(Clone)").transform.position, seen = Camera.main.WorldToViewportPoint(stars);
		Assert.True(seen.z > 0f && seen.x > 0f && seen.x < 1f && seen.y > 0f && seen.y < 1f, "stars out of the camera's view");
		Assert.True(Vector3.Distance(Camera.main.transform.position, stars) < Vector3.Distance(Camera.main.transform.position, av.head[0].bounds.center), "stars behind the face");
		Renderer accessory = av.hairInstance.transform.Find("Accessory").GetComponent<Renderer>();
		int colour = av.hairAccessoryColor;
		Color tint = accessory.material.GetColor("_TintColor");
		Click("UI Root/Assets/HairFemaleTab/Hair4");	// the chosen style again: next accessory colour
		// The accessory colour wraps after 10 values, so a colour of 9 turns to 0.
		Assert.Equal((colour + 1) % 10, av.hairAccessoryColor);
		Assert.NotEqual(tint, accessory.material.GetColor("_TintColor"));
		Click("UI Root/Assets/HairFemaleTab/Colors/3HairColor");
		Assert.Equal(CharacterAvatar.HAIR_COLORS[3], av.hairColor);
		// The colour toggle's prefix 3 selects HAIR_COLORS[3] for both the avatar field and the
		// tint of the "Hair" renderer.
		Assert.Equal(CharacterAvatar.HAIR_COLORS[3], av.hairInstance.transform.Find("Hair").GetComponent<Renderer>().material.GetColor("_TintColor"));

		Click("UI Root/Categories/CategoryGlasses");
		Click("UI Root/Assets/GlassesTab/Colors/4GlassesMaterial");
		Assert.Same(Registry.lensTextures[4], av.glassesInstance.transform.Find("Lens_L").GetComponent<Renderer>().material.mainTexture);
		Click("UI Root/Categories/CategoryEyes");
		Click("UI Root/Assets/EyesTab/Colors/5EyesColor");
		// The eyes texture comes from girlEyesStyles[2] because the avatar is female with eyes 2,
		// and colour 5 selects the texture at index 5.
		Assert.Same(Registry.girlEyesStyles[2].coloredEyesTextures[5], av.eyes[0].material.mainTexture);
		Host.RunSeconds(1f);
		Transform glasses = av.glassesInstance.transform;
		// On the eyes tab the glasses tilt to an x angle of 315 and rise by 0.25. Leaving for the
		// nose tab brings them back, and DeltaAngle lets an angle of 0 or 360 both count as 0.
		Assert.Equal((315f, 0.25f), (glasses.localEulerAngles.x, glasses.localPosition.y), new Near());
		Click("UI Root/Categories/CategoryNose");
		Host.RunSeconds(1f);
		Assert.Equal((0f, 0f), (Mathf.DeltaAngle(0f, glasses.localEulerAngles.x), glasses.localPosition.y), new Near());
	}

	// pairs of floats equal within a tolerance
	internal class Near : IEqualityComparer<(float, float)>
	{
		readonly float tolerance;
		public Near(float tolerance = 0.01f) { this.tolerance = tolerance; }
		public bool Equals((float, float) a, (float, float) b) { return Mathf.Abs(a.Item1 - b.Item1) < tolerance && Mathf.Abs(a.Item2 - b.Item2) < tolerance; }
		/// <summary>
		/// A constant hash keeps any two pairs that Equals calls near in the same bucket, since
		/// nearby pairs may hash differently otherwise.
		/// </summary>
		public int GetHashCode((float, float) a) { return 0; }
	}

	[Fact]
	public void SwipeOnRightHalfTurnsAvatarAndEyesBlink()
	{
		CharacterAvatar av = Open(Male);
		float y = av.transform.eulerAngles.y;
		// The swipe on the left half must leave the yaw unchanged to two decimals.
		Host.Swipe(new Vector2(300f, 360f), new Vector2(100f, 360f));	// left half: ignored
		Assert.Equal(y, av.transform.eulerAngles.y, 2);
		Host.Swipe(new Vector2(1000f, 360f), new Vector2(800f, 360f));	// a leftward swipe turns it by 720 degrees a screen width
		// For a screen 1280 wide, the 200-pixel swipe gives 200 × 8/9 = 177.8, and 177.8 / 1280 ×
		// 720 = 100 degrees.
		Assert.Equal(200f * 8f / 9f / Screen.width * 720f, Mathf.DeltaAngle(y, av.transform.eulerAngles.y), 1);

		var eyes = new List<Vector2>();
		var mouth = new HashSet<Vector2>();
		for (int i = 0; i < 375; i++) {	// 12.5 s: a blink every 4.6 to 5.75 s closes the eyes (offset 0) for a moment
			Host.Frame();
			Vector2 o = av.eyes[0].material.mainTextureOffset;
			// Only changes of the offset are recorded, so the expected four values mean exactly
			// three changes in 375 frames.
			if (eyes.Count == 0 || eyes.Last() != o) eyes.Add(o);
			mouth.Add(av.mouth[0].material.mainTextureOffset);
		}
		Assert.Equal(new[] { Vector2.zero, Vector2.up * 0.5f, Vector2.zero, Vector2.up * 0.5f }, eyes);
		Assert.Single(mouth);	// the mouth moves only while talking
	}

	[Fact]
	public void AvatarSavesLoadsParsesAndWrapsItsName()
	{
		BootToMainScreen();
		CharacterAvatar a = AvatarBuilder.Build(null, "A", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Hybrid);
		CharacterAvatar b = AvatarBuilder.Build(null, "B", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Hybrid);
		a.SetGender(CharacterAvatar.Gender.Female);
		a.SetSkin(CharacterAvatar.Skin.Dark);
		(a.hairIndex, a.hairAccessoryColor, a.hairColor, a.bodyIndex, a.legsIndex, a.headIndex) = (2, 5, CharacterAvatar.HAIR_COLORS[4], 1, 2, 3);
		(a.eyesIndex, a.eyesColorIndex, a.noseIndex, a.mouthIndex, a.glassesIndex, a.glassesMaterialIndex) = (4, 5, 1, 2, 3, 1);
		a.username = "Marco Rossi Bianchi";
		Assert.True(a.SaveAvatar("t1"));
		Assert.True(b.LoadAvatar("t1"));
		// ToString stands in for a field-by-field comparison of every saved setting.
		Assert.Equal(a.ToString(), b.ToString());
		Assert.Equal(("Marco Rossi\nBianchi", "Marco Rossi Bianchi"), (b.card.text, b.name));	// the badge wraps at 12 characters
		Assert.True(b.card.transform.parent.GetComponent<Renderer>().enabled);
		// glassesIndex 3 must load glassesPrefabs[3], which Unity names with "(Clone)" when
		// instantiated.
		Assert.Equal(Registry.glassesPrefabs[3].name + "(Clone)", b.glassesInstance.name);
		Assert.False(b.LoadAvatar("missing"));
		// An unknown gender makes Parse return false and write a warning to the log.
		Assert.False(b.Parse(new Dictionary<string, object> { { "gender", "Robot" } }));
		Assert.True(Logged("[warning]"));
		b.username = "";	// no name: no badge
		Assert.False(b.card.transform.parent.GetComponent<Renderer>().enabled);
	}

	[Fact]
	public void RandomAvatarsStayInRegistryRanges()
	{
		BootToMainScreen();
		CharacterAvatar c = AvatarBuilder.Build(null, "C", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Customer);
		var genders = new HashSet<CharacterAvatar.Gender>();
		for (int i = 0; i < 200; i++) {
			c.CreateRandom();
			bool male = c.gender == CharacterAvatar.Gender.Male;
			genders.Add(c.gender);
			// Only a male may draw -1, no hair, and in that case no hair instance is checked.
			Assert.InRange(c.hairIndex, male ? -1 : 0, 5);
			if (c.hairIndex >= 0)
				Assert.Equal(Registry.hairPrefabs[(male ? Registry.boyHairPrefabs : Registry.girlHairPrefabs)[c.hairIndex]].name + "(Clone)", c.hairInstance.name);
			Assert.InRange(c.bodyIndex, 0, 4);
			Assert.InRange(c.headIndex, 0, Registry.boyHeadWhiteTextures.Length - 1);
			Assert.InRange(c.eyesIndex, 0, Registry.boyEyesStyles.Length - 1);
			Assert.InRange(c.eyesColorIndex, 0, 5);
			Assert.InRange(c.noseIndex, 0, Registry.boyNoseWhiteTextures.Length - 1);
			Assert.InRange(c.mouthIndex, 0, Registry.mouthTextures.Length - 1);
			Assert.InRange(c.glassesIndex, -1, Registry.glassesPrefabs.Length - 1);
			Assert.Contains(c.hairColor, CharacterAvatar.HAIR_COLORS);
			Assert.False(string.IsNullOrEmpty(c.username));	// customers get a name but no badge
			Assert.False(c.card.transform.parent.GetComponent<Renderer>().enabled);
			// The body texture list depends on both gender and skin, and the body index is taken
			// in that list.
			int[] bodies = male ? (c.skin == CharacterAvatar.Skin.White ? Registry.boyBodyWhiteTextures : Registry.boyBodyBlackTextures)
				: (c.skin == CharacterAvatar.Skin.White ? Registry.girlBodyWhiteTextures : Registry.girlBodyBlackTextures);
			Assert.Same(Registry.bodyTextures[bodies[c.bodyIndex]], c.body[0].material.mainTexture);
		}
		// The fixed seed that GameTest sets makes the 200 draws repeat from run to run, and they
		// must include both genders.
		Assert.Equal(2, genders.Count);
		c.CreateDefault();
		// CreateDefault picks body index 4.
		Assert.Equal(4, c.bodyIndex);	// the last body of the list
	}

	[Fact]
	public void NearbyDevicesNearestFirstAndFacedOnStart()
	{
		BootToMainScreen();
		CharacterAvatar c = AvatarBuilder.Build(null, "C", CharacterAvatar.Gender.Male, CharacterAvatar.StartingState.Customer, new Vector3(10f, 0f, 10f));
		c.headDeviceOnStart = true;
		// Seen from (10, 0, 10), the devices lie at about 1.80, 1 and 3 units. The test expects
		// the two nearer ones, nearest first, and the one at 3 left out.
		foreach (Vector3 p in new[] { new Vector3(10f, 1f, 11.5f), new Vector3(11f, 0f, 10f), new Vector3(10f, 0f, 13f) }) {
			GameObject d = new GameObject("Device");
			d.layer = LayerMask.NameToLayer("Device");
			d.AddComponent<BoxCollider>();
			d.transform.position = p;
		}
		Assert.Equal(new[] { new Vector3(11f, 0f, 10f), new Vector3(10f, 1f, 11.5f) }, c.NearDevices());
		Host.RunFrames(1);	// Start turns it to the nearest, level
		// The nearest device lies along +x, which gives a yaw of 90. The pitch stays 0 even though
		// the second device sits 1 unit higher.
		Assert.Equal(90f, c.transform.eulerAngles.y, 1);
		Assert.Equal(0f, c.transform.eulerAngles.x, 1);
		Bounds all = c.gameObject.AddComponent<TotalBounds>().totalBoundsUpdated;	// every part's renderer
		Assert.Equal((0.4f, 2.1f), (all.min.y, all.max.y), new Near());
	}
}
