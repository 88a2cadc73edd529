/*
 * Keeps the player's best score, achievement flags and login identity in one persistent component
 * and merges them with a remote backend. A lazily created singleton restores the token and name
 * from PlayerPrefs and the score and flags from an encrypted 8-byte cache file. Public methods
 * start coroutines that post forms to backend scripts and report through callbacks. Login, fb
 * login and plain sign-up first log out, then store the returned name and token, and the logins
 * finish with the same sync that Sync runs: push score, push achievements, merge replies upward,
 * write the cache. Outside LogOut, score only rises and flags are only ORed in, so a merge keeps
 * the higher or combined progress.
 */
using System.Text.RegularExpressions;
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using System.IO;
using MiniJSON;

/// <summary>
/// Syncronize local user data with remote user data.
/// </summary>
public class UserDataSync : MonoBehaviour
{
    private const string CRYPTOGRAPHIC_KEY = "YOUR_CRYPTOGRAPHIC_KEY";
    /// <summary>
    /// Joined onto Registry.SAVE_PATH for every read, write and delete of the encrypted score and
    /// achievement cache.
    /// </summary>
    private const string CACHE_FILE_NAME = "cache.bin";
    /// <summary>
    /// Each request appends an endpoint script name to this base to form its address.
    /// </summary>
    private const string BASE_API_URL = "https://game-backend.example/";
    /// <summary>
    /// PlayerPrefs keys; their values are restored in Awake and rewritten by the setters whenever
    /// the value changes.
    /// </summary>
    private const string PREF_TOKEN = "loginToken";
    private const string PREF_USERNAME = "loginUsername";
    private const string PREF_FBID = "facebookID";
    /// <summary>
    /// Subfolder of the persistent data path that holds downloaded profile pictures, one PNG per fb
    /// id.
    /// </summary>
    private const string FB_LOCAL_DIR = "fbdata";
    // size of the decrypted cache in bytes
    private const int CACHE_LENGTH = 8;

    // kindly wait till popup resolves before initializing it again
    public bool popupIsVisible = false;

    #region static stuff

    /// <summary>
    /// Backing field for the singleton; set only inside the syncAgent getter.
    /// </summary>
    private static UserDataSync _syncAgent = null;

    /// <summary>
    /// Singleton getter. No manual instantiation needed.
    /// </summary>
    public static UserDataSync syncAgent
    {
        get
        {
            // The first access builds the hidden, scene-surviving object; later accesses return
            // the same component.
            if (_syncAgent == null)
            {
                // create a new empty gameobject to attach the component to
                var syncAgentInstance = new GameObject("[Sync Agent]");
                syncAgentInstance.hideFlags = HideFlags.NotEditable; // the gameobject is not editable in the inspector
                DontDestroyOnLoad(syncAgentInstance); // do not destroy between level loads

                // AddComponent on an active new object runs Awake at once, so the lines below set
                // the same fields again from the same PlayerPrefs keys and cache file.
                _syncAgent = syncAgentInstance.AddComponent<UserDataSync>();
                _syncAgent._token = PlayerPrefs.GetString(PREF_TOKEN, string.Empty);
                _syncAgent._username = PlayerPrefs.GetString(PREF_USERNAME, string.Empty);

                byte[] cache;
                try
                {
                    // A missing file, a failed decrypt or a wrong length all fall to the catch,
                    // which uses eight zero bytes, so a fresh install starts at score 0 with no
                    // achievements.
                    cache = Utils.ReadAllBytes(Registry.SAVE_PATH + CACHE_FILE_NAME);
                    cache = Encryption.DecryptBytes(cache);

                    if (cache.Length != CACHE_LENGTH)
                        throw new Exception("Invalid cache format. Must be a file containing " + CACHE_LENGTH + " bytes.");
                }
                catch
                {
                    cache = new byte[CACHE_LENGTH];
                }

                // Bytes 0-3 hold the score as Int32 and bytes 4-7 the achievement flags as UInt32,
                // in the machine's byte order, matching the layout WriteCache produces.
                _syncAgent._score = BitConverter.ToInt32(cache, 0);
                _syncAgent._achievementsV0 = (AchievementsV0) BitConverter.ToUInt32(cache, sizeof(int));
            }

            return _syncAgent;
        }
    }

    #endregion

    #region private fields

