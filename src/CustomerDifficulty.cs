// How hard a customer is to serve (question and proposal budgets, answer sets).
public enum CustomerDifficulty {
	Easy,
	Medium,
	Hard
}
