// The Store scene as the start reaches it (boot, main screen, Play), then the queue's rules.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class StoreTests : GameTest
{
	/// <summary>
	/// Shortcuts to the running store, its dialogue system and the caption text.
	/// </summary>
	internal static StoreManager Store { get { return StoreManager.instance; } }
	internal static DialogueSystem Dialogue { get { return Store.dialogueSystem; } }
	internal static string Caption { get { return Find("Caption").GetComponent<UILabel>().text; } }
	/// <summary>
	/// The saved game is game.json under SAVE_PATH; the exit and game over tests check whether it
	/// exists.
	/// </summary>
	static string SaveFile { get { return Registry.SAVE_PATH + "game.json"; } }

	// A player's earlier run left a saved avatar and the tutorial settings; Play opens the store
	internal static StoreManager OpenStore(bool tutorialDone = true)
	{
		// The avatars folder is made first, since WriteAllText does not create folders.
		Directory.CreateDirectory(Registry.SAVE_PATH + "avatars");
		File.WriteAllText(Registry.SAVE_PATH + "avatars/default.json", "{\"gender\": \"Female\", \"username\": \"Bea\"}");
		// Passing false leaves the first tutorial undone, so the store opens tutoring.
		Registry.firstTutorialDone = tutorialDone;
		Registry.showTutorial = false;
		BootToMainScreen();
		return Play();
	}

	static StoreManager Play()
	{
		Click("UI Root/PlayButton");
		// Allows up to 10 s for the Store scene to load.
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "Store", 10f));
		Host.RunSeconds(0.5f);	// the player's portrait is made 0.15 s in
		return Store;
	}

	/// <summary>
	/// Every root with a Customer component, in the order the host lists roots.
	/// </summary>
	internal static Customer[] Customers() { return Host.Roots().Select(g => g.GetComponent<Customer>()).Where(c => c != null).ToArray(); }
	/// <summary>
	/// Taps go to the customer's child named Tappable.
	/// </summary>
	internal static void Tap(Customer c) { Host.Click(c.transform.Find("Tappable").gameObject); }
	/// <summary>
	/// SendMessage calls RequestEnqueuement by name.
	/// </summary>
	internal static void Enqueue(Customer c) { c.SendMessage("RequestEnqueuement"); }
	/// <summary>
	/// Being within 0.1 of a waypoint counts as standing on that node.
	/// </summary>
	internal static bool At(Component c, int node) { return Vector3.Distance(c.transform.position, Registry.storeWaypoints[node]) < 0.1f; }
	/// <summary>
	/// Waits up to 60 s of game time, failing with the customer's name and the node.
	/// </summary>
	internal static void WalkTo(Component c, int node) { Assert.True(Host.RunUntil(() => At(c, node), 60f), c.name + " not at " + node); }
	static bool Idle(Component c) { return c.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("idle"); }
	static float Alpha(string name) { return Find(name).GetComponent<UIWidget>().alpha; }
	static GameObject TV(string path) { return Find("UI Root/TVPopup/" + path); }

	// Clicks through captions until done (a click anywhere completes a typing caption, the next moves on)
	internal static void Talk(Func<bool> done, float max = 60f)
	{
		// Clicks only while not done, then lets 0.2 s pass; on timeout the message shows the
		// caption and every log line containing "rror", catching both Error and error.
		Assert.True(Host.RunUntil(() => { if (!done()) { Host.MouseClick(0); Host.RunSeconds(0.2f); } return done(); }, max),
			"dialogue stuck at " + Caption + string.Join("\n", Host.log.Where(l => l.Contains("rror"))));
	}
	/// <summary>
	/// Fully shown action buttons mean the dialogue waits for a choice.
	/// </summary>
	internal static void Choose(string button) { Talk(() => Alpha("ActionButtons") == 1f); Click(button); }
	/// <summary>
	/// A fully shown scroll view means its rows are ready for a click.
	/// </summary>
	internal static void Pick(string row) { Talk(() => Alpha("ScrollView") == 1f); Click(row); }
	/// <summary>
	/// Question rows are named "Ask " plus the pool's entry at that index.
	/// </summary>
	internal static string Question(int i) { return "Ask " + Dialogue.GetComponent<QuestionPool>().questionsList[i]; }

	[Fact]
	public void ShoppersSpawnUnderTheCapFasterWithCustomersManaged()
	{
		StoreLivingObjects living = OpenStore().storeLivingObjects;
		Assert.Equal(3, living.instances.Count);	// prewarmed at pavilions
		// Each prewarmed shopper stands on one of the pavilion nodes.
		Assert.All(Customers(), c => Assert.Contains(WaypointSystem.PAVILLIONS, n => At(c, n)));
		Store.customersManaged = 11;	// the next wait is 30 s, not 75
		// One second in, one more shopper has come.
		Host.RunSeconds(1f);
		Assert.Equal(4, living.instances.Count);
		Assert.Contains(Customers(), c => c.transform.position.x > 8.3f);	// at a spawn point outside
		Host.RunSeconds(30f);
		// One more after the 30 s wait, then none, five being the limit.
		Assert.Equal(5, living.instances.Count);
		Host.RunSeconds(30f);
		Assert.Equal(5, living.instances.Count);	// the cap
		StoreLivingObjects.sales = true;
		// With sales on, a sixth arrives after the next wait.
		Host.RunSeconds(31f);
		Assert.Equal(6, living.instances.Count);	// doubled in sales
	}

	[Fact]
	public void ShopperEntersThroughTheDoorsToAStandAndStinkyDrops()
	{
		StoreLivingObjects living = OpenStore().storeLivingObjects;
		int[][] graph = WaypointSystem.ADJACENCY_LISTS;
		// Every edge of the waypoint graph joins two points exactly 1 unit apart.
		for (int a = 0; a < graph.Length; a++)
			Assert.All(graph[a], b => Assert.Equal(1f, Vector3.Distance(Registry.storeWaypoints[a], Registry.storeWaypoints[b]), 3));
		// Spawning is turned off so the only shopper is the one made here.
		living.enabled = false;
		foreach (Customer x in Customers())
			UnityEngine.Object.Destroy(x.gameObject);	// a clear floor: prewarmed shoppers stand on their pavilions
		living.SpawnAvatar(living.spawnPoints[0].position);
		// The new shopper is the last root holding a Customer.
		Customer c = Customers().Last();
		Transform door = Find("Props/Doors/DoorNorth").transform;
		WalkTo(c, WaypointSystem.EXIT[0]);
		Host.RunFrames(10);
		// At the first exit node the north door has slid past z 2 within ten frames.
		Assert.True(door.localPosition.z > 2f, "door still closed");
		Assert.True(Host.RunUntil(() => Idle(c) && WaypointSystem.PAVILLIONS.Any(n => At(c, n)), 30f));
		Assert.NotEmpty(c.avatar.NearDevices());	// a stand beside it
		int stand = WaypointSystem.PAVILLIONS.First(n => At(c, n));
		// A path from the shopper's own stand to that stand holds only that stand's point.
		Assert.All(WaypointSystem.FindMeAPath(c.transform.position, stand), p => Assert.Equal(Registry.storeWaypoints[stand], p));	// already there
		Host.RunSeconds(5f);
		// Five seconds after the shopper settles the door is back under z 0.6.
		Assert.True(door.localPosition.z < 0.6f, "door still open");
		living.objectsCount = 10;
		// Calls the non-public SpawnAvatar(CharacterAvatar, Vector3) overload by reflection to
		// bring the stinky prefab in at spawn point 0.
		typeof(StoreLivingObjects).GetMethod("SpawnAvatar", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CharacterAvatar), typeof(Vector3) }, null)
			.Invoke(living, new object[] { living.stinkyPrefab, living.spawnPoints[0].position });
		Assert.True(Host.RunUntil(() => GameObject.FindWithTag("Stink") != null, 20f));
		// The stink lands at x under 9, inside the store rather than at the spawn point outside.
		Assert.True(GameObject.FindWithTag("Stink").transform.position.x < 9f);	// dropped inside
	}

	[Fact]
	public void TappedShopperTalksThenQueuesAndOthersLookAround()
	{
		OpenStore();
		Customer c = Customers()[0];
		// One ping in five annoys instead (Customer.Ping); the next tap tries again
		for (int i = 0; i < 5 && Store.CustomerQueuePosition(c) < 0; i++)
		{
			// The loop ends as soon as the customer holds a queue slot, after at most five taps.
			Tap(c);
			Assert.True(Dialogue.IsDialogueOnGoing);
			// Customer taps are blocked while the dialogue runs and allowed again after it.
			Assert.False(Store.userCanTapCustomers);
			Talk(() => !Dialogue.IsDialogueOnGoing);
			Assert.True(Store.userCanTapCustomers);
		}
		Assert.Equal(0, Store.CustomerQueuePosition(c));
		WalkTo(c, WaypointSystem.QUEUE[0]);
		Balloon balloon = c.GetComponentInChildren<Balloon>();
		// Setting icon to 2 puts Registry.balloonIcons[2] on the balloon's canvas.
		balloon.icon = 2;
		Assert.Equal(Registry.balloonIcons[2], balloon.iconCanvas.sprite);
		string[] looks = { "look_around", "look_devices", "look_devices_alt" };
		// Within 40 s some customer plays one of the three look states.
		Assert.True(Host.RunUntil(() => Customers().Any(x => looks.Any(l => x.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName(l))), 40f));
	}

	[Fact]
	public void QueuedShopperIsServedThroughTheWholeDialogue()
	{
		OpenStore();
		Customer c = Customers()[0];
		Enqueue(c);
		WalkTo(c, WaypointSystem.QUEUE[0]);
		Tap(c);
		AnimatedText text = Find("Caption").GetComponent<AnimatedText>();
		// Waits until the caption is being typed and is longer than 12 characters, so the click
		// lands mid-line.
		Assert.True(Host.RunUntil(() => text.IsAnimating() && Caption.Length > 12));
		string typing = Caption;
		Host.MouseClick(0);
		// One click stops the typing and shows the rest of the line at once.
		Assert.False(text.IsAnimating());
		Assert.True(Caption.Length > typing.Length);
		Choose("QuestionButton");
		Talk(() => Alpha("ScrollView") == 1f);
		// Back from the question list returns to the action buttons without asking.
		Click("UI Root/DialogueController/ScrollView/BackButton");
		Choose("WaitButton");
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Assert.Equal(0, Store.CustomerQueuePosition(c));	// suspended, keeps its slot
		Tap(c);
		Choose("ProposalButton");
		Pick("Propose " + c.wantedDevice.modelName);
		Talk(() => !Dialogue.IsDialogueOnGoing);
		// The right device proposed with no question asked gives score 100, satisfaction 100, one
		// customer managed and one happier count.
		Assert.Equal((100, 100, 1, 1), (Store.scoreUI.score, Store.scoreUI.satisfaction, Store.customersManaged, ScoreUIManager.moreHappyCount));
		var got = AchievementsV0.BRB | AchievementsV0.NoTimeForQuestions | AchievementsV0.SellsGuru | AchievementsV0.MadeForEachOther;
		// Masking with the four flags checks that each was set, whatever other achievements hold.
		Assert.Equal(got, UserDataSync.syncAgent.achievementsV0 & got);
		Assert.Equal(0, Store.queueLen);
		// Served, the customer leaves the queue and walks out.
		Assert.True(c.GetComponent<Walker>().exiting);
	}

	[Fact]
	public void TutorialServesTheDemoInItsFixedOrderThenPlayStarts()
	{
		OpenStore(false);
		Assert.True(Store.tutoring);
		Click("UI Root/PauseButton");
		// The pause button opens no popup while the tutorial runs.
		Assert.Null(Host.Find("PausePopup(Clone)"));	// no pause while tutoring
		Talk(() => Store.userCanTapCustomers);	// the tutor's welcome
		// Only the demo customer exists and no shopper has spawned.
		Customer demo = Customers().Single();
		Assert.Empty(Store.storeLivingObjects.instances);
		WalkTo(demo, WaypointSystem.QUEUE[0]);
		Tap(demo);
		Talk(() => Alpha("ActionButtons") == 1f);
		// At first only the question button is enabled.
		Assert.Equal(new[] { true, false, false }, new[] { "QuestionButton", "ProposalButton", "WaitButton" }.Select(b => Find(b).GetComponent<UIButton>().isEnabled));
		Click("QuestionButton");
		Pick(Question(1));	// only the first question is taken
		Pick(Question(0));
		Choose("WaitButton");
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Tap(demo);
		Choose("ProposalButton");
		Device other = Registry.devices.First(d => d != demo.wantedDevice);
		Pick("Propose " + other.modelName);	// refused
		Pick("Propose " + demo.wantedDevice.modelName);
		// The tutorial ends after the right proposal, marking the first tutorial done.
		Talk(() => !Store.tutoring);
		Assert.True(Registry.firstTutorialDone);
		Assert.Equal(94, Store.scoreUI.score);	// one question of three, first proposal
		Host.RunFrames(2);
		Assert.Equal(4, Store.storeLivingObjects.instances.Count);	// three prewarmed, the first comes in
		Customer next = Customers().First(c => !c.GetComponent<Walker>().exiting);
		Enqueue(next);
		WalkTo(next, WaypointSystem.QUEUE[0]);
		Tap(next);
		Choose("Propose " + next.wantedDevice.modelName);	// a row the list left hidden takes no click
		Assert.True(Logged("[input] click ignored: Propose " + next.wantedDevice.modelName));
		// The score stays 94 and the action buttons stay shown.
		Assert.Equal((94, 1f), (Store.scoreUI.score, Alpha("ActionButtons")));
	}

	[Fact]
	public void ExitSavesTheGameAndTheNextStoreRestoresItsQueue()
	{
		OpenStore();
		Customer[] cs = Customers();
		// The three prewarmed shoppers fill the three slots, and the one added after them waits
		// for a slot.
		foreach (Customer c in cs)
			Enqueue(c);
		Store.storeLivingObjects.SpawnAvatar(Store.storeLivingObjects.spawnPoints[1].position);
		Enqueue(Customers().Last());
		Assert.Equal(3, Store.queueLen);
		Assert.True(Store.IsCustomerWaitingForQueue(Customers().Last()));
		foreach (Customer c in cs)
			WalkTo(c, WaypointSystem.QUEUE[Store.CustomerQueuePosition(c)]);
		Store.scoreUI.AddScore(40);
		// Happiness -30 from 100 leaves satisfaction 70, as restored below.
		Store.scoreUI.SetHappyness(-30);
		Store.customersManaged = 6;
		float played = Store.playTime;
		int count = Customers().Length;
		string[] names = cs.Select(c => c.name).ToArray();
		// Pause, exit, then confirm with Yes.
		Click("UI Root/PauseButton");
		Click("UI Root/PausePopup(Clone)/ExitButton");
		Click("UI Root/YesNoDialog(Clone)/Yes");
		Assert.True(Host.RunUntil(() => Application.loadedLevelName == "MainScreen", 10f));
		Assert.True(File.Exists(SaveFile));
		// Leaving by the pause menu also sends this analytics event.
		Assert.True(Logged("[analytics] UI:PauseMenu:BackToMenu"));
		Host.RunSeconds(1f);
		Play();
		Assert.Equal((40, 70, 6), (Store.scoreUI.score, Store.scoreUI.satisfaction, Store.customersManaged));
		// Play time continues from the saved value.
		Assert.True(Store.playTime > played);
		Assert.Equal(count, Customers().Length);
		Customer[] queue = Enumerable.Range(0, 3).Select(i => Customers().Single(c => Store.CustomerQueuePosition(c) == i)).ToArray();
		Assert.Equal(names, queue.Select(c => c.name));	// in their slots again
		Host.RunSeconds(5f);
		Assert.True(Enumerable.Range(0, 3).All(i => At(queue[i], WaypointSystem.QUEUE[i])), "restored queue left the counter");
		// Only the front customer's collider is on, as only the first in the queue can be tapped.
		Assert.Equal(new[] { true, false, false }, queue.Select(c => c.GetComponentInChildren<CapsuleCollider>().enabled));
	}

	[Fact]
	public void EmptyStandsCostSatisfactionUntilRestockedAndNoneLeftClosesTheGame()
	{
		// ResetScore makes the best score 0, so 70 becomes the new best below.
		Registry.ResetScore();
		int games = Registry.totalGames;
		OpenStore();
		StoreDevicesManager manager = Find("StoreDevices").GetComponent<StoreDevicesManager>();
		DeviceStand[] stands = manager.devices;
		Assert.True(Host.RunUntil(() => stands.All(s => s.devicePresent), 10f));
		// Three removals 1.1 s apart leave three stands empty.
		for (int i = 0; i < 3; i++) { manager.RemoveOneDevice(); Host.RunSeconds(1.1f); }
		Assert.Equal(3, stands.Count(s => !s.devicePresent));
		Assert.True(Host.RunUntil(() => Store.scoreUI.satisfaction == 50, 3f));	// 3 of the 11 in view missing: -50 every 2.5 s
		DeviceStand empty = stands.First(s => !s.devicePresent);
		// Clicking an empty stand plays the enthusiastic balloon sound and restocks it within 5 s.
		Host.Click(empty.gameObject);
		Assert.True(Logged("[audio] sfx_baloon_enthusiastic"));
		Host.RunSeconds(5f);
		Assert.True(empty.devicePresent);
		// Restocking does not give back lost satisfaction.
		Assert.Equal(50, Store.scoreUI.satisfaction);
		Store.scoreUI.AddScore(70);
		// The game is saved before it ends, so the end must delete that file.
		Store.SaveGame();
		manager.RemoveOneDevice();
		Assert.True(Host.RunUntil(() => Store.scoreUI.gameOver, 5f));	// satisfaction 0 closes the game
		Assert.True(Find("UI Root/GameOverScreen").activeSelf);
		// Both the game over score and the best score read 70.
		Assert.Equal(("70", "70"), (Find("UI Root/GameOverScreen/gameOverScore").GetComponent<UILabel>().text, Find("UI Root/GameOverScreen/mainScreenBestScore").GetComponent<UILabel>().text));
		Assert.Equal((70, games + 1), (Registry.bestScore, Registry.totalGames));
		Assert.False(File.Exists(SaveFile));
		// After game over no customer can be tapped.
		Assert.False(Store.userCanTapCustomers);
		Click("UI Root/GameOverScreen/NewGameButton");
		// A new game opens with score 0 and not over.
		Assert.True(Host.RunUntil(() => Store != null && Store.scoreUI.score == 0 && !Store.scoreUI.gameOver, 10f));
	}

	[Fact]
	public void ThreeStandsInViewAllEmptyCostTheThresholdDamage()
	{
		OpenStore();
		StoreDevicesManager manager = Find("StoreDevices").GetComponent<StoreDevicesManager>();
		// The first three stands inside the camera's viewport.
		DeviceStand[] stands = manager.devices.Where(s => Utils.IsWithinVewport(Camera.main.WorldToViewportPoint(s.transform.position))).Take(3).ToArray();
		Assert.True(Host.RunUntil(() => stands.All(s => s.devicePresent), 10f));
		// A new manager that knows only those three takes over, so all stands it counts are in
		// view.
		UnityEngine.Object.Destroy(manager);
		new GameObject("ThreeStands").AddComponent<StoreDevicesManager>().devices = stands;
		Host.RunSeconds(1f);
		foreach (DeviceStand s in stands)
			s.RemoveDevice();
		Assert.True(Host.RunUntil(() => Store.scoreUI.satisfaction == 50, 4f));	// all three of three missing: -50
	}

	[Fact]
	public void CustomersHintAndAnswerFromTheirDevicesData()
	{
		OpenStore();
		Customer c = Customers()[0];
		Device d = c.wantedDevice;
		// The description carries a price line built from featureValues[3], and features maps
		// featurePrice to that same value.
		Assert.Contains("\n" + LocalizationService.GetString("featurePrice") + ": " + d.featureValues[3], d.description);
		Assert.Equal(d.featureValues[3], d.features["featurePrice"]);
		Enqueue(c);
		Store.customersManaged = 6;	// Medium answers
		Tap(c);
		// Waits for a caption holding the first part, before any '|', of one of the starting
		// hints.
		Talk(() => d.startingHint.Any(h => Caption.Contains(h.Split('|')[0])));
		Choose("QuestionButton");
		Pick(Question(2));
		string answer = d.questionAnswer_Medium[2][0];
		Assert.Contains("\"" + answer + "\"", Resources.Load<TextAsset>("lang/Italian/devices/" + d.modelName.Replace(" ", "")).text);	// none in English
		Talk(() => Caption.Contains(answer));
	}

	[Fact]
	public void TVListsTheDevicesAndShowsTheirPagesUntilClosed()
	{
		OpenStore();
		Customer c = Customers()[0];
		Tap(c);
		Click("TV");	// not during a dialogue
		Assert.Equal(TVPopup.LumiapediaState.Closed, Store.tvPopup.currState);
		Talk(() => !Dialogue.IsDialogueOnGoing);
		Click("TV");
		Assert.Equal(TVPopup.LumiapediaState.DeviceList, Store.tvPopup.currState);
		// Camera pan and zoom are off while the list is shown.
		Assert.False(CameraPanZoom.allow);
		Tap(Customers()[1]);
		Assert.False(Dialogue.IsDialogueOnGoing);	// the store is blocked
		Host.RunSeconds(0.5f);
		Transform grid = TV("DeviceListPanel/DeviceGrid").transform;
		Assert.Equal(Vector3.one, TV("DeviceListPanel").transform.localScale);
		// The legend holds 16 entries.
		Assert.Equal(16, TV("DeviceListPanel/LegendGrid").transform.childCount);
		// The grid holds one entry per device, in Registry order.
		Assert.Equal(Registry.devices.Select(d => "Study " + d.modelName), grid.Cast<Transform>().Select(t => t.name));
		// Each entry shows one Icon sprite per highlight of its device.
		Assert.All(Registry.devices, d => Assert.Equal(d.highligths.Length, Find("Study " + d.modelName).GetComponentsInChildren<UISprite>().Count(s => s.name == "Icon")));
		Device dev = Registry.devices[2];
		// Entries use the low-quality device image.
		Assert.Equal(dev.deviceImageLQ, Find("Study " + dev.modelName).GetComponentInChildren<UITexture>().mainTexture);
		Click("Study " + dev.modelName);
		Assert.Equal(TVPopup.LumiapediaState.LumiaDex, Store.tvPopup.currState);
		// Opening a device page sets the TimeToStudy achievement.
		Assert.True((UserDataSync.syncAgent.achievementsV0 & AchievementsV0.TimeToStudy) != 0);
		Assert.Equal((dev.modelName, dev.promoPoints, dev.techSpecs), (TV("DeviceDexPanel/Pages/0Info/Name").GetComponent<UILabel>().text,
			TV("DeviceDexPanel/Pages/0Info/Description/Text").GetComponent<UILabel>().text, TV("DeviceDexPanel/Pages/1Specs/SpecsGrid/Text").GetComponent<UILabel>().text));
		// ShowDeviceDex switches the shown device directly, without the list.
		Store.tvPopup.ShowDeviceDex(Registry.devices[1]);
		Assert.Equal(Registry.devices[1].modelName, TV("DeviceDexPanel/Pages/0Info/Name").GetComponent<UILabel>().text);
		Transform pages = TV("DeviceDexPanel/Pages").transform;
		Func<string, bool> on = b => TV("DeviceDexPanel/" + b).GetComponent<UIButton>().isEnabled;
		Func<int, bool> toggle = i => TV("DeviceDexPanel/" + i + "Toggle").GetComponent<UIToggle>().value;
		// The first page sits at x 0 with Prev off, Next on and the first toggle set.
		Assert.Equal((0f, false, true, true), (pages.localPosition.x, on("PrevButton"), on("NextButton"), toggle(0)));
		Click("UI Root/TVPopup/DeviceDexPanel/NextButton");
		// Pages are 1000 wide; the second is the last, so Next turns off.
		Assert.Equal((-1000f, true, false, true), (pages.localPosition.x, on("PrevButton"), on("NextButton"), toggle(1)));
		Click("UI Root/TVPopup/DeviceDexPanel/0Toggle");
		Assert.Equal((0f, false, true), (pages.localPosition.x, toggle(1), toggle(0)));
		Host.Drag(pages.gameObject, new Vector2(-700f, 0f));	// settles on the nearer page
		Assert.Equal((false, true), (on("NextButton"), toggle(1)));
		Click("UI Root/TVPopup/DeviceDexPanel/PrevButton");
		Assert.True(toggle(0));
		Click("UI Root/TVPopup/CloseButton");
		Click("UI Root/TVPopup/DeviceDexPanel/PrevButton");	// hidden with the TV: ignored
		Click("UI Root/TVPopup/DeviceDexPanel/BackButton");
		Assert.True(Logged("[input] click ignored: PrevButton") && Logged("[input] click ignored: BackButton"));
		Assert.Equal(TVPopup.LumiapediaState.Closed, Store.tvPopup.currState);
		Assert.True(CameraPanZoom.allow);
		// Closing empties the device grid.
		Assert.Equal(0, grid.childCount);
	}

	[Fact]
	public void PauseFreezesTimeAndItsMenuContinuesOpensSettingsOrEndsTheGame()
	{
		OpenStore();
		const string P = "UI Root/PausePopup(Clone)/";
		Click("UI Root/PauseButton");
		Assert.Equal(0f, Time.timeScale);
		float t = Time.time, played = Store.playTime;
		Host.RunSeconds(2f);
		// Two seconds of host time with timeScale 0 move neither Time.time nor playTime.
		Assert.Equal((t, played), (Time.time, Store.playTime));
		Click(P + "SettingsButton");
		// The obscuration's alpha is 1/255, almost clear yet present.
		Assert.Equal(1f / 255f, Find("UI Root/SettingsPopup(Clone)/Obscuration").GetComponent<UIButton>().defaultColor.a, 4);
		Click("UI Root/SettingsPopup(Clone)/CloseButton");
		Click(P + "ContinueButton");
		Assert.Equal(1f, Time.timeScale);
		Assert.Null(Host.Find("PausePopup(Clone)"));
		Click("UI Root/PauseButton");
		Click(P + "NewButton");
		Assert.Equal(LocalizationService.GetString("yesNoDiscardGame"), Find("UI Root/YesNoDialog(Clone)/Title").GetComponent<UILabel>().text);
		Click("UI Root/YesNoDialog(Clone)/No");
		// Answering No leaves the game running.
		Assert.False(Store.scoreUI.gameOver);
		Click(P + "NewButton");
		Click("UI Root/YesNoDialog(Clone)/Yes");
		Assert.True(Store.scoreUI.gameOver);
		Assert.True(Find("UI Root/GameOverScreen").activeSelf);
		// Ending the game puts timeScale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void AThiefWalksFromItsSpawnPointToAnotherThiefStand()
	{
		StoreLivingObjects living = OpenStore().storeLivingObjects;
		int spawn = Registry.thiefSpawnPoints[0];
		typeof(StoreLivingObjects).GetMethod("SpawnAvatar", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(CharacterAvatar), typeof(Vector3) }, null)
			.Invoke(living, new object[] { living.thiefPrefab, Registry.storeWaypoints[spawn] });	// as Population spawns one
		Customer thief = Customers().Single(c => c.GetComponent<CharacterAvatar>().gender == CharacterAvatar.Gender.Thief);
		// The thief must start its walk animation within 10 s.
		Assert.True(Host.RunUntil(() => thief.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("thief_walk"), 10f), "the thief never set off");
		// It then reaches a thief stand other than the one it spawned on.
		Assert.True(Host.RunUntil(() => WaypointSystem.THIEF_PAVILLIONS.Any(n => n != spawn && At(thief, n)), 120f), "the thief reached no other thief stand");
	}

	[Fact]
	public void SalePopupShowsOnceTurnsItsSunAndClosesOnALateClick()
	{
		OpenStore();
		SalePopupMgr.instance.Show(1);
		SalePopupMgr.instance.Show(2);
		SalePopup popup = Find("UI Root").GetComponentsInChildren<SalePopup>().Single();
		// Two Show calls leave one popup yet play the sale sound twice; the popup shows the second
		// call's device.
		Assert.Equal(2, Host.log.Count(l => l.StartsWith("[audio] sfx_sales")));
		Assert.Equal(Registry.devices[1].deviceImage, popup.lumiaModelUIT.mainTexture);
		// A click within the first 3 s does not close the popup.
		Host.MouseClick(0);
		Host.RunSeconds(3f);
		Assert.Equal(Vector3.one, popup.lumiaModelUIT.transform.localScale);	// grown from zero
		Assert.True(popup != null, "closed before 3 s");
		// 30 degrees a second for 3 s gives 90, inside 85 to 95.
		Assert.InRange(popup.jappoSun.transform.eulerAngles.z, 85f, 95f);	// 30 degrees a second
		Host.MouseClick(0);
		// A click after 3 s closes it.
		Assert.True(popup == null);
		SalePopupMgr.instance.Show(0);
		// A right click closes a popup too.
		Host.MouseClick(1);
		Assert.Empty(Find("UI Root").GetComponentsInChildren<SalePopup>());
	}

	[Fact]
	public void QueueHasThreeSlotsMovesUpAndOnlyTheLastSlotAges()
	{
		OpenStore();
		Store.customersManaged = 11;	// fed up after 120 s
		StoreLivingObjects living = Store.storeLivingObjects;
		living.SpawnAvatar(living.spawnPoints[0].position);
		// Spawning is turned off after the extra shopper, so exactly four customers take part.
		living.enabled = false;
		Customer[] cs = Customers().Take(4).ToArray();
		foreach (Customer c in cs)
			Enqueue(c);
		// Only three slots exist: the fourth gets -1 and waits.
		Assert.Equal(new[] { 0, 1, 2, -1 }, cs.Select(Store.CustomerQueuePosition));
		Assert.True(Store.IsCustomerWaitingForQueue(cs[3]));
		// A tap on the second in line starts no dialogue.
		Tap(cs[1]);	// only the first can be tapped
		Assert.False(Dialogue.IsDialogueOnGoing);
		cs[0].GetOutOfStore();
		// Sending the front out moves the others up and lets the waiting one in.
		Assert.Equal(new[] { 0, 1, 2 }, cs.Skip(1).Select(Store.CustomerQueuePosition));
		WalkTo(cs[3], WaypointSystem.QUEUE[2]);
		Assert.True(Host.RunUntil(() => cs[0] == null, 30f));
		// A customer leaving unserved costs 20, 100 to 80.
		Assert.Equal(80, Store.scoreUI.satisfaction);	// left unserved
		// Only the last slot ages, so the last customer is the one that shows the hurried cloud.
		Assert.True(Host.RunUntil(() => cs[3].GetComponentInChildren<Balloon>().cloud.enabled, 90f));	// hurried
		Assert.True(Logged("[audio] sfx_client_hasty"));
		Assert.True(Host.RunUntil(() => cs[3].GetComponent<Walker>().exiting, 90f));
		// The two ahead keep slots 0 and 1 while the last one exits.
		Assert.Equal(new[] { 0, 1 }, cs.Skip(1).Take(2).Select(Store.CustomerQueuePosition));
		Assert.True(Host.RunUntil(() => cs[3] == null, 30f));
		// Its leaving costs another 20.
		Assert.Equal(60, Store.scoreUI.satisfaction);
	}

	[Fact]
	public void StorePropsSlidePunchBounceAndShowTheDownloadedAd()
	{
		// A local backend on a free port; the redirect is set only while the store opens, then
		// cleared for later tests.
		int port = FreePort();
		using (GameBackend.Backend.Start(port))
		{
			Environment.SetEnvironmentVariable("GAME_WWW_REDIRECT", "http://127.0.0.1:" + port + "/");
			try { OpenStore(); }
			finally { Environment.SetEnvironmentVariable("GAME_WWW_REDIRECT", null); }
			Renderer slide = Find("Props/Monitor").GetComponent<Renderer>();
			// The monitor starts at offset (0, 0.5).
			Assert.Equal(new Vector2(0f, 0.5f), slide.material.mainTextureOffset);
			Host.RunSeconds(5f);	// a change every 4 s, sliding for 1 s
			// After 5 s the change made at 4 s has finished its 1 s slide to (0.5, 0.5).
			Assert.Equal(new Vector2(0.5f, 0.5f), slide.material.mainTextureOffset);

			Transform pad = Find("Props/Xbox/Pad0").transform;
			float y = pad.position.y;
			Click("Props/Xbox");
			Assert.True(Logged("[audio] sfx_xbox_achieve"));
			Host.RunSeconds(0.3f);
			// Shortly after the click the pad has moved.
			Assert.NotEqual(y, pad.position.y);	// punched
			Host.RunSeconds(2.5f);
			// About 2.8 s after the click it is back in place.
			Assert.Equal(y, pad.position.y, 3);
			Find("Props/Xbox").GetComponent<Xbox>().punch = false;
			Click("Props/Xbox");
			Host.RunSeconds(2.5f);
			Click("Props/Xbox");	// the shake alone ends too
			// With punch off a click still plays the sound, and after the shake ends a third click
			// plays it again: three sounds in all.
			Assert.Equal(3, Host.log.Count(l => l.Contains("[audio] sfx_xbox_achieve")));

			Click("Props/Speaker");
			// The click starts the speaker's bounce state at once.
			Assert.True(Find("Props/Speaker").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("bluetooth_speaaker_bounce"));
			Host.RunSeconds(0.3f);
			Assert.True(Logged("[audio] sfx_tunz_02"));

			Renderer ad = Find("Props/AdPanel").GetComponent<Renderer>();
			// Waits in real time, not game time, for the downloaded 64-wide texture to appear on
			// the panel.
			Assert.True(Host.RunUntil(() => ad.material.mainTexture != null && ad.material.mainTexture.width == 64, 10f, wallClock: true));
		}
	}
}
