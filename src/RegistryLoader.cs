using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One start-up loader (LoadingManager runs each in turn). Its fields mirror Registry's asset
/// fields by name; Load copies those it holds (set and not empty) into Registry.
/// </summary>
public class RegistryLoader : MonoBehaviour {

	// Localization key shown while this loader runs
	public string loadMessage;

	public event Action OnAssetsLoaded;

	public GameObject[] hairPrefabs;
	public GameObject[] glassesPrefabs;
	public int[] boyHairPrefabs;
	public int[] girlHairPrefabs;
	public Texture2D[] bodyTextures;
	public Texture2D[] headTextures;
	public Texture2D[] legsTextures;
	public Texture2D[] mouthTextures;
	public Texture2D[] noseTexutres;
	public Texture2D[] skirtTextures;
	public Texture2D[] lensTextures;
	public int[] mouthTexIndexes;
	public int[] boyBodyWhiteTextures, girlBodyWhiteTextures, boyBodyBlackTextures, girlBodyBlackTextures;
	public int[] boyHeadWhiteTextures, girlHeadWhiteTextures, boyHeadBlackTextures, girlHeadBlackTextures;
	public int[] boyLegsWhiteTextures, girlLegsWhiteTextures, boyLegsBlackTextures, girlLegsBlackTextures;
	public int[] boyNoseWhiteTextures, girlNoseWhiteTextures, boyNoseBlackTextures, girlNoseBlackTextures;
	public Device[] devices;
	public Sprite[] balloonIcons;
	public EyesStyle[] boyEyesStyles;
	public EyesStyle[] girlEyesStyles;
	public int[] thiefSpawnPoints;
	public SalePopup salesPopup;
	public Achievement achievementGUI;

	public void Load() {
		foreach(FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			FieldInfo target = typeof(Registry).GetField(field.Name, BindingFlags.Public | BindingFlags.Static);
			object value = field.GetValue(this);
			// Unset references and empty arrays are not held by this loader
			if(target == null || value == null || (value is UnityEngine.Object && (UnityEngine.Object)value == null)
				|| (value is Array && ((Array)value).Length == 0))
				continue;
			target.SetValue(null, value);
		}

		if(devices != null) {
			foreach(Device device in devices)
				device.ParseData();
		}

		StartCoroutine(Loaded());
	}

	// Reports on the next frame, so the loading label shows this loader's message for a frame
	IEnumerator Loaded() {
		yield return null;
		if(OnAssetsLoaded != null)
			OnAssetsLoaded();
	}
}
