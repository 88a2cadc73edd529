/*
 * Fills each public list field from the sentences data by matching field names on Awake, and
 * GetRandom picks one line from a list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The dialogue's sentences (lang/<Language>/sentences: a JSON object, one list per field name).
/// A '|' splits a sentence into caption pages; userDoYouLikeThis gets the device name as {0}.
/// </summary>
public class SentencePool : MonoBehaviour {

	public List<string> userWelcome;
	public List<string> userContinueDialogue;
	public List<string> userNeedHelp;
	public List<string> userPleaseWait;
	public List<string> userDoYouLikeThis;
	public List<string> userLookForAlternative;
	public List<string> userAdvertisement;
	public List<string> customerLookingDevices;
	public List<string> customerLookingForHelp;
	public List<string> customerLookingDevicesAngry;
	public List<string> customerLookingDevicesBored;
	public List<string> customerSorryNoMoreDetails;
	public List<string> customerItIsPerfect;
	public List<string> customerThinkingAbout;
	public List<string> customerFollowYourSuggestion;
	public List<string> customerDoNotLikeThisPhone;
	public List<string> customerEnoughLeaveThisShop;

	void Awake() {
		Dictionary<string, object> data = LocalizationService.LoadData("sentences") as Dictionary<string, object>;
		foreach(FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			// A field with no matching key keeps its value (null unless set elsewhere); keys
			// naming no field are ignored.
			if(data.ContainsKey(field.Name))
				field.SetValue(this, (data[field.Name] as IList).IListToListString());
		}
	}

	public string GetRandom(List<string> list) {
		// A null or empty list yields "..." instead of throwing.
		if(list == null || list.Count == 0)
			return "...";
		// The int Random.Range excludes its upper bound, so indexes run 0 to Count-1.
		return list[Random.Range(0, list.Count)];
	}
}
