/*
 * Static helpers for viewport checks, MD5 hex digests, Unix time, text forms of Color, Vector3 and
 * Quaternion that are read back with the invariant culture, thin file wrappers, an e-mail pattern
 * and a list-to-strings extension. Each helper works alone, and the class keeps no state besides
 * the read-only NULL_VECTOR3.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Small helpers: parsing and formatting, hashing, file access.
/// </summary>
public static class Utils {

	// "No position": no real position ever equals it
	public static readonly Vector3 NULL_VECTOR3 = new Vector3(float.MinValue, float.MinValue, float.MinValue);

	// viewportPoint as given by Camera.WorldToViewportPoint
	public static bool IsWithinVewport(Vector3 viewportPoint) {
		// A point behind the camera has a negative z but can still have x and y within 0..1, so z
		// must be tested as well.
		return viewportPoint.z > 0f && viewportPoint.x >= 0f && viewportPoint.x <= 1f && viewportPoint.y >= 0f && viewportPoint.y <= 1f;
	}

	public static string MD5Hash(string text) {
		byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text));
		// BitConverter gives "AB-CD-..." so the dashes are removed, which leaves 32 lowercase hex
		// characters for the 16-byte digest of the UTF-8 bytes.
		return BitConverter.ToString(hash).Replace("-", string.Empty).ToLower();
	}

	// Seconds since 1970-01-01 UTC
	public static long GetTimestamp() {
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	// "RGBA(r, g, b, a)", read back by ToColor
	public static string FormatString(Color color) {
		return color.ToString();
	}

	// Throws on anything but FormatString's form
	public static Color ToColor(string text) {
		float[] v = ParseFloats(text, "RGBA", 4);
		return new Color(v[0], v[1], v[2], v[3]);
	}

	// Reads Vector3.ToString: "(1.0, 2.0, 3.0)"
	public static Vector3 ToVector3(string text) {
		float[] v = ParseFloats(text, string.Empty, 3);
		return new Vector3(v[0], v[1], v[2]);
	}

	// Reads Quaternion.ToString: "(0.0, 0.0, 0.0, 1.0)"
	public static Quaternion ToQuaternion(string text) {
		float[] v = ParseFloats(text, string.Empty, 4);
		return new Quaternion(v[0], v[1], v[2], v[3]);
	}

	static float[] ParseFloats(string text, string prefix, int count) {
		// With the empty prefix used for Vector3 and Quaternion, the text only has to start with
		// "(".
		if(!text.StartsWith(prefix + "(") || !text.EndsWith(")"))
			throw new FormatException("Unexpected format: " + text);
		// The part between the parentheses is kept: for "RGBA(1.0, 0.5, 0.0, 1.0)" (24 characters)
		// this is Substring(5, 24 - 4 - 2 = 18), which is "1.0, 0.5, 0.0, 1.0", and splitting it
		// gives "1.0", " 0.5", " 0.0" and " 1.0".
		string[] parts = text.Substring(prefix.Length + 1, text.Length - prefix.Length - 2).Split(',');
		// A wrong count throws rather than filling in components, for example a Quaternion's text
		// read as a Vector3.
		if(parts.Length != count)
			throw new FormatException("Unexpected format: " + text);
		float[] values = new float[count];
		for(int i = 0; i < count; i++)
			values[i] = float.Parse(parts[i], CultureInfo.InvariantCulture);
		return values;
	}

	public static byte[] ReadAllBytes(string path) { return File.ReadAllBytes(path); }

	public static void WriteAllBytes(string path, byte[] bytes) { File.WriteAllBytes(path, bytes); }

	public static string ReadAllText(string path) { return File.ReadAllText(path); }

	public static void WriteAllText(string path, string text) { File.WriteAllText(path, text); }

	// A missing file is no error
	public static void DeleteFile(string path) {
		if(File.Exists(path))
			File.Delete(path);
	}

	public static bool FileExists(string path) { return File.Exists(path); }

	public static bool DirectoryExists(string path) { return Directory.Exists(path); }

	public static bool CheckEMail(string email) {
		return email != null && Regex.IsMatch(email, @"^[^@\s]+@[^@\s]+\.[^@\s]+$");
	}

	// MiniJSON lists hold objects; this gives their strings
	public static List<string> IListToListString(this IList list) {
		List<string> strings = new List<string>();
		foreach(object o in list)
			strings.Add(Convert.ToString(o, CultureInfo.InvariantCulture));
		return strings;
	}
}
