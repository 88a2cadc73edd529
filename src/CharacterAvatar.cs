/*
 * Dresses a character model from numbered choices: gender and skin pick which index tables are
 * used, and each index picks a texture, prefab or color that is applied through the matching
 * renderers or spawned objects. Each part's property setter stores the index and applies it at
 * once, so the order of assignment matters: gender and skin must be set before the part indices,
 * and hair must exist before its colors are set. Start either loads a saved avatar from JSON or
 * builds a random customer, then optionally turns to face the nearest device. The current choices
 * can be written to and read back from a dictionary of the same keys, either in memory or as a
 * JSON file under SAVE_PATH.
 */
using UnityEngine;

public class CharacterAvatar : MonoBehaviour {

	// Gender

	public enum Gender { Male, Female, Thief, Stink }
	public Gender gender;

	// Skin

	public enum Skin { White, Dark }
	public Skin skin;

	// Hair

	public static readonly Color[] HAIR_COLORS = new Color[] { new Color(0.5647059f, 0.5647059f, 0.5647059f),
		new Color(0.9490196f, 0.827451f, 0.27450982f), new Color(0.8980392f, 0.40784314f, 0.07450981f), new Color(0.89411765f, 0.023529412f, 0.02745098f), new Color(0.49019608f, 0.14117648f, 0.023529412f), new Color(0.19607843f, 0.1882353f, 0.23137255f) };
	private enum HairColorName { Gray, Blonde, Carrot, Red, Brown, Black }
	private enum HairStyleName { Spark, Chestnut, Unkempt, Trident, Unisex, Employee, Long, Chignon, Ponytail, Afro, Bobbed }

	public Transform hairLocator;

	/// <summary>
	/// The color is always stored, but it is applied only to the hair object that exists now;
	/// hairIndex does not reapply it, so set the color after choosing the hair. Renderers whose
	/// name contains "nocolor" or "accessory" keep their own color.
	/// </summary>
	public Color hairColor { get { return _hairColor; } set {
			_hairColor = value;
			if (hairInstance != null) {
				foreach(Renderer hair in hairInstance.GetComponentsInChildren<Renderer>()) 
					if (!hair.name.ToLower().Contains("nocolor") && !hair.name.ToLower().Contains("accessory")) 
						hair.material.SetColor("_TintColor", _hairColor);
			}
		}
	} private Color _hairColor = Registry.DEFAULT_HAIR_COLOR;

	private static readonly Color[] HAIR_ACCESSORY_COLORS = new Color[] { new Color(0.56078434f, 0, 0), new Color(0.7294118f, 0.24705882f, 0.43137255f), new Color(0.1764706f, 0, 0.21568628f), new Color(0, 0.08235294f, 0.5254902f), new Color(0, 0.40784314f, 0.5686275f), new Color(0.101960786f, 0.47843137f, 0), new Color(0.49803922f, 0.49411765f, 0.5568628f), new Color(1, 0.5019608f, 0), new Color(0.9607843f, 0.15686275f, 0), Color.black };

	/// <summary>
	/// Without a hair object the setter returns before storing anything, so the previous value is
	/// kept. Any integer is folded into the palette range, e.g. 23 % 10 = 3 and -13 % 10 = -3, then
	/// Abs gives 3; only renderers named with "accessory" are tinted.
	/// </summary>
	public int hairAccessoryColor { get { return _hairAccessoryColor; } set {
			if (hairInstance == null)
				return;

			_hairAccessoryColor = Mathf.Abs(value % HAIR_ACCESSORY_COLORS.Length);
			foreach(Renderer renderer in hairInstance.GetComponentsInChildren<Renderer>()) {
				if (!renderer.name.ToLower().Contains("accessory"))
					continue;

				renderer.material.SetColor("_TintColor", HAIR_ACCESSORY_COLORS[_hairAccessoryColor]);
			}
		}
	} private int _hairAccessoryColor = int.MinValue;

	public GameObject hairInstance;

