using UnityEngine;

/// <summary>
/// Builds a CharacterAvatar model in code (Unity keeps it in a prefab): head, body ("boy" and
/// "girl" renderers), legs, skirt, eyes, nose and mouth with toon materials, the hair locator, the
/// name badge, an Animator with every state the scripts play, and blinking eyes and mouth.
/// </summary>
public static class AvatarBuilder {

	// Looping states; the idle ones call PlayLookAroundAnimation at the end of each loop
	static readonly string[] LOOPS = { "idle", "walk", "talk", "idle_creation", "thief_idle", "thief_walk" };
	// Mood states voice themselves (PlayClientSFX) and go back to idle
	public static readonly string[] MOODS = { "happy", "angry", "discontent", "enthusiastic" };
	// One-shot states and the state that follows each
	static readonly string[,] ONCE = { { "look_around", "idle" }, { "look_devices", "idle" }, { "look_devices_alt", "idle" },
		{ "hasty", "idle" }, { "stinky_scratch", "idle" }, { "thief_steal", "thief_idle" }, { "thief_beat", "thief_disappear" }, { "thief_disappear", null } };

	public static RuntimeAnimatorController Controller() {
		RuntimeAnimatorController c = new RuntimeAnimatorController();
		foreach(string s in LOOPS)
			c.AddState(s, 2f);
		c.AddEvent("idle", 1.95f, "PlayLookAroundAnimation").AddEvent("thief_idle", 1.95f, "PlayLookAroundAnimation");
		foreach(string s in MOODS)
			c.AddState(s, 2f, false, "idle").AddEvent(s, 0.1f, "PlayClientSFX");
		for(int i = 0; i < ONCE.GetLength(0); i++)
			c.AddState(ONCE[i, 0], 1.5f, false, ONCE[i, 1]);
		return c.AddTrigger("mood2Idle", "idle", true);
	}

	public static CharacterAvatar Build(Transform parent, string name, CharacterAvatar.Gender gender, CharacterAvatar.StartingState state, Vector3 pos = default(Vector3)) {
		GameObject go = UIKit.Node(parent, name, pos);
		Transform t = go.transform;
		CharacterAvatar av = go.AddComponent<CharacterAvatar>();
		av.gender = gender;
		av.startingState = state;

		av.legs = new Renderer[] { UIKit.Part(t, "Legs", new Vector3(0f, 0.4f, 0f)) };
		av.skirt = new Renderer[] { UIKit.Part(t, "Skirt", new Vector3(0f, 0.7f, 0f)) };
		av.body = new Renderer[] { UIKit.Part(t, "Body_boy", Vector3.up), UIKit.Part(t, "Body_girl", Vector3.up) };
		MeshRenderer head = UIKit.Part(t, "Head", new Vector3(0f, 1.5f, 0f));
		av.head = new Renderer[] { head };
		Transform h = head.transform;
		av.eyes = new Renderer[] { UIKit.Part(h, "Eyes", new Vector3(0f, 0.05f, 0.2f)) };
		av.nose = new Renderer[] { UIKit.Part(h, "Nose", new Vector3(0f, -0.05f, 0.25f)) };
		av.mouth = new Renderer[] { UIKit.Part(h, "Mouth", new Vector3(0f, -0.15f, 0.2f)) };
		av.hairLocator = UIKit.Node(h, "Hair Locator", new Vector3(0f, 0.2f, 0f)).transform;

		// The badge: a plate and the name card below it
		Transform badge = UIKit.Part(t, "Badge", new Vector3(0f, 2.1f, 0f)).transform;
		UIKit.Text3D(badge, "Card", "", new Vector3(0f, 0f, -0.01f), 0.05f);
		av.card = badge.GetChild(0).gameObject.AddComponent<WrapTextMesh>();
		av.card.maxLineChars = 12;

		go.AddComponent<Animator>().runtimeAnimatorController = Controller();
		go.AddComponent<EyesBlink>().animatedPart = EyesBlink.AnimatedPart.Eyes;
		go.AddComponent<EyesBlink>().animatedPart = EyesBlink.AnimatedPart.Mouth;
		av.SetGender();
		return av;
	}
}