    private int _score;
    private AchievementsV0 _achievementsV0;
    /// <summary>
    /// Filled lazily from the local PNG by the fbProfilePic getter or from a download; cleared on
    /// logout and unlink.
    /// </summary>
    private Texture2D _fbProfilePic;
    private string _username = string.Empty;
    private string _token = string.Empty; // user identifier
    private string _fbID = string.Empty;

    #endregion

    #region public properties

    /// <summary>
    /// The setter keeps the higher value: with _score at 120, setting 80 leaves 120 and setting 150
    /// stores 150. It does not write the cache; that happens in WriteCache through Sync.
    /// </summary>
    public int score
    {
        get
        {
            return _score;
        }

        set
        {
            _score = Mathf.Max(_score, value);
        }
    }

    /// <summary>
    /// Read-only from outside; the flags change only through GrantAchievement, the sync merges and
    /// LogOut's reset.
    /// </summary>
    public AchievementsV0 achievementsV0
    {
        get
        {
            return _achievementsV0;
        }
    }

    /// <summary>
    /// The private setter touches PlayerPrefs only when the new value differs, so reassigning the
    /// same name does nothing.
    /// </summary>
    public string username
    {
        get
        {
            return _username;
        }

        private set
        {
            if (_username == value)
                return;
            
            _username = value;
            // since every change in username is preceded by a change in token
            // we can setup a flush here
            PlayerPrefs.SetString(PREF_USERNAME, _username);
        }
    }

    /// <summary>
    /// The public setter persists under PREF_FBID only when the value changes;
    /// fbProfilePic_LocalPath and fb_logged both depend on this id.
    /// </summary>
    public string fbID
    {

        get
        {
            return _fbID;
        }

        set
        {
            if (_fbID == value)
                return;

            _fbID = value;
            PlayerPrefs.SetString(PREF_FBID, _fbID);
        }
    }

    /// <summary>
    /// Login workflow flags.
    /// </summary>
    public bool logged
    {
        // True only when both a name and a token are held. LogOut clears both, and Sync uses this
        // to choose between a remote sync and a local cache write.
        get
        {
            return !string.IsNullOrEmpty(_username) && !string.IsNullOrEmpty(_token);
        }
    }

    public bool fb_logged
    {
        get
        {
            // An fb session requires a non-empty fb id on top of a full login.
            return logged && !string.IsNullOrEmpty(_fbID);
        }
    }

    /// <summary>
    /// Returns the PNG path for the current fb id and creates the fbdata folder if absent, on every
    /// call. Example: fb id 42 gives persistentDataPath, separator, fbdata, separator, 42.png. With
    /// no fb id it returns an empty string but still creates the folder.
    /// </summary>
    public string fbProfilePic_LocalPath
    {
        get
        {
            var path = Application.persistentDataPath;
            try
            {
                path += Path.DirectorySeparatorChar + FB_LOCAL_DIR + Path.DirectorySeparatorChar;
            }
            catch
            {
                path += Application.persistentDataPath + "/" + FB_LOCAL_DIR + "/";
            }
            if (!Utils.DirectoryExists(path))
                Directory.CreateDirectory(path);

            var retval = string.IsNullOrEmpty(fbID) ? string.Empty : path + fbID + ".png";

            return retval;
        }
    }

    public Texture2D fbProfilePic
    {
        get
        {
            // Without an fb session the getter returns null even when a texture is held in the
            // field.
            if (!fb_logged)
                return null;

            if (_fbProfilePic != null)
                return _fbProfilePic;
            else
            {
                var _localPath = fbProfilePic_LocalPath;
                if (!string.IsNullOrEmpty(_localPath) && Utils.FileExists(_localPath))
                {
                    // LoadImage replaces the 200x200 starting size with the image's own
                    // dimensions.
                    _fbProfilePic = new Texture2D(200, 200);
                    _fbProfilePic.LoadImage(Utils.ReadAllBytes(_localPath));
                    _fbProfilePic.anisoLevel = 1;
                    // A negative mip bias samples sharper mip levels, which keeps the small avatar
                    // crisp when it is drawn scaled down.
                    _fbProfilePic.mipMapBias = -0.5f;
                    _fbProfilePic.Apply();
                }
            }

            return _fbProfilePic;
        }

        set
        {
            _fbProfilePic = value;
        }
    }

    /// <summary>
    /// Private, so only the auth coroutines change it; like username it persists to PlayerPrefs
    /// only on change. The request coroutines read _token directly.
    /// </summary>
    private string token
    {
        get
        {
            return _token;
        }

        set
        {
            if (_token == value)
                return;

            _token = value;
            PlayerPrefs.SetString(PREF_TOKEN, _token);
        }
    }

