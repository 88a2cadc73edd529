using System.Collections.Generic;
using UnityEngine;
using Gender = CharacterAvatar.Gender;
using State = CharacterAvatar.StartingState;

/// <summary>
/// Level 3, the store: the floor graph (StoreWaypoints), the stands, the shoppers and their
/// prefabs, StoreManager with the score display, the sales dialogue, the TV encyclopaedia, the
/// pause menu and the store's animated props, seen by a camera that pans sideways.
/// </summary>
public static class StoreScene {

	const int PLAYER = 8, INPUT = 10;

	// Stands in holes of the floor grid, beside every pavilion; the last three are out of the camera's first view
	static readonly Vector3[] STANDS = {
		new Vector3(-3f, 0f, -0.5f), new Vector3(-3f, 0f, 2.5f), new Vector3(0f, 0f, 3.5f), new Vector3(0f, 0f, 0.5f),
		new Vector3(0f, 0f, -3.5f), new Vector3(1f, 0f, 7.5f), new Vector3(4f, 0f, 3.5f), new Vector3(3f, 0f, 0.5f),
		new Vector3(5f, 0f, 6.5f), new Vector3(6f, 0f, 6.5f), new Vector3(6f, 0f, -3.5f),
		new Vector3(-3f, 0f, -3.5f), new Vector3(-6f, 0f, -3.5f), new Vector3(-4f, 0f, -6.5f)
	};

	public static void Build() {
		Camera cam = UIKit.Node(null, "Main Camera", new Vector3(3f, 6f, -10f)).AddComponent<Camera>();
		cam.tag = "MainCamera";
		cam.fieldOfView = 40f;
		cam.transform.rotation = Quaternion.Euler(30f, 0f, 0f);
		CameraPanZoom pan = cam.gameObject.AddComponent<CameraPanZoom>();
		pan.minX = -3f;
		pan.maxX = 3f;

		// Portraits are copies of the shoppers, Player collider included: the UI sits far below the floor
		Transform root = UIKit.Root(false).transform;
		root.position = Vector3.down * 100f;
		LoadingScene.AddSceneLoader();

		Transform waypoints = Waypoints();
		StoreLivingObjects living = Living();
		Stands();
		Transform counter = Props();
		UIKit.Node(null, "SpotLight").AddComponent<SpotLightSimulator>().target = counter;

		ScoreUIManager score = UIKit.Node(root, "ScoreUI", new Vector3(150f - Screen.width / 2f, Screen.height / 2f - 50f, 0f)).AddComponent<ScoreUIManager>();
		score.scoreLabel = Caption(score.transform, "Score", "storeScore", "0", 0f);
		score.satisfactionLabel = Caption(score.transform, "Satisfaction", "storeSatisfaction", "100%", -40f);
		score.gameOverScreen = GameOver(root);

		DialogueSystem dialogue = StoreDialogueView.Build(root);
		Transform tv = UIKit.Part(null, "TV", new Vector3(2f, 2.5f, 9.3f)).transform;
		tv.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 1.2f, 0.2f);
		SpriteRenderer arrow = UIKit.Node(tv, "Arrow", Vector3.up).AddComponent<SpriteRenderer>();
		TVPopup tvPopup = StoreTVView.Build(root, dialogue, tv.gameObject.AddComponent<ClickListener>(), arrow);

		PauseButtonManager pause = UIKit.Button(root, "PauseButton", new Vector3(Screen.width / 2f - 60f, Screen.height / 2f - 60f, 0f), null, null, null, 80, 80).gameObject.AddComponent<PauseButtonManager>();
		pause.GetComponent<UIButton>().onClick.Add(new EventDelegate(pause, "ShowPauseMenu"));
		pause.uiRoot = root;
		pause.pauseMenu = PausePrefab();
		pause.pauseMenu.gameOverScreen = score.gameOverScreen;

