/*
 * Builds the loading level in code. Build lays out the background and label, creates a
 * LoadingManager and gives it three RegistryLoader prefabs made by Loader, each filled by Devices,
 * AvatarAssets or Interface, then adds the SceneLoader. The fill methods turn the static tables
 * below into prefabs, blank textures and index lists, with Models, Textures and Seq doing the
 * repeated work. Several tables line up by position, so reordering one without the others
 * mismatches data.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Level 0, the loading screen: LoadingManager with its label runs three RegistryLoader prefabs
/// (devices, avatar assets, interface) holding every asset Registry lists, then opens the main
/// screen. The persistent SceneLoader starts here.
/// </summary>
public static class LoadingScene {

	/// <summary>
	/// The level names in build order, matching the order GameScenes.Register registers them; index
	/// 0 is this level.
	/// </summary>
	public static readonly string[] LEVELS = { "Loading", "MainScreen", "AvatarCustomization", "Store" };

	// Made-up devices: model, then the values of FEATURES; their dialogue data is in lang/<language>/devices/
	static readonly string[] FEATURES = { "featureScreen", "featureCamera", "featureBattery", "featurePrice" };
	static readonly string[][] DEVICES = {
		new string[] { "Aurora 5", "4\"", "5 MP", "1500 mAh", "99 €" },
		new string[] { "Aurora 7", "4.7\"", "8 MP", "2000 mAh", "199 €" },
		new string[] { "Brio S", "4.7\"", "5 MP", "2000 mAh", "149 €" },
		new string[] { "Brio X", "5\"", "20 MP", "2400 mAh", "499 €" },
		new string[] { "Cobalt Max", "6\"", "20 MP", "3400 mAh", "399 €" }
	};
	/// <summary>
	/// Row i belongs to DEVICES row i, so both arrays must keep the same length and order; a row
	/// may hold two to four icons.
	/// </summary>
	static readonly IconTypes[][] HIGHLIGHTS = {
		new IconTypes[] { IconTypes.Lightweight, IconTypes.InterchangeableCovers },
		new IconTypes[] { IconTypes.SuperSensitiveTouch, IconTypes.FastInternetConnection, IconTypes.UpdatedSystem },
		new IconTypes[] { IconTypes.InterchangeableCovers, IconTypes.FrontalCameraPerformance },
		new IconTypes[] { IconTypes.CameraPerformance, IconTypes.QuadCoreCPU, IconTypes.SophisticatedDesign, IconTypes.WirelessCharging },
		new IconTypes[] { IconTypes.BigSizeScreen, IconTypes.BatteryPerformance, IconTypes.APP_Office13 }
	};

	// Hair styles: the first six are the boys', girls wear Unisex and the last five
	static readonly string[] HAIR = { "Spark", "Chestnut", "Unkempt", "Trident", "Unisex", "Employee", "Long", "Chignon", "Ponytail", "Afro", "Bobbed" };
	static readonly string[] GLASSES = { "Heart", "Teacher", "Rayban", "Cool", "Doctor", "Standard" };
	static readonly string[] BALLOONS = { "hurried", "annoyed", "uncomfortable", "enthusiastic", "happy" };

	public static void Build() {
		Transform root = UIKit.Root(true).transform;
		UIKit.Sprite(root, "Background", "loading_bg", Vector3.zero, Screen.width, Screen.height);
		LoadingManager mgr = UIKit.Node(null, "LoadingManager").AddComponent<LoadingManager>();
		mgr.label = UIKit.Label(root, "LoadingLabel", "", new Vector3(0f, -250f, 0f));
		// Order matters: devices, then avatar assets, then interface.
		mgr.loaders = new RegistryLoader[] {
			Loader("DevicesLoader", "loaderDevices", Devices),
			Loader("AvatarsLoader", "loaderAvatars", AvatarAssets),
			Loader("InterfaceLoader", "loaderInterface", Interface)
		};
		AddSceneLoader();
	}

	// The persistent scene loader; a copy in a later scene destroys itself
	public static SceneLoader AddSceneLoader() {
		GameObject go = UIKit.Node(null, "SceneLoader");
		go.tag = "SceneLoader";
		SceneLoader loader = go.AddComponent<SceneLoader>();
		loader.levelNames = LEVELS;
		return loader;
	}

	/// <summary>
	/// fill runs inside the prefab builder, so the fields it sets belong to the prefab's own
	/// RegistryLoader, which is returned.
	/// </summary>
	static RegistryLoader Loader(string name, string message, System.Action<RegistryLoader> fill) {
		return UIKit.Prefab(name, 0, p => {
			RegistryLoader l = p.AddComponent<RegistryLoader>();
			l.loadMessage = message;
			fill(l);
		}).GetComponent<RegistryLoader>();
	}

	/// <summary>
	/// Each device prefab is named after its model and sits on the "Device" layer.
	/// </summary>
	static void Devices(RegistryLoader l) {
		l.devices = new Device[DEVICES.Length];
		for(int i = 0; i < DEVICES.Length; i++) {
			string[] d = DEVICES[i];
			l.devices[i] = UIKit.Prefab(d[0], LayerMask.NameToLayer("Device"), p => {
				Device dev = p.AddComponent<Device>();
				dev.modelName = d[0];
				dev.featureKeys = FEATURES;
				// Skip(1) drops the model name, e.g. "Aurora 5" gives {"4\"", "5 MP", "1500 mAh",
				// "99 €"}, paired in order with FEATURES.
				dev.featureValues = d.Skip(1).ToArray();
				dev.highligths = HIGHLIGHTS[i];
				dev.deviceImage = UIKit.Blank(d[0] + " HQ", 400, 750);
				// The low quality image is a quarter as wide with about the same aspect (750/400 =
				// 1.875, 188/100 = 1.88).
				dev.deviceImageLQ = UIKit.Blank(d[0] + " LQ", 100, 188);
				p.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Toon/Basic"));
				p.AddComponent<BoxCollider>().size = new Vector3(0.3f, 0.6f, 0.05f);
			}).GetComponent<Device>();
		}
	}

	static void AvatarAssets(RegistryLoader l) {
		// Hair: "accessory" parts take the accessory colour, "nocolor" parts keep theirs
		l.hairPrefabs = Models("Hair", HAIR, (p, i) => {
			UIKit.Part(p, "Hair", Vector3.zero);
			// Indexes 4 and up get an accessory; below 4, odd ones (Chestnut 1, Trident 3) get a
			// colourless band, so Spark and Unkempt are plain hair.
			if(i >= 4)
				UIKit.Part(p, "Accessory", new Vector3(0.15f, 0.1f, 0f));
			else if(i % 2 == 1)
				UIKit.Part(p, "Band_NoColor", Vector3.zero);
		});
		// Boys get 0..5 and girls 4 and 6..10, so Unisex (4) is shared and Employee (5) is boys
		// only.
		l.boyHairPrefabs = Seq(0, 6);
		l.girlHairPrefabs = new int[] { 4, 6, 7, 8, 9, 10 };
		l.glassesPrefabs = Models("Glasses", GLASSES, (p, i) => {
			UIKit.Part(p, "Frame", new Vector3(0f, -0.15f, 0.22f));
			UIKit.Part(p, "Lens_L", new Vector3(-0.08f, -0.15f, 0.23f));
			UIKit.Part(p, "Lens_R", new Vector3(0.08f, -0.15f, 0.23f));
		});
		l.lensTextures = Textures("lens", 6, 64);

		// Per part, lists of boy white, boy dark, girl white and girl dark textures in a row
		l.bodyTextures = Textures("body", 20, 256);
		// Body, head and legs hold 20 textures each, four lists of 5; nose holds 24, four lists of
		// 6.
		l.headTextures = Textures("head", 20, 256);
		l.legsTextures = Textures("legs", 20, 256);
		l.noseTexutres = Textures("nose", 24, 64);
		string[] parts = { "Body", "Head", "Legs", "Nose" };
		for(int p = 0; p < parts.Length; p++) {
			int n = parts[p] == "Nose" ? 6 : 5;
			// k runs boy White, boy Black, girl White, girl Black, each starting at k * n; e.g. k
			// = 3 for Nose sets girlNoseBlackTextures to 18..23. The built name must match a
			// RegistryLoader field exactly, or GetField returns null and SetValue throws.
			for(int k = 0; k < 4; k++)
				typeof(RegistryLoader).GetField((k < 2 ? "boy" : "girl") + parts[p] + (k % 2 == 0 ? "White" : "Black") + "Textures").SetValue(l, Seq(k * n, n));
		}
		l.mouthTextures = Textures("mouth", 6, 64);
		// Every mouth texture is selectable: indexes 0..5.
		l.mouthTexIndexes = Seq(0, 6);
		l.skirtTextures = Textures("skirt", 2, 256);

		// Six eye styles, each in six colours
		l.boyEyesStyles = new EyesStyle[6];
		l.girlEyesStyles = new EyesStyle[6];
		for(int i = 0; i < 6; i++) {
			// Texture names join style and colour, e.g. style 2, colour 5 gives "eyes_boy_2_5".
			l.boyEyesStyles[i] = new EyesStyle { coloredEyesTextures = Textures("eyes_boy_" + i + "_", 6, 64) };
			l.girlEyesStyles[i] = new EyesStyle { coloredEyesTextures = Textures("eyes_girl_" + i + "_", 6, 64) };
		}
	}

	static void Interface(RegistryLoader l) {
		// Each mood gets a sprite covering its whole 64x64 texture, pivot at the centre, 100
		// pixels per unit.
		l.balloonIcons = BALLOONS.Select(b => Sprite.Create(UIKit.Blank("icon_" + b, 64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f), 100f)).ToArray();
		l.thiefSpawnPoints = new int[] { 32, 50, 63, 88, 111 };

		l.salesPopup = UIKit.Prefab("SalePopup", UIKit.UI, p => {
			SalePopup s = p.AddComponent<SalePopup>();
			s.jappoSun = UIKit.Sprite(p.transform, "Sun", "sale_sun", Vector3.zero, 900, 900).gameObject;
			s.lumiaModelUIT = UIKit.Texture(p.transform, "DeviceImage", null);
			// The device image scales up from nothing over half a second.
			TweenScale grow = s.lumiaModelUIT.gameObject.AddComponent<TweenScale>();
			grow.from = Vector3.zero;
			grow.duration = 0.5f;
			s.lumiaModelUIL = UIKit.Label(p.transform, "Title", "saleTitle", new Vector3(0f, 300f, 0f), true, true);
		}).GetComponent<SalePopup>();

		l.achievementGUI = UIKit.Prefab("AchievementPopup", UIKit.UI, p => {
			UIKit.Sprite(p.transform, "Background", "achievement_bg", Vector3.zero, 500, 120);
			p.AddComponent<Achievement>().titleLabel = UIKit.Label(p.transform, "Title", "", Vector3.zero);
		}).GetComponent<Achievement>();
	}

	// One prefab per style, named <kind>_<style>, built by parts(prefab, index)
	static GameObject[] Models(string kind, string[] styles, System.Action<Transform, int> parts) {
		// The index from Select reaches parts, e.g. "Long" at index 6 gives prefab "Hair_Long"
		// built with parts(p, 6).
		return styles.Select((s, i) => UIKit.Prefab(kind + "_" + s, 0, p => parts(p.transform, i))).ToArray();
	}

	/// <summary>
	/// Names run prefix0 up to prefix(n-1), each a square blank of the given size, e.g.
	/// Textures("nose", 24, 64) gives nose0..nose23.
	/// </summary>
	static Texture2D[] Textures(string prefix, int n, int size) {
		return Enumerable.Range(0, n).Select(i => UIKit.Blank(prefix + i, size, size)).ToArray();
	}

	/// <summary>
	/// Consecutive ints, e.g. Seq(12, 6) gives 12..17.
	/// </summary>
	static int[] Seq(int start, int count) {
		return Enumerable.Range(start, count).ToArray();
	}
}
