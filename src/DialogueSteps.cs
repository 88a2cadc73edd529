// One queued dialogue step and its parameters.
using UnityEngine;

public struct DialogueSteps {
	public DialogueState state;
	public bool waitUntilCompleted;
	public float delay;
	public GameObject gameObjectParameter;
	public DialoguePhrase phraseParameter;
	public CustomerState customerParameter;
}
