using UnityEngine;

/// <summary>
/// One question button of the dialogue list; reports clicks to the DialogueSystem.
/// </summary>
public class QuestionHolderController : MonoBehaviour {

	private string question;
	private bool enabledForTutorial = true;
	private float minWidthReference = 1000;
	private float maxWidthReference = 1850;

	public void SetReference(string q) {
		question = q;
	}

	// Looks disabled; the tutorial refuses it
	public void SetDisabled() {
		UIButton uiButton = GetComponent<UIButton>();
		uiButton.defaultColor = uiButton.disabledColor;
		uiButton.hover = uiButton.disabledColor;
		uiButton.pressed = uiButton.disabledColor;
		enabledForTutorial = false;
	}

	public void Resize(float width) {
		GetComponent<UIWidget>().width = Mathf.CeilToInt(Mathf.Clamp(width, minWidthReference, maxWidthReference));
	}

	public void OnClick() {
		GameObject.Find("DialogueController").GetComponent<DialogueSystem>().OnQuestionSelected(question, enabledForTutorial);
	}
}