    #endregion

    #region MonoBehaviour

    /// <summary>
    /// Restores identity from PlayerPrefs, including the fb id that the singleton getter does not
    /// read, then the profile picture and cached progress. The fb id must be loaded before
    /// fbProfilePic is read, because that getter returns null without fb_logged and builds its path
    /// from fbID.
    /// </summary>
    private void Awake()
    {
        _token = PlayerPrefs.GetString(PREF_TOKEN, string.Empty);
        _username = PlayerPrefs.GetString(PREF_USERNAME, string.Empty);
        _fbID = PlayerPrefs.GetString(PREF_FBID, string.Empty);
        _fbProfilePic = fbProfilePic;

        byte[] cache;
        try
        {
            cache = Utils.ReadAllBytes(Registry.SAVE_PATH + CACHE_FILE_NAME);
            cache = Encryption.DecryptBytes(cache);

            if (cache.Length != CACHE_LENGTH)
                throw new Exception("Invalid cache format. Must be a file containing " + CACHE_LENGTH + " bytes.");
        }
        catch
        {
            cache = new byte[CACHE_LENGTH];
        }

        _score = BitConverter.ToInt32(cache, 0);
        _achievementsV0 = (AchievementsV0)BitConverter.ToUInt32(cache, sizeof(int));
    }

    /// <summary>
    /// Each frame, releasing Escape opens one quit-confirmation popup; popupIsVisible blocks
    /// further popups until it is set back to false.
    /// </summary>
    void Update()
    {
        // avoid global overriding
        if (Input.GetKeyUp(KeyCode.Escape) && !popupIsVisible)
        {
            popupIsVisible = true;

            // instantiate popup from resources
            GameObject popup = Instantiate(Resources.Load("runtime-prefab/QuitConfirmPopup")) as GameObject;
            // prepare transform and change position/scale to sit perfectly in UIRoot
            popup.transform.parent = GameObject.Find("UI Root").transform;
            // Vector3.back * 800 is (0, 0, -800), so the popup is moved 800 units along negative z
            // under UI Root, at unit scale and with no rotation.
            popup.transform.localPosition = Vector3.back * 800;
            popup.transform.localScale = Vector3.one;
            popup.transform.localRotation = Quaternion.identity;

            // In any scene whose name does not contain mainscreen, compared case-insensitively,
            // the localized quitConfirmationAlertLabel text is appended to the popup's first child
            // label.
            if(!Application.loadedLevelName.ToLower().Contains("mainscreen"))
                popup.GetComponentInChildren<UILabel>().text += LocalizationService.GetString("quitConfirmationAlertLabel", false);
        }
    }

    #endregion

    #region public methods

    /// <summary>
    /// Flags are bits, so this is true when any bit of the given mask is set; a mask that combines
    /// an owned and an unowned flag still returns true.
    /// </summary>
    public bool AchievementUnlocked(AchievementsV0 achievement)
    {
        return (_achievementsV0 & achievement) != AchievementsV0.None;
    }

    /// <summary>
    /// Returns whether the flag was new. While the tutorial is enabled nothing is stored, yet the
    /// return still reports newness. Otherwise the bit is ORed in and the manager is told to unlock
    /// only on the first grant, so repeated grants stay quiet. Nothing is saved here; the cache is
    /// written on the next Sync.
    /// </summary>
    public bool GrantAchievement(AchievementsV0 achievement)
    {
        bool retval = !AchievementUnlocked(achievement);
        if (DialogueSystem.tutorialEnabled)
            return retval;

        _achievementsV0 |= achievement;
        if (retval)
            AchievementMgr.controller.UnlockAchievement(achievement, 1f);

        return retval;
    }

    /// <summary>
    /// When logged in, the coroutine pushes and merges remotely before writing the cache. When
    /// logged out, only the local cache is written and the callback runs before Sync returns.
    /// </summary>
    public void Sync(Action callback)
    {
        if (logged)
            StartCoroutine(_Sync(callback));
        else
        {
            WriteCache();
            if (callback != null)
                callback();
        }
    }