		// Last, so that it starts after the views it drives
		StoreManager store = UIKit.Node(null, "StoreManager").AddComponent<StoreManager>();
		store.dialogueSystem = dialogue;
		store.scoreUI = score;
		store.storeLivingObjects = living;
		store.storeWaypoints = waypoints;
		store.tutor = AvatarPrefab("Tutor", 0, Gender.Male, State.Tutor);
		store.tvPopup = tvPopup;
	}

	// Node i one unit from each neighbour on a grid: consecutive indices side by side in x, the others a
	// row apart in z (rows run towards the counter). The exits 71 and 84 come out at x 8, z 0.5 and -0.5.
	static Vector3[] Layout() {
		int[][] adjacency = WaypointSystem.ADJACENCY_LISTS;
		Vector3[] p = new Vector3[adjacency.Length];
		bool[] placed = new bool[p.Length];
		Queue<int> open = new Queue<int>();
		p[0] = new Vector3(0f, 0f, 8.5f);
		placed[0] = true;
		open.Enqueue(0);
		while(open.Count > 0) {
			int a = open.Dequeue();
			foreach(int b in adjacency[a]) {
				if(placed[b])
					continue;
				placed[b] = true;
				p[b] = p[a] + (Mathf.Abs(b - a) == 1 ? Vector3.right * (b - a) : Vector3.back * Mathf.Sign(b - a));
				open.Enqueue(b);
			}
		}
		return p;
	}

	static Transform Waypoints() {
		Transform w = UIKit.Node(null, "StoreWaypoints").transform;
		Vector3[] p = Layout();
		for(int i = 0; i < p.Length; i++)
			UIKit.Node(w, i.ToString(), p[i]);
		return w;
	}

	// Shoppers come in from two points outside the doors
	static StoreLivingObjects Living() {
		StoreLivingObjects l = UIKit.Node(null, "StoreLivingObjects").AddComponent<StoreLivingObjects>();
		l.avatarPrefab = Shopper("Shopper", Gender.Male, State.Customer);
		l.stinkyPrefab = Shopper("Stinky", Gender.Stink, State.Hybrid);
		l.thiefPrefab = Shopper("Thief", Gender.Thief, State.Hybrid);
		l.spawnPoints = new Transform[] { UIKit.Node(l.transform, "SpawnNorth", new Vector3(12f, 0f, 5f)).transform, UIKit.Node(l.transform, "SpawnSouth", new Vector3(12f, 0f, -10f)).transform };
		l.stinkDrop = UIKit.Prefab("StinkDrop", INPUT, p => {
			p.tag = "Stink";
			p.AddComponent<SpriteRenderer>();
			p.AddComponent<BoxCollider>().size = new Vector3(0.6f, 0.05f, 0.6f);
		});
		return l;
	}

	// A CharacterAvatar prefab (the avatar is the holder's child, as Instantiate copies it alone)
	public static CharacterAvatar AvatarPrefab(string name, int layer, Gender gender, State state, System.Action<GameObject> fill = null) {
		return UIKit.Prefab(name, layer, p => {
			CharacterAvatar a = AvatarBuilder.Build(p.transform, name, gender, state);
			if(fill != null)
				fill(a.gameObject);
		}).transform.GetChild(0).GetComponent<CharacterAvatar>();
	}

	// Body on "Player" (with the Walker the store adds), the tappable capsule on "InputControls", balloons over the head
	static CharacterAvatar Shopper(string name, Gender gender, State state) {
		return AvatarPrefab(name, PLAYER, gender, state, go => {
			go.AddComponent<Customer>();
			go.AddComponent<AvatarAnimationEvents>();
			BoxCollider body = go.AddComponent<BoxCollider>();
			body.center = new Vector3(0f, 0.9f, 0f);
			body.size = new Vector3(0.5f, 1.8f, 0.5f);
			GameObject tap = UIKit.Node(go.transform, "Tappable");
			tap.layer = INPUT;
			CapsuleCollider capsule = tap.AddComponent<CapsuleCollider>();
			capsule.center = Vector3.up;
			capsule.radius = 0.4f;
			tap.AddComponent<ClickListener>();
			Balloon b = UIKit.Node(go.transform, "Balloon", new Vector3(0f, 2.6f, 0f)).AddComponent<Balloon>();
			b.balloon = UIKit.Node(b.transform, "Talk").AddComponent<SpriteRenderer>();
			b.cloud = UIKit.Node(b.transform, "Cloud").AddComponent<SpriteRenderer>();
			b.iconCanvas = UIKit.Node(b.transform, "Icon").AddComponent<SpriteRenderer>();
		});
	}

	// Stands stocked by StoreDevicesManager; a click on an empty one restocks it
	static void Stands() {
		StoreDevicesManager m = UIKit.Node(null, "StoreDevices").AddComponent<StoreDevicesManager>();
		ParticleSystem sparkle = ((GameObject)Resources.Load("runtime-prefab/AV-Custom-Particles")).GetComponent<ParticleSystem>();
		m.devices = new DeviceStand[STANDS.Length];
		for(int i = 0; i < STANDS.Length; i++) {
			GameObject s = UIKit.Part(m.transform, "Stand" + i, STANDS[i]).gameObject;
			BoxCollider c = s.AddComponent<BoxCollider>();
			c.center = Vector3.up * 0.5f;
			c.size = new Vector3(0.8f, 1f, 0.8f);
			s.AddComponent<ClickListener>();
			UIKit.Node(s.transform, "Device Locator", Vector3.up);
			UIKit.Part(s.transform, "Shadow", Vector3.up * 0.01f);
			DeviceStand d = m.devices[i] = s.AddComponent<DeviceStand>();
			d.missingDevice = UIKit.Node(s.transform, "Missing", Vector3.up * 1.5f).AddComponent<SpriteRenderer>();
			d.spawnParticle = sparkle;
		}
	}

	// The counter, the doors, and the props to look at or play with; returns the counter
	static Transform Props() {
		Transform props = UIKit.Node(null, "Props").transform;
		Transform counter = UIKit.Part(props, "Counter", new Vector3(5f, 0.5f, -3.5f)).transform;

		DoorOMatic door = UIKit.Node(props, "Doors", new Vector3(8.6f, 0f, 0f)).AddComponent<DoorOMatic>();
		door.watchFor = 1 << PLAYER;
		door.doors = new Transform[] { UIKit.Part(door.transform, "DoorNorth", new Vector3(0f, 1f, 0.5f)).transform, UIKit.Part(door.transform, "DoorSouth", new Vector3(0f, 1f, -0.5f)).transform };

		MonitorSlides monitor = UIKit.Part(props, "Monitor", new Vector3(-2f, 2.5f, 9.3f), "Unlit/Texture").gameObject.AddComponent<MonitorSlides>();
		monitor.slideRenderer = monitor.renderer;

		Xbox xbox = Clickable(props, "Xbox", new Vector3(5.5f, 0.8f, 7.5f)).AddComponent<Xbox>();
		xbox.clickListener = xbox.GetComponent<ClickListener>();
		xbox.pad0 = UIKit.Part(xbox.transform, "Pad0", new Vector3(-0.2f, 0.1f, 0f)).gameObject;
		xbox.pad1 = UIKit.Part(xbox.transform, "Pad1", new Vector3(0.2f, 0.1f, 0f)).gameObject;

		// The bounce voices itself and bursts its particles through animation events
		BluetoothSpeaker speaker = Clickable(props, "Speaker", new Vector3(6f, 0.5f, 8.5f)).AddComponent<BluetoothSpeaker>();
		const string BOUNCE = "bluetooth_speaaker_bounce";
		speaker.animator = speaker.gameObject.AddComponent<Animator>();
		speaker.animator.runtimeAnimatorController = new RuntimeAnimatorController().AddState("idle").AddState(BOUNCE, 1f, false, "idle")
			.AddEvent(BOUNCE, 0.1f, "PlaySoundAnimation").AddEvent(BOUNCE, 0.1f, "PlayPulmonSFX").AddTrigger("bounce", BOUNCE);
		speaker.particles = UIKit.Node(speaker.transform, "Notes", Vector3.up).AddComponent<ParticleSystem>();
		speaker.particles.playOnAwake = speaker.particles.loop = false;
		speaker.particles.duration = 1f;

		Scale9Sprite sign = UIKit.Node(props, "StoreSign", new Vector3(8.7f, 3f, 0f)).AddComponent<Scale9Sprite>();
		sign.transform.rotation = Quaternion.Euler(0f, -90f, 0f);
		sign.widthHeight = new Vector2(3f, 0.8f);
		sign.borderSize = 0.2f;
		sign.scale9Texture = UIKit.Blank("sign9", 48, 48);

		UIKit.Part(props, "AdPanel", new Vector3(-6.8f, 2f, 3f), "Unlit/Texture").gameObject.AddComponent<DynamicAdPanel>();
		return counter;
	}

	static GameObject Clickable(Transform parent, string name, Vector3 pos) {
		GameObject go = UIKit.Part(parent, name, pos).gameObject;
		go.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.6f, 0.6f);
		go.AddComponent<ClickListener>();
		return go;
	}

	// A localized caption and its value label
	static UILabel Caption(Transform parent, string name, string key, string value, float y) {
		UIKit.Label(parent, name + "Caption", key, new Vector3(0f, y, 0f), true, true);
		return UIKit.Label(parent, name, value, new Vector3(220f, y, 0f));
	}

	// The end-of-game view, inactive until the game closes
	static GameOverScreen GameOver(Transform root) {
		GameObject go = UIKit.Node(root, "GameOverScreen");
		GameOverScreen g = go.AddComponent<GameOverScreen>();
		MainScreenScene.Frame(go.transform, "gameOverTitle");
		string[] keys = { "gameOverScore", "mainScreenBestScore", "gameOverHappy", "gameOverMoreHappy", "gameOverUnhappy", "gameOverMoreUnhappy" };
		UILabel[] v = new UILabel[keys.Length];
		for(int i = 0; i < keys.Length; i++)
			v[i] = Caption(go.transform, keys[i], keys[i], "0", 170f - 50f * i);
		g.scoreLabel = v[0]; g.bestScoreLabel = v[1]; g.happyLabel = v[2]; g.moreHappyLabel = v[3]; g.unhappyLabel = v[4]; g.moreUnhappyLabel = v[5];
		UIKit.Button(go.transform, "NewGameButton", new Vector3(-150f, -230f, 0f), g, "NewGame", "pauseNew");
		UIKit.Button(go.transform, "MainMenuButton", new Vector3(150f, -230f, 0f), g, "MainMenu", "mainMenu");
		go.SetActive(false);
		return g;
	}

	// The pause menu with its confirm dialog and the main screen's settings popup
	static PausePopup PausePrefab() {
		return UIKit.Prefab("PausePopup", UIKit.UI, p => {
			Transform t = p.transform;
			PausePopup pause = p.AddComponent<PausePopup>();
			MainScreenScene.Frame(t, "pauseTitle");
			pause.frame = t.FindChild("Frame").GetComponent<UISprite>();
			UIKit.Button(t, "ContinueButton", new Vector3(0f, 120f, 0f), pause, "ContinuePressed", "pauseContinue", 300);
			UIKit.Button(t, "NewButton", new Vector3(0f, 20f, 0f), pause, "NewPressed", "pauseNew", 300);
			UIKit.Button(t, "ExitButton", new Vector3(0f, -80f, 0f), pause, "ExitPressed", "pauseExit", 300);
			pause.settingsButton = UIKit.Button(t, "SettingsButton", new Vector3(0f, -180f, 0f), pause, "SettingsPressed", "settingsTitle", 300);
			pause.settingsPopup = MainScreenScene.SettingsPopupPrefab().GetComponent<SettingsPopup>();
			// Its title is the question (YesNoDialog sets it)
			pause.exitConfirmDialog = UIKit.Prefab("YesNoDialog", UIKit.UI, d => {
				YesNoDialog yn = d.AddComponent<YesNoDialog>();
				MainScreenScene.Frame(d.transform, "yesNoSaveAndExit");
				yn.questionLabel = d.transform.FindChild("Title").GetComponent<UILabel>();
				UIKit.Button(d.transform, "Yes", new Vector3(-150f, -200f, 0f), yn, "Yes", "yes");
				UIKit.Button(d.transform, "No", new Vector3(150f, -200f, 0f), yn, "No", "no");
			}).GetComponent<YesNoDialog>();
		}).GetComponent<PausePopup>();
	}
}
