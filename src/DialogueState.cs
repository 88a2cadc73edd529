// One step kind of the dialogue queue. OpenBar must stay first: a default step opens the bar.
public enum DialogueState {
	OpenBar,
	CloseBar,
	OpenCaption,
	CloseCaption,
	EnterPortrait,
	ExitPortrait,
	WriteText,
	SelectAction,
	SelectQuestion,
	SelectDevice,
	Send_Complete,
	Send_Suspend,
	Send_React,
	EndLookingDialogue,
	EndTutorialDialogueStep,
	EndTutorialWithScore
}
