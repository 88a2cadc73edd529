using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Global object - keeps track of various info needed throughout the game
/// </summary>
public static class Registry {
    
    /// <summary>
    /// Raised whenever the saved music volume changes
    /// </summary>
    public static event System.Action OnMusicVolumeChanged;
    /// <summary>
    /// Should the first tutorial be shown?
    /// </summary>
    public const string PREF_FIRST_TUTORIAL = "y2PUsw8nJS";
    /// <summary>
    /// Should we show any tutorials?
    /// </summary>
    public const string PREF_SHOW_TUTORIAL = "OUmJgdlYkb";
    /// <summary>
    /// Should we show short messages?
    /// </summary>
    public const string PREF_SHORT_MESSAGES = "T6d8TJKczX";
    /// <summary>
    /// Saving the current music volume
    /// </summary>
    public const string PREF_MUSIC_VOLUME = "6LRhc6WPnD";
    /// <summary>
    /// Saving the current SFX volume
    /// </summary>
    public const string PREF_SFX_VOLUME = "2WW0OMymBV";
    /// <summary>
    /// The player's best score
    /// </summary>
    public const string PREF_SCORE_BEST = "h6ANtmaZaF";
    /// <summary>
    /// The total number of perfect devices we've made
    /// </summary>
    public const string PREF_TOT_PERFECT = "kdAt2CjdQw";
    /// <summary>
    /// The total number of games we've played
    /// </summary>
    public const string PREF_TOT_GAMES = "UE4MJk9pns";
    /// <summary>
    /// The total number of cleaned-up drops of Stink
    /// </summary>
    public const string PREF_STINK = "0INidF2UMM";
    /// <summary>
    /// The total number of thieves prevented
    /// </summary>
    public const string PREF_THIEF = "73kGAHryWa";
    /// <summary>
    /// How long should we wait in between special events?
    /// </summary>
    public const float SPECIAL_EVENT_INTERVAL = 25f;
    /// <summary>
    /// How many customers do we need in 1 battle in order to start a
    /// special event?
    /// </summary>
    public const int SPECIAL_EVENT_CUSTOMERS = 3;   
    /// <summary>
    /// The default color to use for a customer's hair, if not over-ridden
    /// </summary>
    public static readonly Color DEFAULT_HAIR_COLOR = new Color(1, 1, 1);
    /// <summary>
    /// List of all possible hair prefabs, in order, for customers
    /// </summary>
    public static GameObject[] hairPrefabs;
    /// <summary>
    /// List of (gow sic!) glasses prefabs, again, in order, for customers
    /// </summary>
    public static GameObject[] glassesPrefabs;
    /// <summary>
    /// This is an array designed to align with the hairPrefabs object (on purpose)
    /// The numbers in the array refer to the indexes of the hair pieces that boys are allowed to wear.
    /// </summary>
    public static int[] boyHairPrefabs;
    /// <summary>
    /// This is an array designed to align with the hairPrefabs object (on purpose)
    /// The numbers in this array refer to the indexes of the hair pieces that girls are allowed to wear.
    /// </summary>
    public static int[] girlHairPrefabs;
    /// <summary>
    /// All possible body texture options
    /// </summary>
    public static Texture2D[] bodyTextures;
    /// <summary>
    /// All possible head/face texture options
    /// </summary>
    public static Texture2D[] headTextures;
    /// <summary>
    /// All possible leg texture options
    /// </summary>
    public static Texture2D[] legsTextures;
    /// <summary>
    /// All possible mouth texture options
    /// </summary>
    public static Texture2D[] mouthTextures;
    /// <summary>
    /// All possible nose texture options
    /// </summary>
    public static Texture2D[] noseTexutres;
    /// <summary>
    /// All possible skirt textures
    /// </summary>
    public static Texture2D[] skirtTextures;
    /// <summary>
    /// All possible lens textures
    /// </summary>
    public static Texture2D[] lensTextures;
    /// <summary>
    /// List of allowable indexes for every mouth type
    /// </summary>
    public static int[] mouthTexIndexes;
    // For the next 4 arrays:  body, head, legs, nose
    //	At runtime, overwrite these as you create combos that you've
    //	not been displayed yet.  The code will remember the inputs, and try and avoid them
    public static int[] boyBodyWhiteTextures;
    public static int[] girlBodyWhiteTextures;
    public static int[] boyBodyBlackTextures;
    public static int[] girlBodyBlackTextures;
    public static int[] boyHeadWhiteTextures;
    public static int[] girlHeadWhiteTextures;
    public static int[] boyHeadBlackTextures;
    public static int[] girlHeadBlackTextures;
    public static int[] boyLegsWhiteTextures;
    public static int[] girlLegsWhiteTextures;
    public static int[] boyLegsBlackTextures;
    public static int[] girlLegsBlackTextures;
    public static int[] boyNoseWhiteTextures;
    public static int[] girlNoseWhiteTextures;
    public static int[] boyNoseBlackTextures;
    public static int[] girlNoseBlackTextures;
    /// <summary>
    /// All possible device prefabs that a customer might ask for
    /// </summary>
    public static Device[] devices;
    /// <summary>
    /// All possible icons that go above a customer's head.  Index should match the index for the device prefab created
    /// </summary>
    public static Sprite[] balloonIcons;
    /// <summary>
    /// All possible eye styles for the boys
    /// </summary>
    public static EyesStyle[] boyEyesStyles;
    /// <summary>
    /// All possible eye styles for the girls
    /// </summary>
    public static EyesStyle[] girlEyesStyles;
    /// <summary>
    /// The list of all possible spawn points the thief might spawn at
    /// </summary>
    public static int[] thiefSpawnPoints;
    /// <summary>
    /// Used for Unity Advertising - This is the object that displays when we have a new SALE!
    /// </summary>
    public static SalePopup salesPopup;
    /// <summary>
    /// Used for Achievements
    /// </summary>
    public static Achievement achievementGUI;
    /// <summary>
    /// Is this a device that has multitouch capability?
    /// </summary>
    private static bool _touchCapable = false;
    /// <summary>
    /// Should we show a tutorial?
    /// </summary>
    private static bool _showTutorial = true;
    /// <summary>
    /// Should we show "short" messages?
    /// </summary>
    private static bool _shortMessages = false;
    /// <summary>
    /// Current saved music volume
    /// </summary>
    private static float _savedMusicVolume = 1f;
    /// <summary>
    /// Current saved SFX volume
    /// </summary>
    private static float _savedSFXVolume = 1f;
    /// <summary>
    /// Storage for the waypoints
    /// </summary>
    private static Vector3[] _storeWaypoints = new Vector3[0];
    /// <summary>
    /// Storage for the save folder
    /// </summary>
    private static string _savePath = null;
    /// <summary>
    /// Storage for the best score
    /// </summary>
    private static int _bestScore = 0;
    /// <summary>
    /// Storage for the total number of perfect devices
    /// </summary>
    private static int _totalPerfectDevices = 0;
    /// <summary>
    /// Storage for the total number of games played
    /// </summary>
    private static int _totalGames = 0;
    /// <summary>
    /// Storage for the total number of cleaned Stinks
    /// </summary>
    private static int _stinkDropsCleaned = 0;
    /// <summary>
    /// Storage for the total number of times we've thwarted a thief
    /// </summary>
    private static int _thievesStopped = 0;
    /// <summary>
    /// Keeps track of whether or not the first tutorial has finished yet or not
    /// </summary>
    private static bool _firstTutorialDone = false;
    /// <summary>
    /// Loads the saved settings and statistics
    /// </summary>
    static Registry() {
        // Starts as an empty delegate so the volume setter can raise the event without a null
        // check, even when nothing has subscribed.
        Registry.OnMusicVolumeChanged = () => { };
        Registry._touchCapable = Input.multiTouchEnabled;
        // Stored as 0 or 1; any nonzero value reads back as true. A missing key gives 0, so a
        // fresh install starts with the first tutorial not done.
        Registry._firstTutorialDone = PlayerPrefs.GetInt(Registry.PREF_FIRST_TUTORIAL, 0) != 0;
        // A missing key gives 1, which matches the field's initial true on a fresh install.
        Registry._showTutorial = PlayerPrefs.GetInt(Registry.PREF_SHOW_TUTORIAL, 1) != 0;
        Registry._shortMessages = PlayerPrefs.GetInt(Registry.PREF_SHORT_MESSAGES, 0) != 0;
        // A missing key gives 1, which matches the field's initial full volume.
        Registry._savedMusicVolume = PlayerPrefs.GetFloat(Registry.PREF_MUSIC_VOLUME, 1f);
        Registry._savedSFXVolume = PlayerPrefs.GetFloat(Registry.PREF_SFX_VOLUME, 1f);
        // Counters and the best score start at 0 when no value has been saved yet.
        Registry._bestScore = PlayerPrefs.GetInt(Registry.PREF_SCORE_BEST, 0);
        Registry._totalPerfectDevices = PlayerPrefs.GetInt(Registry.PREF_TOT_PERFECT, 0);
        Registry._totalGames = PlayerPrefs.GetInt(Registry.PREF_TOT_GAMES, 0);
        Registry._stinkDropsCleaned = PlayerPrefs.GetInt(Registry.PREF_STINK, 0);
        Registry._thievesStopped = PlayerPrefs.GetInt(Registry.PREF_THIEF, 0);
    }
    /// <summary>
    /// Returns true if the device is capable of touch interfaces rather than a keyboard interface
    /// </summary>
    public static bool touchCapable {
        // Read once in the static constructor, so later changes to Input.multiTouchEnabled are not
        // seen here.
        get { return Registry._touchCapable; }
    }
    /// <summary>
    /// Returns a dictionary of devices, as defined in the 'devices' array, by name.
    /// Useful for retrieving info about a given device by name
    /// </summary>
    public static Dictionary<string, Device> deviceByName {
        get {
            // A new dictionary is built on every read, so cache the result when looking up many
            // names.
            Dictionary<string, Device> deviceByName = new Dictionary<string, Device>();
            // Throws if devices has not been assigned yet.
            foreach(Device device in Registry.devices) {
                // Null slots are skipped.
                if(device != null) {
                    // Add throws if two devices share a modelName.
                    deviceByName.Add(device.modelName, device);
                }
            }
            return deviceByName;
        }
    }
    /// <summary>
    /// Returns a list of tile locations, as Vector3s, that classify all of the waypoint positions
    /// in the store, sorted from highest to lowest. The waypoints themselves are defined as Empty GameObjects
    /// and placed under the StoreWaypoints object in th Store scene
    /// </summary>
    public static Vector3[] storeWaypoints {
        get { return Registry._storeWaypoints; }
        set {
            // Write-once: after a non-empty array is stored, later assignments are ignored.
            // Assigning null or an empty array leaves the property open to a later assignment.
            if(Registry._storeWaypoints != null && Registry._storeWaypoints.Length > 0) return;
            Registry._storeWaypoints = value;
        }
    }
    /// <summary>
    /// Keeps track of whether or not the first tutorial has finished yet or not
    /// </summary>
    public static bool firstTutorialDone {
        get { return Registry._firstTutorialDone; }
        set { 
            // The assignment inside the argument updates the cached field and the stored value in
            // one step.
            PlayerPrefs.SetInt(
                Registry.PREF_FIRST_TUTORIAL, 
                (Registry._firstTutorialDone = value) ? 1 : 0
            );
            // Only this setter flushes to disk straight away. The other setters rely on
            // PlayerPrefs being saved later, so their changes can be lost if the app is killed
            // first.
            PlayerPrefs.Save();
        }
    }
    /// <summary>
    /// Keeps track of whether or not a tutorial should be shown
    /// </summary>
    public static bool showTutorial {
        get { return Registry._showTutorial; }
        set { PlayerPrefs.SetInt(
                Registry.PREF_SHOW_TUTORIAL, 
                (Registry._showTutorial = value) ? 1 : 0
            );
        }
    }
    /// <summary>
    /// Should short messages be shown?
    /// </summary>
    public static bool shortMessages {
        get { return Registry._shortMessages; }
        set { PlayerPrefs.SetInt(
                Registry.PREF_SHORT_MESSAGES, 
                (Registry._shortMessages = value) ? 1 : 0
            );
        }
    }
    /// <summary>
    /// Gets/Sets the saved music volume
    /// </summary>
    public static float savedMusicVolume {
        get {
            return Registry._savedMusicVolume;
        }
        set {
            // Exact float comparison: an equal value neither writes nor raises
            // OnMusicVolumeChanged, so listeners only hear real changes.
            if(value == Registry._savedMusicVolume) return;
            PlayerPrefs.SetFloat(
                Registry.PREF_MUSIC_VOLUME, 
                Registry._savedMusicVolume = value
            );
            // Raised after the field is updated, so handlers read the new value from
            // savedMusicVolume.
            Registry.OnMusicVolumeChanged();
        }
    }
    /// <summary>
    /// Gets/Sets the saved SFX volume
    /// </summary>
    public static float savedSFXVolume {
        get {
            return Registry._savedSFXVolume;
        }
        set {
            // Unlike music, this writes even when the value is unchanged and raises no event.
            PlayerPrefs.SetFloat(
                Registry.PREF_SFX_VOLUME, 
                Registry._savedSFXVolume = value
            );
        }
    }
    public static string SAVE_PATH {
        get {
            // The path is built once and then reused. The trailing slash lets callers append a
            // file name directly.
            Registry._savePath = Registry._savePath ?? (Registry._savePath = Application.persistentDataPath + "/data/");
            // Checked on every read, so the folder is recreated if it is deleted while the game
            // runs.
            if(!System.IO.Directory.Exists(Registry._savePath)) {
                System.IO.Directory.CreateDirectory(Registry._savePath);
            }
            return Registry._savePath;
        }
    }
    /// <summary>
    /// Keeps track of the best score
    /// </summary>
    public static int bestScore {
        get { return Registry._bestScore; }
        set { 
            PlayerPrefs.SetInt(
                Registry.PREF_SCORE_BEST, 
                Registry._bestScore = Mathf.Max(value, Registry._bestScore)
            );
        }
    }
    /// <summary>
    /// Keeps track of the total number of perfect devices created
    /// </summary>
    public static int totalPerfectDevices {
        get { return Registry._totalPerfectDevices; }
        set { 
            // Stores whatever is assigned with no clamping, so callers increment it with += 1.
            PlayerPrefs.SetInt(
                Registry.PREF_TOT_PERFECT, 
                Registry._totalPerfectDevices = value
            );
        }
    }
    /// <summary>
    /// Keeps track of the total number of games played
    /// </summary>
    public static int totalGames {
        get { return Registry._totalGames; }
        set { 
            PlayerPrefs.SetInt(
                Registry.PREF_TOT_GAMES, 
                Registry._totalGames = value
            );
        }
    }
    /// <summary>
    /// Keeps track of the total number of cleaned-up drops of Stink
    /// </summary>
    public static int stinkDropsCleaned {
        get { return Registry._stinkDropsCleaned; }
        set { 
            PlayerPrefs.SetInt(
                Registry.PREF_STINK, 
                Registry._stinkDropsCleaned = value
            );
        }
    }
    /// <summary>
    /// Keeps track of the total number of thives we've thrawrted
    /// </summary>
    public static int thievesStopped {
        get { return Registry._thievesStopped; }
        set { 
            PlayerPrefs.SetInt(
                Registry.PREF_THIEF, 
                Registry._thievesStopped = value
            );
        }
    }
    /// <summary>
    /// Poke!  Who's there?  Registry, Registry Who?  REGISTER!  Woot woot!
    /// </summary>
    public static void Poke() {}     // NOOP = no operation = poke
    /// <summary>
    /// Resets the best score
    /// </summary>
    public static void ResetScore() {
        // The field and the stored key are cleared together. A later read after restart falls back
        // to 0.
        Registry._bestScore = 0;
        PlayerPrefs.DeleteKey(Registry.PREF_SCORE_BEST);
    }
}