    /// <summary>
    /// Validates locally before any request, and on rejection the callback gets (false, true) at
    /// once. The second callback argument is true in every SignUp outcome, while Login always
    /// passes false.
    /// </summary>
    public void SignUp(string username, string email, Action<bool, bool> callback)
    {
        if (!Utils.CheckEMail(email) || !Regex.IsMatch(username, @"[a-zA-Z0-9-_]{3,}"))
        {
			if (callback != null)
				callback (false, true);
			return;
		}
		StartCoroutine (_SignUp (username, email, callback));
	}

    /// <summary>
    /// Uses the same validation as SignUp: a bad email or name reports false with a fixed error
    /// message and never contacts the backend. Unlike _SignUp, the coroutine keeps the current
    /// session instead of logging out first.
    /// </summary>
    public void FbSignUp(string username, string email, string fbID, string fbToken, Action<bool, string> callback = null)
    {
        // The username pattern is unanchored, so it passes on any run of three allowed characters.
        if (!Utils.CheckEMail(email) || !Regex.IsMatch(username, @"[a-zA-Z0-9-_]{3,}"))
        {
            if (callback != null)
                callback(false, "[FB_SIGNUP] Errore: Il formato della email non è valido.");
            return;
        }
        StartCoroutine(_FbSignUp(username, email, fbID, fbToken, callback));
    }

    /// <summary>
    /// Has no local precondition; the unlink request carries the current token.
    /// </summary>
    public void FbUnlink(Action<bool, string> callback = null)
    {
        StartCoroutine(_FbUnlink(callback));
    }

    /// <summary>
    /// A name with no run of three allowed characters is rejected before _Login logs out, so an
    /// invalid entry leaves the current session intact.
    /// </summary>
    public void Login(string username, Action<bool, bool> callback)
    {
        if (!Regex.IsMatch(username, @"[a-zA-Z0-9-_]{3,}"))
        {
			if (callback != null)
				callback (false, false);
			return;
		}
		StartCoroutine (_Login (username, callback));
	}

    /// <summary>
    /// A rejected email returns (false, false) before _FbLogin logs out, so the current session is
    /// kept.
    /// </summary>
    public void FbLogin(string fbID, string fbToken, string email, Action<bool, bool> callback)
    {
        // The check runs on the email that is sent, as Login's runs on its name.
        if (!Regex.IsMatch(email, @"[a-zA-Z0-9-_]{3,}"))
        {
            if (callback != null)
                callback(false, false);
            return;
        }
        StartCoroutine(_FbLogin(fbID, fbToken, email, callback));
    }

	/// <summary>
	/// The callback receives the merged score, or the current local score when the request fails.
	/// </summary>
	public void GetScore(Action<int> callback)
	{
		StartCoroutine(_GetScore(callback));
	}

	public void SetScore(Action<int> callback)
	{
		StartCoroutine (_SetScore (callback));
	}

	public void GetAchievements(Action<AchievementsV0> callback)
	{
		StartCoroutine (_GetAchievements (callback));
	}

	public void SetAchievements(Action<AchievementsV0> callback)
	{
		StartCoroutine (_SetAchievements (callback));
	}

	/// <summary>
	/// Both leaderboards share one coroutine and differ only in the endpoint script they post to.
	/// </summary>
	public void Leaderboard(Action<LeaderboardEntry[]> callback)
	{
		StartCoroutine (_Leaderboard (callback, "leaderboard.php"));
	}

    public void FacebookLeaderboard(Action<LeaderboardEntry[]> callback)
    {
        StartCoroutine(_Leaderboard(callback, "fb_Leaderboard.php"));
    }

	public void IsConnectionAvailable(Action<bool> callback)
	{
		StartCoroutine(_IsConnectionAvailable(callback));
	}

	/// <summary>
	/// Deletes the cache file before resetting fields, so the next startup reads zeros instead of
	/// the previous account's progress. Nothing is sent to the backend, so progress made since the
	/// last Sync is not pushed.
	/// </summary>
	public void LogOut()
	{
		// potrebbe funzionare male se l'utente committa dopo essere disconnesso
		FlushCache();
		
		// resetin' fields
		_score = 0;
		_achievementsV0 = AchievementsV0.None;
		_token = _username = string.Empty;
		PlayerPrefs.DeleteKey(PREF_TOKEN);
		PlayerPrefs.DeleteKey(PREF_USERNAME);
		Registry.ResetScore();

        // The picture path is built from the fb id, so the file has to be removed before _fbID is
        // cleared below. Errors here are ignored, so the id is still cleared.
        try
        {
            fbProfilePic = null;
            if (Utils.FileExists(fbProfilePic_LocalPath))
                Utils.DeleteFile(fbProfilePic_LocalPath);
        }
        catch { }
        _fbID = string.Empty;
        PlayerPrefs.DeleteKey(PREF_FBID);
    }

