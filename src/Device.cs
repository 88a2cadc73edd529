using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using MiniJSON;

using System.Text;
using System.Text.RegularExpressions;

public class Device : MonoBehaviour {

	[SerializeField]
	public string modelName;

	public Texture2D deviceImage;
	public Texture2D deviceImageLQ;
	
	[SerializeField]
	public string[] featureKeys;

	[SerializeField]
	public string[] featureValues;

	[SerializeField]
	public IconTypes[] highligths;

    #region UIStrings

    [SerializeField]
    public string promoPoints;
    [SerializeField]
    public string techSpecs;

    #endregion


	//questions and answer
	public List<string> startingHint;	//the text that the queer will tell at first
	//The dictionaries represent each question, the first is the difficulty of the set, and the lists are first the question to which the second inside the list is the answer
	//Ex: the device called "iPhone" has a store dif. that is "easy", it has a dictionary called "easy" which has a question with ID "0", and a second question with ID "1", this dictionary inside "easy" looks like this:
	//{
	//	0,
	//	[
	//		"Is this a question?",
	//		"Yes"
	//	],
	//	1,
	//	[
	//		"Why?",
	//		"One way or another...",
	//		"Never mind",
	//	]
	//	
	//}
	//Also, remember that questions ALWAYS goes FIRST in the list 
	public Dictionary<int, List<string>> questionAnswer_Easy;
	public Dictionary<int, List<string>> questionAnswer_Medium;
	public Dictionary<int, List<string>> questionAnswer_Hard;

	public string description {
		get{
			string toRet = LocalizationService.GetString("deviceName", false) + " " + this.modelName + "\n";
			
			// Each key is paired with the value at the same index, so featureValues must be at
			// least as long as featureKeys or this indexer throws.
			for (int i = 0; i < featureKeys.Length; i++) {
				toRet += "\n" + LocalizationService.GetString(featureKeys[i], false) + ": " + LocalizationService.GetString(featureValues[i], false);
			}
			
			return toRet;
		}
	}
	
	public Dictionary<string, string> features {
		get {
			Dictionary<string, string> fts = new Dictionary<string, string>();
			
			// A duplicate key or a missing value stops the loop, so only the pairs before the
			// first bad entry are returned.
			for (int i = 0; i < featureKeys.Length; i++) {
				try {
					fts.Add(featureKeys[i], featureValues[i]);
				}catch {
					break;
				}

			}
			
			return fts;
		}
	}

	void Awake() {
		// Null arrays become empty ones so description and features can loop without null checks.
		featureKeys = featureKeys ?? new string[0];
		featureValues = featureValues ?? new string[0];
	}

	public void ParseData() {
		try {
			string rawData;
			//Load file based whether the user's currennt language is avaiable
			try {
				// Whitespace is stripped from the model name to form the file name, so a model
				// named "Phone X" loads "PhoneX" from the system language folder.
				rawData = Resources.Load<TextAsset>("lang/" + Application.systemLanguage.ToString() + "/devices/" + Regex.Replace(this.modelName, @"\s", string.Empty)).text;
			}catch {
				//if failed, default language is Italian
				rawData = Resources.Load<TextAsset>("lang/" + SystemLanguage.Italian.ToString() + "/devices/" + Regex.Replace(this.modelName, @"\s", string.Empty)).text;
			}

			//remove comment lines
			rawData = Regex.Replace(rawData, @"//[^\n]*\n", string.Empty);

			Dictionary<string, object> jsonData = Json.Deserialize(rawData) as Dictionary<string, object>;
			// A missing "hint", "easy", "medium" or "hard" key throws and is caught by the outer
			// handler, leaving the earlier fields filled and the later ones unset.
			this.startingHint = (jsonData["hint"] as IList).IListToListString();

			IList difficultySet = (jsonData["easy"] as IList);
			this.questionAnswer_Easy = new Dictionary<int, List<string>>();
			// Question IDs are the array positions in the file, starting at 0.
			for (int i = 0; i < difficultySet.Count; i++) {
				this.questionAnswer_Easy.Add(i, (difficultySet[i] as IList).IListToListString());
			}
			
			difficultySet = (jsonData["medium"] as IList);
			this.questionAnswer_Medium = new Dictionary<int, List<string>>();
			for (int i = 0; i < difficultySet.Count; i++) {
				this.questionAnswer_Medium.Add(i, (difficultySet[i] as IList).IListToListString());
			}
			
			difficultySet = (jsonData["hard"] as IList);
			this.questionAnswer_Hard = new Dictionary<int, List<string>>();
			for (int i = 0; i < difficultySet.Count; i++) {
				this.questionAnswer_Hard.Add(i, (difficultySet[i] as IList).IListToListString());
			}
				
            //specs
            try {
                // "[T]" becomes a space and "[N]" a newline.
                this.promoPoints = (jsonData["promoPoints"] as string).Replace("[T]", " ").Replace("[N]", "\n");
                this.techSpecs = (jsonData["techSpecs"] as string).Replace("[T]", " ").Replace("[N]", "\n");
            } catch (System.Exception e) {
                Debug.LogWarning("Unable to load device's specs for [" + modelName + "]\n" + e.Message);
            }


		} catch (System.Exception e){
			Debug.LogError("Unable to read device data for [" + modelName + "]\n" + e.Message);
		}
	}
	
}
