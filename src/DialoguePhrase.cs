// A caption page: who speaks and what.
public struct DialoguePhrase {
	public string name;
	public string text;
}
