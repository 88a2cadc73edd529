using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The questions the player can ask (lang/<Language>/questions: a JSON list). Question i is
/// answered by entry i of each device's easy/medium/hard lists.
/// </summary>
public class QuestionPool : MonoBehaviour {

	public List<string> questionsList;

	void Awake() {
		questionsList = (LocalizationService.LoadData("questions") as IList).IListToListString();
	}
}
