// The outcome of a sale dialogue, handed to the completion callbacks.
public class DialogueResult {
	public CharacterAvatar customer;
	public int score;
	public int satisfaction;
	public DialogueResultType resultType;
}