    #endregion

    #region private methods

    /// <summary>
    /// Packs _score into bytes 0-3 and the flags into bytes 4-7 with BitConverter, then encrypts
    /// the result and overwrites the file. Example: score 1500 on a little-endian device gives DC
    /// 05 00 00 in the first four bytes. The readers reject any decrypted length other than
    /// CACHE_LENGTH, so this layout and theirs must change together.
    /// </summary>
    private void WriteCache()
    {
        byte[] intData;
        byte[] cache = new byte[CACHE_LENGTH];

        intData = BitConverter.GetBytes(_score);
		Array.Copy(intData, 0, cache, 0, sizeof(int));

        intData = BitConverter.GetBytes((uint)_achievementsV0);
		Array.Copy(intData, 0, cache, sizeof(int), sizeof(int));
		
		cache = Encryption.EncryptBytes(cache);
		Utils.WriteAllBytes(Registry.SAVE_PATH + CACHE_FILE_NAME, cache);
	}
	
	/// <summary>
	/// Removes the cache, so the next load falls back to zeros.
	/// </summary>
	private void FlushCache()
	{
		Utils.DeleteFile(Registry.SAVE_PATH + CACHE_FILE_NAME);
	}

	#region coroutines

	/// <summary>
	/// Logs out first, which also clears _token, so the token field is posted as an empty string.
	/// An unfinished request, a transport error, or reply text containing error in any letter case
	/// counts as failure.
	/// </summary>
	private IEnumerator _SignUp(string username, string email, Action<bool, bool> callback = null)
	{
		// log out
		LogOut();

		// compose api request
		var form = new WWWForm();
		form.AddField("username", username);
		form.AddField("email", email);
		form.AddField("token", token);
		
		// do stuff
		using (var www = new WWW(BASE_API_URL + "registration.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("error"))
            {
                if (callback != null)
                    callback(false, true);
                yield break;
            }
			
			// operazione effettuata con successo
			// recupero i dati da www.text
            try {
                // A non-object reply or a missing username or token key throws and is caught,
                // which reports failure. The name is stored before the token, and both persist
                // through their setters.
                var response = Json.Deserialize(www.text) as Dictionary<string, object>;
                string un = response["username"] as string;
                string lt = response["token"] as string;

				// derivati dalla registrazione
				this.username = un;
				token = lt;
				
				if (callback != null)
					callback (true, true);
			}
			catch
            {
				if (callback != null)
					callback (false, true);
			}
		}
	}

    /// <summary>
    /// Posts the existing token together with the fb id and short-lived token, without logging out.
    /// On success it stores name, token and fb id, then starts the picture download without
    /// waiting, so the callback can run before the image arrives. It does not run _Sync or write
    /// the cache.
    /// </summary>
    private IEnumerator _FbSignUp(string username, string email, string fbID, string fb_short_lived_token, Action<bool, string> callback = null)
    {
        // compose api request
        var form = new WWWForm();
        form.AddField("username", username);
        form.AddField("email", email);
        form.AddField("token", token);
        form.AddField("fbID", fbID);
        form.AddField("short_lived_token", fb_short_lived_token);

        // do stuff
        using (var www = new WWW(BASE_API_URL + "fb_registration.php", form))
        {
            yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("error"))
            {
                if (callback != null)
                    callback(false, www.text);
                yield break;
            }

            // operazione effettuata con successo
            // recupero i dati da www.text
            try
            {
                // When a callback is given, a reply shaped like a coded message (see
                // _RequestError) is reported as failure with its raw text.
                if (_RequestError(www.text) && callback != null)
                {
                    callback(false, www.text);
                    yield break;
                }
                
                var response = Json.Deserialize(www.text) as Dictionary<string, object>;
                string un = response["username"] as string;
                string lt = response["token"] as string;

                // with the returned stuff
                this.username = un;
                token = lt;

                // A missing id_fb key sets an empty id, which leaves fb_logged false.
                this.fbID = response.ContainsKey("id_fb") ? response["id_fb"] as string : string.Empty;
                if (response.ContainsKey("img"))
                    StartCoroutine(_GetProfileImage(response["img"] as string));

                if (callback != null)
                    callback(true, "[FB_SIGNUP] Richiesta di registrazione andata a buon fine.");
            }
            catch (Exception exc)
            {
                string exErr = "[FB_SIGNUP] Errore nel parsing del JSON \n" + exc.Message;
                if (callback != null)
                    callback(false, exErr);
            }
        }
    }