	/// <summary>
	/// The index is first looked up in the gender's own list (boy or girl), and that entry is the
	/// position in hairPrefabs. The old hair object is destroyed before the range checks, so
	/// setting -1 leaves the character bald. The new object is placed under hairLocator with its
	/// local position, scale and rotation reset.
	/// </summary>
	public int hairIndex { get { return _hairIndex; } set {

			_hairIndex = value;

			if (hairInstance != null)
				Destroy(hairInstance);

			if (_hairIndex < 0 || _hairIndex > Registry.hairPrefabs.Length)
				return;

			int[] hairIndexes = (gender == Gender.Male) ? Registry.boyHairPrefabs : Registry.girlHairPrefabs;
			if (_hairIndex < 0 || _hairIndex >= hairIndexes.Length)
				return;

			hairInstance = Instantiate(Registry.hairPrefabs[hairIndexes[_hairIndex]]) as GameObject;

			Transform hair = hairInstance.transform;
			hair.parent = hairLocator;
			hair.localPosition = Vector3.zero;
			hair.localScale = Vector3.one;
			hair.localRotation = Quaternion.identity;
		}
	} private int _hairIndex = int.MinValue;

	// Body

	public Renderer[] head, body, legs, skirt;

	/// <summary>
	/// The texture is found in two steps: the gender and skin pick an index table, and the table
	/// entry is the position in Registry.bodyTextures. A negative index wraps to the table's last
	/// entry, e.g. -1 with a five-entry table stores and shows 4. An index out of range leaves the
	/// old texture, because each failure is caught per renderer.
	/// </summary>
	public int bodyIndex {
		get { return _bodyIndex; }
		set {
			_bodyIndex = value;

			int[] currentIndices;
			if (gender == Gender.Male)
				currentIndices = (skin == Skin.White) ? Registry.boyBodyWhiteTextures : Registry.boyBodyBlackTextures;
			else
				currentIndices = (skin == Skin.White) ? Registry.girlBodyWhiteTextures : Registry.girlBodyBlackTextures;
			
			if (_bodyIndex < 0)
				_bodyIndex = currentIndices.Length - 1;

			foreach(Renderer renderer in body)
				try { renderer.material.mainTexture = Registry.bodyTextures[currentIndices[_bodyIndex]]; } catch { }
		}
	} private int _bodyIndex = int.MinValue;

	/// <summary>
	/// Uses the same two-step lookup and negative wrap-around as bodyIndex, but resolves into
	/// Registry.legsTextures.
	/// </summary>
	public int legsIndex {
		get { return _legsIndex; }
		set {
			// Legs are only applied to Male and Female. For other genders the stored index is
			// kept unchanged.
			if (gender != Gender.Female && gender != Gender.Male)
				return;

			_legsIndex = value;

			int[] currentIndices;
			if (gender == Gender.Male)
				currentIndices = (skin == Skin.White) ? Registry.boyLegsWhiteTextures : Registry.boyLegsBlackTextures;
			else
				currentIndices = (skin == Skin.White) ? Registry.girlLegsWhiteTextures : Registry.girlLegsBlackTextures;
			
			if (_legsIndex < 0)
				_legsIndex = currentIndices.Length - 1;

			foreach(Renderer renderer in legs)
				try { renderer.material.mainTexture = Registry.legsTextures[currentIndices[_legsIndex]]; } catch { }
		}
	} private int _legsIndex = int.MinValue;

	public bool hasSkirt;

	/// <summary>
	/// Same two-step lookup and negative wrap-around as bodyIndex, resolving into
	/// Registry.headTextures.
	/// </summary>
	public int headIndex {
		get { return _headIndex; }
		set {
			_headIndex = value;

			int[] currentIndices;
			if (gender == Gender.Male)
				currentIndices = (skin == Skin.White) ? Registry.boyHeadWhiteTextures : Registry.boyHeadBlackTextures;
			else
				currentIndices = (skin == Skin.White) ? Registry.girlHeadWhiteTextures : Registry.girlHeadBlackTextures;
			
			if (_headIndex < 0)
				_headIndex = currentIndices.Length - 1;
			
			foreach(Renderer renderer in head)
				try { renderer.material.mainTexture = Registry.headTextures[currentIndices[_headIndex]]; } catch { }
		}
	} private int _headIndex = int.MinValue;

