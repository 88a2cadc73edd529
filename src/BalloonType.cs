// The balloon shape above a customer's head.
public enum BalloonType {
	Talk,
	Think
}
