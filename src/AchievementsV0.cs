// Achievement flags; stored as a uint in the cache and sent to the server as an int.
[System.Flags]
public enum AchievementsV0 : uint {
	None = 0,
	TimeForChanges = 1 << 0,
	TimeToStudy = 1 << 1,
	CounterproductivePing = 1 << 2,
	BRB = 1 << 3,
	NoTimeForQuestions = 1 << 4,
	Investigator = 1 << 5,
	SellsGuru = 1 << 6,
	MadeForEachOther = 1 << 7,
	BetterCanBeDone = 1 << 8,
	DontStopMeNow = 1 << 9,
	KingOfSales = 1 << 10
}
