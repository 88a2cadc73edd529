// Indexes Registry.balloonIcons and Balloon.PlaySound's sounds.
public enum BalloonIcon {
	Hurried = 0,
	Annoyed = 1,
	Uncomfortable = 2
}
