// How a customer feels; DialogueSystem picks the looking sentence and the reaction from it.
public enum CustomerState {
	Normal,
	Happy,
	Angry,
	Bored,
	Perplexed,
	Unhappy
}