    /// <summary>
    /// Allow the user to log on to the game network.
    /// </summary>
	private IEnumerator _Login (string username, Action<bool, bool> callback)
	{
		// log out
		LogOut();

        // compose api request
        var form = new WWWForm();
        // The backend field is named email but carries the entered name. LogOut has just cleared
        // _token, so the token field is posted empty.
        form.AddField("email", username);
        form.AddField("token", token);

		// do stuff
		using (var www = new WWW(BASE_API_URL + "login.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("error"))
            {
                if (callback != null)
                    callback(false, false);
                yield break;
            }

            // request is ok, stored username and token
            bool retval = false;
            try
            {
                var response = Json.Deserialize(www.text) as Dictionary<string, object>;
                string un = response["username"] as string;
                string lt = response["token"] as string;

                // derivati dal login
                this.username = un;
                token = lt;

                fbID = response.ContainsKey("id_fb") ? response["id_fb"] as string : string.Empty;
                if (response.ContainsKey("img"))
                    StartCoroutine(_GetProfileImage(response["img"] as string));

                retval = true;
            }
            catch
            {
                retval = false;
            }

            // stuff on login The Response is Ready
            if (retval)
                yield return StartCoroutine(_Sync(null)); // WriteCache() from _Sync()

            // The callback runs only after the awaited _Sync, so callers find the merged score and
            // flags already in memory and in the cache. LogOut zeroed _score, so the push sends 0
            // and the reply decides: a reply text of 900 sets both _score and Registry.bestScore
            // to 900.
            if (callback != null)
                callback(retval, false);
        }
    }

    /// <summary>
    /// Follows the same flow as _Login against the same endpoint, but identifies the user by email,
    /// fb id and short-lived token, posts no token field and does not fetch the profile picture.
    /// </summary>
    private IEnumerator _FbLogin(string fbID, string fb_short_lived_token, string email, Action<bool, bool> callback)
    {
        // log out
        LogOut();

        // compose api request
        var form = new WWWForm();
        form.AddField("email", email);
        form.AddField("fbID", fbID);
        form.AddField("short_lived_token", fb_short_lived_token);

        // do stuff
        using (var www = new WWW(BASE_API_URL + "login.php", form))
        {
            yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("error"))
            {
                if (callback != null)
                    callback(false, false);
                yield break;
            }

            // request is ok, stored username and token
            bool retval = false;
            try
            {
                var response = Json.Deserialize(www.text) as Dictionary<string, object>;
                string un = response["username"] as string;
                string lt = response["token"] as string;

                // derivati dal login
                username = un;
                token = lt;

                this.fbID = response.ContainsKey("id_fb") ? response["id_fb"] as string : string.Empty;

                retval = true;
            }
            catch
            {
                retval = false;
            }

            /** stuff on login The Response is Ready **/
            if (retval)
                yield return StartCoroutine(_Sync(null)); // WriteCache() from _Sync()

            if (callback != null)
                callback(retval, false);
        }
    }

    /// <summary>
    /// Download facebook profile pic.
    /// </summary>
    private IEnumerator _GetProfileImage(string imgUrl)
    {
        // An empty URL ends the coroutine at once. A failed download leaves the current picture
        // untouched. Otherwise the downloaded texture replaces it and is saved as a PNG under the
        // current fb id's path, which the getter reloads on later runs.
        if (!string.IsNullOrEmpty(imgUrl))
        {
            using (var www = new WWW(imgUrl))
            {
                yield return www;

                if (!www.isDone || !string.IsNullOrEmpty(www.error))
                    yield break;

                // The setter does not check fb_logged, but the getter does, so this read returns
                // null when no fb session is active.
                fbProfilePic = www.texture;

                if (fbProfilePic != null)
                    Utils.WriteAllBytes(fbProfilePic_LocalPath, fbProfilePic.EncodeToPNG());
            }
        }
        else
            yield break;
    }