	public Renderer[] eyes;
	/// <summary>
	/// The texture depends on both the eyes style and the eyes color index, so the style setter and
	/// eyesColorIndex apply the same lookup. Until both hold valid values the lookup throws, the
	/// exception is caught, and the eyes keep their current texture. Only the gender chooses the
	/// style table; skin is not used.
	/// </summary>
	public int eyesIndex {
		get { return _eyesIndex; }
		set {
			_eyesIndex = value;
			EyesStyle[] currentIndices = (gender == Gender.Male) ?
				Registry.boyEyesStyles :
				Registry.girlEyesStyles;

			foreach(Renderer renderer in eyes)
				try { renderer.material.mainTexture = currentIndices[_eyesIndex].coloredEyesTextures[_eyesColorIndex]; } catch { }
		}
	} private int _eyesIndex = int.MinValue;

	private enum EyeStyle { ClosedCilia, Closed, Horizontal, Angry, BubbleCilia, Bubble, OvalCilia, Oval, UpsideDownCilia, UpsideDown, Vertical, Oriental }

	public int eyesColorIndex {
		get { return _eyesColorIndex; }
		set {
			_eyesColorIndex = value;
			EyesStyle[] currentIndices = (gender == Gender.Male) ?
				Registry.boyEyesStyles :
				Registry.girlEyesStyles;

			foreach(Renderer renderer in eyes)
				try { renderer.material.mainTexture = currentIndices[_eyesIndex].coloredEyesTextures[_eyesColorIndex]; } catch { }
		}
	} private int _eyesColorIndex = int.MinValue;

	private enum EyeColor { LightBlue, Blue, Brown, Grey, Green }

	public Renderer[] nose;
	/// <summary>
	/// Two-step lookup like bodyIndex, into Registry.noseTexutres, but a negative index is not
	/// wrapped; it fails inside the catch and leaves the texture unchanged.
	/// </summary>
	public int noseIndex {
		get { return _noseIndex; }
		set {
			_noseIndex = value;

			int[] currentIndices;
			if (gender == Gender.Male)
				currentIndices = (skin == Skin.White) ? Registry.boyNoseWhiteTextures : Registry.boyNoseBlackTextures;
			else
				currentIndices = (skin == Skin.White) ? Registry.girlNoseWhiteTextures : Registry.girlNoseBlackTextures;

			foreach(Renderer renderer in nose)
				try { renderer.material.mainTexture = Registry.noseTexutres[currentIndices[_noseIndex]]; } catch { }
		}
	} private int _noseIndex = int.MinValue;

	private enum NoseStyle { French, Pork, Wide, Thumb, Huge, Arrow }

	public Renderer[] mouth;
	/// <summary>
	/// Goes through Registry.mouthTexIndexes to reach a position in mouthTextures; the same tables
	/// serve every gender and skin.
	/// </summary>
	public int mouthIndex {
		get { return _mouthIndex; }
		set {
			_mouthIndex = value;
			foreach(Renderer renderer in mouth)
				try { renderer.material.mainTexture = Registry.mouthTextures[Registry.mouthTexIndexes[_mouthIndex]]; } catch { }
		}
	} private int _mouthIndex = int.MinValue;

	private enum MouthStyle { Horizontal, Smile, Happy, BigLips, Ecstatic, Teeth }

	public WrapTextMesh card;

