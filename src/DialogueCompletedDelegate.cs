// Called when a dialogue or a tutorial step ends; the result is null for plain tutor messages.
public delegate void DialogueCompletedDelegate(DialogueResult result);