    /// <summary>
    /// Only after the backend accepts does it clear the local picture and fb id. Name and token are
    /// kept, so the user stays logged in, and a sync runs before the callback.
    /// </summary>
    private IEnumerator _FbUnlink(Action<bool, string> callback)
    {
        var form = new WWWForm();
        form.AddField("token", token);

        using(var www = new WWW(BASE_API_URL + "unlink.php", form))
        {
            yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("error"))
            {
                if (callback != null)
                    callback(false, www.text);
                yield break;
            }

            string unlinkResultMsg = string.Empty;
            bool retval;
            try
            {
                try
                {
                    fbProfilePic = null;
                    if (Utils.FileExists(fbProfilePic_LocalPath))
                        Utils.DeleteFile(fbProfilePic_LocalPath);
                }
                catch (Exception pfpPathExc)
                {
                    unlinkResultMsg = "[FB_UNLINK] ERROR IN DELETING FB PICTURE!" + "\n" +
                        pfpPathExc.ToString();
                }

                // Cleared after the picture, because the picture path is derived from this id.
                _fbID = string.Empty;
                PlayerPrefs.DeleteKey(PREF_FBID);

                retval = true;
                unlinkResultMsg = "[FB_UNLINK] Unlinked with success";
            }
            catch (Exception e)
            {
                retval = false;
                unlinkResultMsg = "[FB_UNLINK] PLAYER PREFS ERROR!" + "\n" +
                        e.ToString();
            }

            if(retval)
                yield return StartCoroutine(_Sync(null));

            if (callback != null)
                callback(retval, unlinkResultMsg);
        }
    }
	
	/// <summary>
	/// Failure is a transport error or reply text containing non in any letter case, and then the
	/// callback gets the local score. A numeric reply is merged by max and any other text leaves
	/// _score as it is, so the callback never gets less than the local value.
	/// </summary>
	private IEnumerator _GetScore(Action<int> callback)
	{
		// compose api request
		var form = new WWWForm();
		form.AddField("token", _token);
		
		// do stuff
		using (var www = new WWW(BASE_API_URL + "getScore.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("non"))
            {
                // operazione fallita, return current score
                if (callback != null)
                    callback(_score);
                yield break;
            }
			
			// operazione andata a buon fine
			// recupero i dati da www.text
            try {
                int s;
                if (int.TryParse(www.text, out s))
                    _score = Mathf.Max(s, _score);
            } catch {
            }
			
			if (callback != null)
				callback(_score);
		}
	}

	/// <summary>
	/// Runs the score push and then the achievement push, each awaited in turn, before writing the
	/// cache, so the cache holds both merged values. The failure paths of both steps still call
	/// their callbacks with local values, so a failed request does not stop the sequence. This
	/// coroutine does not check logged; Sync does that before starting it.
	/// </summary>
	private IEnumerator _Sync (Action callback)
	{
		#region score

		yield return StartCoroutine(_SetScore(ScoreCallback));

		#endregion

		#region achievements

		yield return StartCoroutine(_SetAchievements(AchievementsCallback));

		#endregion

		// flush info direttamente in locale
		WriteCache();

		if (callback != null)
			callback();
    }

    /// <summary>
    /// Besides raising _score, copies the result into Registry.bestScore so the rest of the game
    /// sees the merged best.
    /// </summary>
    private void ScoreCallback(int receivedScore)
    {
        Registry.bestScore = _score = Mathf.Max (_score, receivedScore);
    }

    /// <summary>
    /// Forms the union of flags: a bit set on either side stays set.
    /// </summary>
    private void AchievementsCallback(AchievementsV0 receivedAchievements)
    {
        _achievementsV0 |= receivedAchievements;
    }

    /// <summary>
    /// Posts the local score with _token. A numeric reply is taken as the server's value and merged
    /// by max, so the reply cannot lower the local score.
    /// </summary>
    private IEnumerator _SetScore (Action<int> callback)
	{
		// compose api request
		var form = new WWWForm();
		form.AddField("token", _token);
		form.AddField("score", _score);
		
		// do stuff
		using (var www = new WWW(BASE_API_URL + "setScore.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("non"))
            {
                // operazione fallita, return current score
                if (callback != null)
                    callback(_score);
                yield break;
            }
			
			// operazione andata a buon fine
			// recupero i dati da www.text
            try {
                int s;
                if (int.TryParse(www.text, out s))
                    _score = Mathf.Max(s, _score);
            } catch {
            }
			
			if (callback != null)
				callback(_score);
		}
	}

	/// <summary>
	/// The reply is parsed as an int bit mask and ORed in. Example: local 5 (bits 0 and 2) and a
	/// reply of 6 (bits 1 and 2) leave 7.
	/// </summary>
	private IEnumerator _GetAchievements(Action<AchievementsV0> callback)
	{
		// compose api request
		var form = new WWWForm();
		form.AddField("token", _token);
		
		// do stuff
		using (var www = new WWW(BASE_API_URL + "getAchievement.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("non"))
            {
                // operazione fallita, return current achievements
                if (callback != null)
                    callback(_achievementsV0);
                yield break;
            }
			
			// operazione andata a buon fine
			// recupero i dati da www.text
            try {
                int achievements;
                if (int.TryParse(www.text, out achievements))
                    _achievementsV0 |= (AchievementsV0)achievements;
            } catch {
            }
			
			if (callback != null)
				callback(_achievementsV0);
		}
	}

	/// <summary>
	/// Posts the local mask as an int, then applies the same failure test and OR merge as
	/// _GetAchievements, so a sync does not clear any flag held on either side.
	/// </summary>
	private IEnumerator _SetAchievements(Action<AchievementsV0> callback)
	{
		// compose api request
		var form = new WWWForm();
		form.AddField("token", _token);
		form.AddField("achievement", (int)_achievementsV0);
		
		// do stuff
		using (var www = new WWW(BASE_API_URL + "setAchievement.php", form))
		{
			yield return www;

            if (!www.isDone || !string.IsNullOrEmpty(www.error) || www.text.ToLower().Contains("non"))
            {
                if (callback != null)
                    callback(_achievementsV0);
                yield break;
            }
			
			// operazione andata a buon fine
			// recupero i dati da www.text
			try {
                int achievements;
                if (int.TryParse(www.text, out achievements))
                    _achievementsV0 |= (AchievementsV0)achievements;
            } catch {
            }
			
			if (callback != null)
				callback(_achievementsV0);
		}
	}

	/// <summary>
	/// Any reply that is not a JSON array after leading whitespace counts as failure and yields an
	/// empty array, so message replies do not reach the parser. Each element needs position,
	/// username and score; img and id_fb are optional and keep their default values when absent.
	/// </summary>
	private IEnumerator _Leaderboard(Action<LeaderboardEntry[]> callback, string leaderboardType)
	{
		// compose api request
		var form = new WWWForm();
		form.AddField("token", _token);
		
		// do stuff
        using (var www = new WWW(BASE_API_URL + leaderboardType, form))
        {
            yield return www;

            var retval = new LeaderboardEntry[0];
            // operazione fallita (a message, not a list), return empty leaderboard
            if (!www.isDone || !string.IsNullOrEmpty(www.error) || !www.text.TrimStart().StartsWith("["))
            {
                if (callback != null)
                    callback(retval);
                yield break;
            }

            // operazione andata a buon fine
            // recupero i dati da www.text

            var response = Json.Deserialize(www.text) as IList;

            // MiniJSON returns integers as long, hence the double cast.
            retval = new LeaderboardEntry[response.Count];

            for (int i = 0; i < retval.Length; ++i)
            {
                var tmpEntry = response[i] as Dictionary<string, object>;
                retval[i].position = (int)(long)tmpEntry["position"];
                retval[i].username = tmpEntry["username"] as string;
                retval[i].score = (int)(long)tmpEntry["score"];
                if(tmpEntry.ContainsKey("img"))
                    retval[i].imgURL = tmpEntry["img"] as string;
                if (tmpEntry.ContainsKey("id_fb"))
                    retval[i].fb_id = tmpEntry["id_fb"] as string;
            }

            if (callback != null)
                callback(retval);
        }
	}

	/// <summary>
	/// Checks reachability by fetching a fixed external page and reports true only when that
	/// request finished with no error. The starting value of true is always replaced before the
	/// callback runs.
	/// </summary>
	IEnumerator _IsConnectionAvailable(Action<bool> callback)
	{
		bool isConnected = true;
		
		using (var www = new WWW ("http://www.google.it"))
		{
			yield return www;
		
			isConnected = www.isDone && string.IsNullOrEmpty(www.error);
		}
		
		if (callback != null)
			callback (isConnected);
	}

    /// <summary>
    /// Matches replies that begin with three digits after trimming and contain a pipe anywhere.
    /// Example: 404|missing is true, 404 alone is false, and 12|x is false because only two digits
    /// lead.
    /// </summary>
    bool _RequestError(string response)
    {
        var msgCodeRegExp = @"^\d{3}";
        return Regex.IsMatch(response.Trim(), msgCodeRegExp) && response.Contains("|");
    }

	#endregion

	#endregion
}