	public GameObject glassesInstance;
	/// <summary>
	/// Any current glasses object is removed first, so a negative or too-large index leaves the
	/// character without glasses. New glasses hang from hairLocator, the same anchor the hair uses.
	/// </summary>
	public int glassesIndex { get { return _glassesIndex; } set {
			_glassesIndex = value;
			if (glassesInstance != null)
				Destroy(glassesInstance);

			if (_glassesIndex < 0 || glassesIndex >= Registry.glassesPrefabs.Length)
				return;

			glassesInstance = Instantiate(Registry.glassesPrefabs[_glassesIndex]) as GameObject;

			Transform glasses = glassesInstance.transform;
			glasses.parent = hairLocator;
			glasses.localPosition = Vector3.zero;
			glasses.localScale = Vector3.one;
			glasses.localRotation = Quaternion.identity;
		}
	} private int _glassesIndex = int.MinValue;

	private enum GlassStyle { Heart, Teacher, Rayban, Cool, Doctor, Standard }

	public static readonly Color[] GLASSES_COLORS = new Color[] {  new Color(0.09803922f, 0.79607844f, 0.19607843f), new Color(0.9137255f, 0.12156863f, 0.12156863f), new Color(0.72156864f, 0.7019608f, 0.7921569f), new Color(0.8901961f, 0.02745098f, 0.02745098f), new Color(1, 0.7607843f, 0.14509805f), new Color(0.16470589f, 0.14117648f, 0.24705882f) };
	private enum LensColor { Blue, Yellow, Purple, Green, Black, Clear }

	/// <summary>
	/// One index selects two things: renderers named with "lens" get the matching entry of
	/// Registry.lensTextures, and every other renderer of the glasses is tinted with GLASSES_COLORS
	/// at that index. It has an effect only while a glasses object exists, so set glassesIndex
	/// first.
	/// </summary>
	public int glassesMaterialIndex {
		get { return _glassesMaterialIndex; }
		set {
			_glassesMaterialIndex = value;

			if (glassesInstance != null) {
				foreach(Renderer glassMat in glassesInstance.GetComponentsInChildren<Renderer>()) {
					if (glassMat.name.ToLower().Contains("lens"))
						glassMat.material.mainTexture = Registry.lensTextures[_glassesMaterialIndex];
					else
						glassMat.material.SetColor("_TintColor", GLASSES_COLORS[_glassesMaterialIndex]);
				}
			}
		}
	} private int _glassesMaterialIndex = int.MinValue;

	/// <summary>
	/// Reads return TUTOR_NAME while the avatar is in the Tutor state, whatever was stored. On
	/// write, the badge renderers under the card's parent are shown only for a non-empty name and a
	/// state other than Customer; an empty name hides the badge but leaves the old text on the
	/// card.
	/// </summary>
	public string username { get {
			return (startingState == StartingState.Tutor) ? TUTOR_NAME : _username;
		} set {
			_username = value;

			if (card == null)
				return;

			bool present = !string.IsNullOrEmpty(_username);
			if (present)
				card.UpdateText(_username);

			foreach(Renderer renderer in card.transform.parent.GetComponentsInChildren<Renderer>())
				renderer.enabled = present && (startingState != StartingState.Customer);
		}
	} private string _username = string.Empty;



	/// <summary>
	/// Chooses what Start does: Avatar loads the saved default, Customer builds a random character,
	/// and other values do neither. Start resets the field to Hybrid afterwards.
	/// </summary>
	public enum StartingState { Avatar, Customer, Hybrid, Tutor, Burger }
	public StartingState startingState = StartingState.Hybrid;

	public bool headDeviceOnStart = false;
	public const float DEVICE_DETECTION_RADIUS = 1.75f;

	private const string TUTOR_NAME = "Alex";

	/// <summary>
	/// Holds the avatar position for the distance comparison inside NearDevices' sort delegate.
	/// </summary>
	private Vector3 cacheV3;

	[HideInInspector]
	public StartingState initialStateCache;

	private TotalBounds _totalBounds;

	/// <summary>
	/// Adds a TotalBounds component on first access and reuses it afterwards.
	/// </summary>
	private TotalBounds totalBounds { get { return _totalBounds ?? (_totalBounds = gameObject.AddComponent<TotalBounds>()); } }

