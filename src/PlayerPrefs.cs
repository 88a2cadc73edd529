/*
 * Wraps Unity's PlayerPrefs behind the same static calls; when encrypted is set, each key and
 * value is passed through Encryption.EncryptText and stored as a string, so ints and floats are
 * kept as encrypted text rather than native types. Reads encrypt the key the same way to find the
 * entry, then decrypt and parse the value, returning the default when it is missing or cannot be
 * read. When liveSave is set, every setter writes to disk at once.
 */
using System;
using UnityEngine;

public class PlayerPrefs {

	private const string BASE_KEY = "BASE_KEY_PLACEHOLDER";

	/// <summary>
	/// When false, setters leave changes unsaved until Save is called.
	/// </summary>
	public static bool liveSave = true;
	/// <summary>
	/// Entries written in one mode sit under a different key than the other mode uses, so values
	/// saved with this false are not found after it is turned on, and the reverse.
	/// </summary>
	public static bool encrypted = true;

	public static void SetString(string name, string content) {
		if(!encrypted)
		UnityEngine.PlayerPrefs.SetString(name, content);
		else{
			// Lookups only work if EncryptText maps a given name to the same output every time,
			// since getters encrypt the name again to find the entry.
			string newName = Encryption.EncryptText(name);
			string newContent = Encryption.EncryptText(content);
			UnityEngine.PlayerPrefs.SetString(newName, newContent);
		}
		if(liveSave)
			UnityEngine.PlayerPrefs.Save();
	}

	public static string GetString(string name, string defaultValue = null) {
		if(!encrypted)
			return UnityEngine.PlayerPrefs.GetString(name, defaultValue);
		else{
			string newName = Encryption.EncryptText(name);
			try {
				return UnityEngine.PlayerPrefs.HasKey(newName)?
					Encryption.DecryptText(UnityEngine.PlayerPrefs.GetString(newName)):defaultValue;
			}
			catch (Exception e) {
				// Logs both the stored key and the plain name so a bad entry can be matched to its
				// caller.
				Debug.LogError("" + newName + " (" + name + ")\n" + e.Message + "\n\n" + e.StackTrace);
				return defaultValue;
			}
		}
	}

	public static void SetInt(string name, int number) {
		if(!encrypted)
			UnityEngine.PlayerPrefs.SetInt(name, number);
		else{
			string newName = Encryption.EncryptText(name);
			// The number is stored as text, e.g. 42 becomes "42" before encryption, and GetInt
			// parses it back with Convert.ToInt32.
			string newNumber = Encryption.EncryptText(Convert.ToString(number));
			UnityEngine.PlayerPrefs.SetString(newName, newNumber);
		}
		if(liveSave)
			UnityEngine.PlayerPrefs.Save();
	}

	public static int GetInt(string name, int defaultValue = 0) {
		if(!encrypted)
			return UnityEngine.PlayerPrefs.GetInt(name, defaultValue);
		else{
			string newName = Encryption.EncryptText(name);
			try {
				// A value that fails to decrypt or parse lands in the catch and yields the default
				// without logging.
				return UnityEngine.PlayerPrefs.HasKey(newName)?
					Convert.ToInt32(Encryption.DecryptText(UnityEngine.PlayerPrefs.GetString(newName))):defaultValue;
			}
			catch {
				return defaultValue;
			}
		}
	}

	public static void SetFloat(string name, float number) {
		if(!encrypted)
			UnityEngine.PlayerPrefs.SetFloat(name, number);
		else{
			string newName = Encryption.EncryptText(name);
			// Convert.ToString and GetFloat's Convert.ToSingle both use the current culture's
			// number format.
			string newNumber = Encryption.EncryptText(Convert.ToString(number));
			UnityEngine.PlayerPrefs.SetString(newName, newNumber);
		}
		if(liveSave)
			UnityEngine.PlayerPrefs.Save();
	}

	public static float GetFloat(string name, float defaultValue = 0) {
		if(!encrypted)
			return UnityEngine.PlayerPrefs.GetFloat(name, defaultValue);
		else{
		string newName = Encryption.EncryptText(name);
		try {
			return UnityEngine.PlayerPrefs.HasKey(newName)?
				Convert.ToSingle(Encryption.DecryptText(UnityEngine.PlayerPrefs.GetString(newName))):defaultValue;
		}
		catch (Exception e) {
			Debug.LogError("" + newName + " (" + name + ")\n" + e.Message + "\n\n" + e.StackTrace);
			return defaultValue;
		}
		}
	}

	public static void Save() {
		UnityEngine.PlayerPrefs.Save();
	}

	public static void DeleteAll() {
		// Clears every stored entry, encrypted or not.
		UnityEngine.PlayerPrefs.DeleteAll();
	}

	public static void DeleteKey(string name) {
		// The name is transformed exactly as the setters do in the current mode, so only the entry
		// written in that mode is removed.
		UnityEngine.PlayerPrefs.DeleteKey(!encrypted?
			name:Encryption.EncryptText(name));
	}

	public static bool HasKey(string name) {
		return UnityEngine.PlayerPrefs.HasKey(!encrypted?
			name:Encryption.EncryptText(name));
	}

}
