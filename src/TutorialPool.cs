using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// The tutor's name and texts (lang/<Language>/tutorial: a JSON object, one text per field name).
/// tutorialBeforeDeviceSelect gets the target device's name as {0}.
/// </summary>
public class TutorialPool : MonoBehaviour {

	public string tutorialStoreManagerName;
	public string tutorialBeforeClientHint;
	public string tutorialBeforeActionSelect;
	public string tutorialBeforeQuestionSelect;
	public string tutorialBeforeWaitSelect;
	public string tutorialBeforeDeviceSelect;
	public string tutorialConclusion;

	void Awake() {
		Dictionary<string, object> data = LocalizationService.LoadData("tutorial") as Dictionary<string, object>;
		foreach(FieldInfo field in GetType().GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)) {
			if(data.ContainsKey(field.Name))
				field.SetValue(this, data[field.Name] as string);
		}
	}
}
