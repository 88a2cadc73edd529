using UnityEngine;

/// <summary>
/// Names a list row after its label ("Propose Aurora 5"), so that one row of a list of copies can be
/// told apart (by typed commands too).
/// </summary>
public class RowName : MonoBehaviour {

	public string prefix;

	void Start() {
		name = prefix + " " + GetComponentInChildren<UILabel>().text;
	}
}
