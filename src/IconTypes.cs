// Device highlight icons, in the order the TV legend lists them.
public enum IconTypes {
	None,
	QuadCoreCPU,
	SuperSensitiveTouch,
	BigSizeScreen,
	BatteryPerformance,
	DigitalCompass,
	SophisticatedDesign,
	Lightweight,
	InterchangeableCovers,
	FastInternetConnection,
	APP_MapAndNavigator,
	APP_NokiaMusic,
	APP_Office13,
	WirelessCharging,
	CameraPerformance,
	FrontalCameraPerformance,
	UpdatedSystem
}
