// How well the proposed device matched.
public enum DialogueResultType {
	Perfect,
	Good,
	Bad
}
