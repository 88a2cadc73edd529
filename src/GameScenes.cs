using UnityEngine;

/// <summary>
/// The game's levels in Unity's build order and the prefabs it loads by path (Unity keeps these in
/// scene and prefab files; here they are built in code).
/// </summary>
public static class GameScenes {

	static bool registered;

	// Once per process
	public static void Register() {
		if(registered)
			return;
		registered = true;
		Host.RegisterLevel("Loading", LoadingScene.Build);
		Host.RegisterLevel("MainScreen", MainScreenScene.Build);
		Host.RegisterLevel("AvatarCustomization", AvatarCustomizationScene.Build);
		Host.RegisterLevel("Store", StoreScene.Build);
		Host.RegisterResource("runtime-prefab/QuitConfirmPopup", QuitConfirm);
		Host.RegisterResource("runtime-prefab/AV-Custom-Particles", Stars);
	}

	// Its first label is the question (UserDataSync appends a warning outside the main screen)
	static Object QuitConfirm() {
		return UIKit.Prefab("QuitConfirmPopup", UIKit.UI, p => {
			QuitConfirmPopup q = p.AddComponent<QuitConfirmPopup>();
			MainScreenScene.Frame(p.transform, "quitConfirmation");
			UIKit.Button(p.transform, "Yes", new Vector3(-150f, -200f, 0f), q, "Yes", "yes");
			UIKit.Button(p.transform, "No", new Vector3(150f, -200f, 0f), q, "No", "no");
		});
	}

	// The stars shown on a changed avatar part; gone when they end
	static Object Stars() {
		return UIKit.Prefab("AV-Custom-Particles", 0, p => {
			ParticleSystem ps = p.AddComponent<ParticleSystem>();
			ps.loop = false;
			ps.duration = 1f;
			p.AddComponent<ParticleBehaviour>();
		});
	}
}