	/// <summary>
	/// True when a file named default.json exists in the avatar save folder.
	/// </summary>
	public static bool defaultPresent { get { return System.IO.File.Exists(SAVE_PATH + "default.json"); } }

	private static string SAVE_PATH;

	static string[] maleNames = new string[] {
		"Andrea", "Fabio", "Filippo", "Roberto", "Cesare", "Giuliano", "Giulio", "Marco", "Riccardo",
		"Giuseppe", "Luca", "Stefano", "Marzio", "Valentino", "Daniele", "Francesco", "Mirko", "Claudio", "Mauro", "Nicola", "Vittorio",
		"Valerio", "Luca", "Pablo", "Mirko", "Fabio", "Marco", "Michele", "Jacopo", "Samuele", "Andrea", "Roberto", "Giuseppe", "Daniele",
		"Mattia", "Alessio", "Simone", "Francesco", "Lorenzo", "Alberto", "Alessandro", "Umberto", "Paolo", "Filippo"
	};

	static string[] femaleNames = new string[] {
		"Alice", "Alessandra", "Sara", "Arianna", "Francesca", "Giulia", "Jessica", "Brenda", "Marzia", "Alessia", "Ilaria",
		"Valentina", "Claudia", "Eleonora", "Chiara", "Paola", "Lisa", "Elisa", "Francesca", "Gaia", "Eleonora", "Sarah", "Paola"
	};

	Transform t;

	/// <summary>
	/// SAVE_PATH is static, so each Awake sets it again to the same folder. A random accessory
	/// color is stored here directly because the hairAccessoryColor setter ignores values while
	/// there is no hair object.
	/// </summary>
	void Awake() {

		SAVE_PATH = Registry.SAVE_PATH + "avatars/";
		t = transform;
		initialStateCache = startingState;
		_hairAccessoryColor = Random.Range(0, HAIR_ACCESSORY_COLORS.Length);
	}

	void Start() {

		switch(startingState) {
			case StartingState.Avatar:
				LoadAvatar();
				break;
			case StartingState.Customer:
				CreateRandom();

				try {
					// Starting each customer's animation at a random point keeps a crowd from
					// moving in step; a missing Animator throws and is ignored.
					GetComponent<Animator>().ForceStateNormalizedTime(Random.Range(0, 0.5f)); // To desync animations
				} catch { }
				break;
		}

		startingState = StartingState.Hybrid;

		// The nearest device's height is replaced with the avatar's own, so LookAt turns the
		// avatar only around the vertical axis.
		Vector3[] nearDevices = NearDevices();
		if (nearDevices.Length > 0 && headDeviceOnStart) {
			nearDevices[0].y = t.position.y;
			t.LookAt(nearDevices[0], Vector3.up);
		}
	}

	/// <summary>
	/// Builds the same keys that Parse reads, using the stored backing fields, so sentinel values
	/// such as int.MinValue for never-set parts are written as they are.
	/// </summary>
	public System.Collections.Generic.Dictionary<string, object> SerializeAvatar() {
		var dict = new System.Collections.Generic.Dictionary<string, object>();

		dict.Add("gender", gender.ToString());
		dict.Add("skin", skin.ToString());
		dict.Add("hair", _hairIndex);
		dict.Add("hairColor", Utils.FormatString(hairColor));
		dict.Add("hairAccessoryColor", _hairAccessoryColor);
		dict.Add("body", _bodyIndex);
		dict.Add("legs", _legsIndex);
		dict.Add("head", _headIndex);
		dict.Add("eyes", _eyesIndex);
		dict.Add("eyesColorIndex", _eyesColorIndex);
		dict.Add("nose", _noseIndex);
		dict.Add("mouth", _mouthIndex);
		dict.Add("glasses", _glassesIndex);
		dict.Add("glassesMaterialIndex", _glassesMaterialIndex);
		dict.Add("username", _username);
		return dict;
	}

	/// <summary>
	/// Writes the same data as SerializeAvatar to SAVE_PATH + name + ".json" and logs one analytics
	/// event per chosen field along the way. The folder is created when missing; any I/O exception
	/// makes the method return false instead of throwing.
	/// </summary>
	public bool SaveAvatar(string name = "default") {
		var dict = new System.Collections.Generic.Dictionary<string, object>();

		dict.Add("gender", gender.ToString());
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Gender:" + gender.ToString(), value = null, position = null });

		dict.Add("skin", skin.ToString());
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Skin:" + skin.ToString(), value = null, position = null });

		dict.Add("hair", _hairIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Hair", value = _hairIndex, position = null });

		dict.Add("hairColor", Utils.FormatString(hairColor));

		dict.Add("hairAccessoryColor", _hairAccessoryColor);

		dict.Add("body", _bodyIndex);

		dict.Add("legs", _legsIndex);

		dict.Add("head", _headIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Head", value = _headIndex, position = null });

		dict.Add("eyes", _eyesIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Eyes", value = _eyesIndex, position = null });

		dict.Add("eyesColorIndex", _eyesColorIndex);

		dict.Add("nose", _noseIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Nose", value = _noseIndex, position = null });

		dict.Add("mouth", _mouthIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Mouth", value = _mouthIndex, position = null });

		dict.Add("glasses", _glassesIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Glasses", value = _glassesIndex, position = null });

		dict.Add("glassesMaterialIndex", _glassesMaterialIndex);
		GameAnalyticsManager.instance.LogEvent(new AnalyticsEvent { name = "Customization:Glasses:Material", value = _glassesMaterialIndex, position = null });

		dict.Add("username", _username);

		try {
			if (!System.IO.Directory.Exists(SAVE_PATH))
				System.IO.Directory.CreateDirectory(SAVE_PATH);
			Utils.WriteAllText(SAVE_PATH + name + ".json", MiniJSON.Json.Serialize(dict));
		} catch { return false; }

		return true;
	}

	/// <summary>
	/// A missing or unreadable file returns false. If the text is not a JSON object, the cast gives
	/// null, Parse fails inside its try block and also returns false.
	/// </summary>
	public bool LoadAvatar(string name = "default") {
		string data;
		try { data = Utils.ReadAllText(SAVE_PATH + name + ".json"); } catch { return false; }
		return Parse(MiniJSON.Json.Deserialize(data) as System.Collections.Generic.Dictionary<string, object>);
	}

	public void DisableBadge() { card.transform.parent.gameObject.SetActive(false); }

	/// <summary>
	/// The order matters: gender and SetGender come first, then skin and SetSkin, because every
	/// part setter chooses its tables from gender and skin. Hair color and accessory color follow
	/// the hair so there is an object to tint. Numbers must be stored as long for the (int)(long)
	/// unboxing casts; any other type throws, the warning is logged and the method returns false.
	/// Missing keys fall back to the defaults written inline.
	/// </summary>
	public bool Parse(System.Collections.Generic.Dictionary<string, object> avatarData) {

		try {

			gender = avatarData.ContainsKey("gender") ? (Gender)System.Enum.Parse(typeof(Gender), avatarData["gender"] as string) : Gender.Male;
			SetGender();

			skin = avatarData.ContainsKey("skin") ? (Skin)System.Enum.Parse(typeof(Skin), avatarData["skin"] as string) : Skin.White;
			SetSkin(skin);


			hairIndex = avatarData.ContainsKey("hair") ? (int)(long)avatarData["hair"] : 3;

			hairAccessoryColor = avatarData.ContainsKey("hairAccessoryColor") ? (int)(long)avatarData["hairAccessoryColor"] : 0;

			hairColor = avatarData.ContainsKey("hairColor") ? Utils.ToColor(avatarData["hairColor"] as string) : Registry.DEFAULT_HAIR_COLOR;

			// Here name is the game object's name, not a LoadAvatar argument; for an object named
			// "default" the body takes the last white boy texture index regardless of the saved
			// value.
			bodyIndex = (name == "default") ? Registry.boyBodyWhiteTextures.Length - 1 : (avatarData.ContainsKey("body") ? (int)(long)avatarData["body"] : 0);

			legsIndex = (avatarData.ContainsKey("legs")) ? (int)(long)avatarData["legs"] : -1;

			headIndex = (avatarData.ContainsKey("head")) ? (int)(long)avatarData["head"] : 0;

			eyesIndex = (avatarData.ContainsKey("eyes")) ? (int)(long)avatarData["eyes"] : 3;

			eyesColorIndex = (avatarData.ContainsKey("eyesColorIndex")) ? (int)(long)avatarData["eyesColorIndex"] : 2;

			noseIndex = (avatarData.ContainsKey("nose")) ? (int)(long)avatarData["nose"] : 0;

			mouthIndex = (avatarData.ContainsKey("mouth")) ? (int)(long)avatarData["mouth"] : 0;

			glassesIndex = (avatarData.ContainsKey("glasses")) ? (int)(long)avatarData["glasses"] : -1;

			glassesMaterialIndex = (avatarData.ContainsKey("glassesMaterialIndex")) ? (int)(long)avatarData["glassesMaterialIndex"] : -1;

			string user = avatarData.ContainsKey("username") ? avatarData["username"] as string : string.Empty;

			username = user;
			// Renames the game object after the loaded username.
			name = user;
		} catch (System.Exception e) {
			Debug.LogWarning(e.Message + "\n" + e.ToString());
			return false;
		}

		return true;
	}

	/// <summary>
	/// Random.Range with integers excludes the upper bound, so the gender is Male or Female only.
	/// For males, one roll in seven (a result of 0 from 0 to 6) gives -1, which means no hair. Only
	/// the female branch draws a hair accessory color.
	/// </summary>
	public void CreateRandom() {

		Gender g = (Gender)Random.Range(0, 2);
		SetGender(g);

		// startingState is still Customer here when called from Start, so the username setter
		// keeps the badge hidden while the object is renamed.
		if (startingState == StartingState.Customer)
			name = username = GenerateRandomName(g);
		else
			username = string.Empty;

		skin = (Skin)Random.Range(0, 2);

		if (g == Gender.Male) {
			hairIndex = (Random.Range(0, 7) == 0) ? -1 : Random.Range(0, 6);

			bodyIndex = Random.Range(0, 5);

			legsIndex = Random.Range(0, 5);

			headIndex = Random.Range(0, Registry.boyHeadWhiteTextures.Length);

			eyesIndex = Random.Range(0, Registry.boyEyesStyles.Length);

			eyesColorIndex = Random.Range(0, 6);

			noseIndex = Random.Range(0, Registry.boyNoseWhiteTextures.Length);
		} else {
			// SetGender ran before the skirt was drawn, so it runs again to show it.
			hasSkirt = (Random.Range(0, 2) == 0);
			SetGender();

			hairIndex = Random.Range(0, 6);

			hairAccessoryColor = Random.Range(0, HAIR_ACCESSORY_COLORS.Length);

			bodyIndex = Random.Range(0, 5);

			legsIndex = Random.Range(0, 5);

			headIndex = Random.Range(0, Registry.girlHeadWhiteTextures.Length);

			eyesIndex = Random.Range(0, Registry.girlEyesStyles.Length);

			eyesColorIndex = Random.Range(0, 6);

			noseIndex = Random.Range(0, Registry.girlNoseWhiteTextures.Length);
		}

		hairColor = HAIR_COLORS[Random.Range(0, HAIR_COLORS.Length)];

		mouthIndex = Random.Range(0, Registry.mouthTextures.Length);

		// Glasses appear on one roll in three; otherwise -1 removes any existing glasses.
		if(Random.Range(0,3) == 0)
		{
			glassesIndex = Random.Range(0, Registry.glassesPrefabs.Length);

			glassesMaterialIndex = Random.Range(0, 6);
		}
		else
		{
			glassesIndex = -1;
		}
	}

	/// <summary>
	/// Random character whose body and legs are set to -1, which each setter wraps to the last
	/// entry of the current table.
	/// </summary>
	public void CreateDefault() {

		CreateRandom();

		bodyIndex = -1;

		legsIndex = -1;
	}

	public void SetGender(Gender g) {
		gender = g;
		SetGender();
	}

	/// <summary>
	/// Sets body and legs to the last entry of the new skin's tables, then UpdateSkin reapplies
	/// every skin-dependent part so the textures come from the new tables.
	/// </summary>
	public void SetSkin(Skin avSkin) {
		skin = avSkin;

		if (gender == Gender.Male) {
			bodyIndex = (skin == Skin.White) ? Registry.boyBodyWhiteTextures.Length - 1 : Registry.boyBodyBlackTextures.Length - 1;
			legsIndex = (skin == Skin.White) ? Registry.boyLegsWhiteTextures.Length - 1 : Registry.boyLegsBlackTextures.Length - 1;
		} else {
			bodyIndex = (skin == Skin.White) ? Registry.girlBodyWhiteTextures.Length - 1 : Registry.girlBodyBlackTextures.Length - 1;
			legsIndex = (skin == Skin.White) ? Registry.girlLegsWhiteTextures.Length - 1 : Registry.girlLegsBlackTextures.Length - 1;
		}

		UpdateSkin();
	}

	/// <summary>
	/// Assigning each stored index back to its own property reruns the setter, so the texture is
	/// looked up again against the current gender and skin tables.
	/// </summary>
	public void UpdateSkin() {
		headIndex = _headIndex;
		noseIndex = _noseIndex;
		bodyIndex = _bodyIndex;
		legsIndex = _legsIndex;
	}

	/// <summary>
	/// Shows only the body renderers whose name contains "boy" or "girl" to match the gender, and
	/// shows the skirt only for females with hasSkirt set. Thief and Stink leave every renderer as
	/// it is.
	/// </summary>
	public void SetGender() {
		switch (gender) {
			case Gender.Male:

				foreach(var renderer in body)
					try { renderer.enabled = renderer.name.ToLower().Contains("boy"); } catch { }

				foreach(var renderer in skirt)
					try { renderer.enabled = false; } catch { }
					

				break;
			case Gender.Female:

				foreach(var renderer in body)
					try { renderer.enabled = renderer.name.ToLower().Contains("girl"); } catch { }

				foreach(var renderer in skirt)
					try { renderer.enabled = hasSkirt; } catch { }
					

				break;
			case Gender.Thief:

				break;
			case Gender.Stink:

				break;
		}
	}

	/// <summary>
	/// Collects devices within DEVICE_DETECTION_RADIUS on the "Device" layer and returns their
	/// positions sorted from nearest to farthest; an empty array means none were found.
	/// </summary>
	public Vector3[] NearDevices() {

		cacheV3 = t.position;
		var devices = Physics.OverlapSphere(cacheV3, DEVICE_DETECTION_RADIUS, 1 << LayerMask.NameToLayer("Device"));
		var nearDevicesPositions = new System.Collections.Generic.List<Vector3>();
		foreach(var device in devices)
			nearDevicesPositions.Add(device.transform.position);

		nearDevicesPositions.Sort(delegate (Vector3 a, Vector3 b) {
			return Vector3.Distance(cacheV3, a).CompareTo(Vector3.Distance(cacheV3, b));
		});

		return nearDevicesPositions.ToArray();
	}

	/// <summary>
	/// Names listed twice in an array are twice as likely to be drawn.
	/// </summary>
	public static string GenerateRandomName(Gender gender) { return (gender == Gender.Female) ? femaleNames[Random.Range(0, femaleNames.Length)] : maleNames[Random.Range(0, maleNames.Length)]; }

	/// <summary>
	/// Gives the avatar as a JSON string built from SerializeAvatar.
	/// </summary>
	public override string ToString() { return MiniJSON.Json.Serialize(SerializeAvatar()); }
}
