using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// The store's controller: the queue at the counter, taps on customers, the sales dialogues'
/// results, the tutorial, and saving or restoring the game.
/// </summary>
public class StoreManager : MonoBehaviour {

	private const string SAVE_FILE = "game.json";

	public static StoreManager instance;

	// Follows Walker's fed-up breakpoints: up to 5 customers managed Easy, up to 10 Medium
	public static CustomerDifficulty difficulty {
		get {
			int managed = instance == null ? 0 : instance.customersManaged;
			return managed <= 5 ? CustomerDifficulty.Easy : managed <= 10 ? CustomerDifficulty.Medium : CustomerDifficulty.Hard;
		}
	}

	public DialogueSystem dialogueSystem;
	public ScoreUIManager scoreUI;
	public StoreLivingObjects storeLivingObjects;
	// Node i of the store graph is child i
	public Transform storeWaypoints;
	// A prefab with startingState Tutor, so its name stays the tutor's
	public CharacterAvatar tutor;
	public TVPopup tvPopup;
	// Shoppers already browsing when a new game starts
	public int prewarmCustomers = 3;

	[HideInInspector] public int customersManaged;
	[HideInInspector] public float playTime;
	[HideInInspector] public bool tutoring;
	[HideInInspector] public bool userCanTapCustomers = true;
	[HideInInspector] public bool sellerIsGoingToAnnoy;

	public int queueLen {
		get { return queue.Count; }
	}

	// Slot i of the counter is queue[i]
	private List<Customer> queue = new List<Customer>();
	private List<Customer> waiting = new List<Customer>();
	// The customer of the running (or last) sales dialogue
	private Customer current;

	private string savePath {
		get { return Registry.SAVE_PATH + SAVE_FILE; }
	}

	void Awake() {
		instance = this;

		Vector3[] nodes = new Vector3[storeWaypoints.childCount];
		for(int i = 0; i < nodes.Length; i++)
			nodes[i] = storeWaypoints.GetChild(i).position;
		Registry.storeWaypoints = nodes;

		storeLivingObjects.OnCustomerSpawned += HandleCustomerSpawned;
	}

	void Start() {
		dialogueSystem.onDialogueCompleted += HandleDialogueCompleted;
		dialogueSystem.onDialogueSuspended += HandleDialogueSuspended;
		dialogueSystem.onCustomerReactionChange += HandleCustomerReactionChange;

		bool saved = Utils.FileExists(savePath);
		if(saved)
			RestoreGame(Json.Deserialize(Utils.ReadAllText(savePath)) as Dictionary<string, object>);

		// A saved game gets the tutorial only when the first one was never done
		tutoring = !Registry.firstTutorialDone || (Registry.showTutorial && !saved);
		if(tutoring) {
			storeLivingObjects.enabled = false;
			StartCoroutine(StartTutorial());
		}
		else if(!saved) {
			storeLivingObjects.Prewarm(prewarmCustomers);
		}
	}

	void Update() {
		playTime += Time.deltaTime;
	}

	void OnDestroy() {
		if(instance == this)
			instance = null;
	}

	#region Queue

	public bool IsCustomerInQueue(Customer customer) {
		return queue.Contains(customer);
	}

	public bool IsCustomerWaitingForQueue(Customer customer) {
		return waiting.Contains(customer);
	}

	public int CustomerQueuePosition(Customer customer) {
		return queue.IndexOf(customer);
	}

	public void GetOutOfQueue(Customer customer) {
		waiting.Remove(customer);

		int position = queue.IndexOf(customer);
		if(position < 0)
			return;

		queue.RemoveAt(position);
		// The first waiting customer takes the freed slot at the end
		if(waiting.Count > 0) {
			queue.Add(waiting[0]);
			waiting.RemoveAt(0);
		}

		// Those behind move up a slot
		for(int i = position; i < queue.Count; i++)
			queue[i].GetComponentInChildren<Walker>().GoThroughTo(WaypointSystem.QUEUE[i]);

		UpdateQueueColliders();
	}

	public void SetQueue(Queue<Customer> savedQueue) {
		queue = new List<Customer>(savedQueue);
		waiting.Clear();

		// Restored queuers already stand on (or near) their slot: they walk straight to it
		for(int i = 0; i < queue.Count; i++)
			queue[i].GetComponentInChildren<Walker>().ForcePath(new Queue<Vector3>(new Vector3[] { Registry.storeWaypoints[WaypointSystem.QUEUE[i]] }));

		UpdateQueueColliders();
	}

	// Only the first in the queue can be tapped
	private void UpdateQueueColliders() {
		for(int i = 0; i < queue.Count; i++)
			FindTappable(queue[i]).GetComponent<Collider>().enabled = i == 0;
	}

	private void HandleEnqueueRequest(Customer customer) {
		if(IsCustomerInQueue(customer) || IsCustomerWaitingForQueue(customer) || customer.GetComponentInChildren<Walker>().exiting)
			return;

		if(queue.Count < WaypointSystem.QUEUE.Length) {
			queue.Add(customer);
			customer.GetComponentInChildren<Walker>().GoThroughTo(WaypointSystem.QUEUE[queue.Count - 1]);
			UpdateQueueColliders();
		}
		else {
			waiting.Add(customer);
		}
	}

	// A customer leaving unserved costs the satisfaction its mood set (Customer.exitDamage)
	private void HandleCustomerLost(Customer customer) {
		GetOutOfQueue(customer);
		if(!customer.served && !scoreUI.gameOver)
			scoreUI.SetHappyness(customer.exitDamage);
	}

	#endregion

	#region Customers and dialogues

	private void HandleCustomerSpawned(Customer customer) {
		if(customer == null)
			return;

		customer.OnEnqueueRequest += HandleEnqueueRequest;
		customer.GetComponentInChildren<Walker>().OnCustomerLost += HandleCustomerLost;
		FindTappable(customer).OnElementClicked += (ClickListener sender) => HandleCustomerTapped(customer);
	}

	// The customer's ClickListener on the "InputControls" layer
	private ClickListener FindTappable(Customer customer) {
		int layer = LayerMask.NameToLayer("InputControls");
		foreach(ClickListener listener in customer.GetComponentsInChildren<ClickListener>()) {
			if(listener.gameObject.layer == layer)
				return listener;
		}
		return null;
	}

	private void HandleCustomerTapped(Customer customer) {
		if(!userCanTapCustomers || dialogueSystem.IsDialogueOnGoing || (tvPopup != null && tvPopup.currState != TVPopup.LumiapediaState.Closed))
			return;

		if(CustomerQueuePosition(customer) == 0) {
			// Also resumes a suspended dialogue
			sellerIsGoingToAnnoy = true;
			if(dialogueSystem.StartDialogue(new CustomerInfo(customer))) {
				current = customer;
				userCanTapCustomers = false;
				CameraPanZoom.allow = false;
			}
			sellerIsGoingToAnnoy = false;
		}
		else if(!IsCustomerInQueue(customer)) {
			// No annoyance during the tutorial
			customer.Ping(tutoring);
		}
	}

	private void HandleDialogueCompleted(DialogueResult result) {
		scoreUI.AddScore(result.score);
		scoreUI.SetHappyness(result.satisfaction);
		customersManaged++;

		current.served = true;
		GetOutOfQueue(current);
		current.GetOutOfStore();

		AllowInput();
	}

	// The customer keeps its slot and can be tapped again to resume
	private void HandleDialogueSuspended() {
		AllowInput();
	}

	private void HandleCustomerReactionChange(CustomerState state) {
		Animator animator = current.GetComponentInChildren<Animator>();
		animator.SetTrigger("mood2Idle");
		switch(state) {
			case CustomerState.Happy:
				animator.Play("happy");
				break;
			case CustomerState.Angry:
			case CustomerState.Unhappy:
				animator.Play("angry");
				break;
			case CustomerState.Normal:
				animator.Play("idle");
				break;
			default:
				animator.Play("discontent");
				break;
		}
	}

	private void AllowInput() {
		userCanTapCustomers = CameraPanZoom.allow = !scoreUI.gameOver;
	}

	#endregion

	#region Tutorial

	private IEnumerator StartTutorial() {
		userCanTapCustomers = false;
		CameraPanZoom.allow = false;

		// DialogueSystem makes the player's portrait 0.15 s after its Start
		yield return new WaitForSeconds(0.5f);

		dialogueSystem.StartingTutorialDialogue(new CustomerInfo(tutor), HandleTutorialStep);
		dialogueSystem.ShowTutorialDialogue(LocalizationService.GetString("tutorialWelcome"));
	}

	private void HandleTutorialStep(DialogueResult result) {
		// The opening message is over: the demo customer comes to the counter
		if(result == null) {
			AllowInput();
			storeLivingObjects.SpawnDemoAvatar().GetComponentInChildren<Customer>().SendMessage("RequestEnqueuement");
			return;
		}

		// The demo sale is over
		HandleDialogueCompleted(result);
		Registry.firstTutorialDone = true;
		StartCoroutine(EndTutorial());
	}

	private IEnumerator EndTutorial() {
		// The dialogue counts as running until its callback returns
		yield return null;

		dialogueSystem.EndingTutorialDialogue();
		tutoring = false;
		storeLivingObjects.enabled = true;
		storeLivingObjects.Prewarm(prewarmCustomers);
	}

	#endregion

	#region Save

	public void SaveGame() {
		if(scoreUI.gameOver)
			return;

		Dictionary<string, object> game = new Dictionary<string, object>();
		game.Add("score", scoreUI.score);
		game.Add("satisfaction", scoreUI.satisfaction);
		game.Add("playTime", playTime);
		game.Add("customersManaged", customersManaged);
		game.Add("counters", new List<object> { ScoreUIManager.happyCount, ScoreUIManager.moreHappyCount, ScoreUIManager.unhappyCount, ScoreUIManager.moreUnhappyCount });
		game.Add("customers", storeLivingObjects.SerializeCustomers());

		Utils.WriteAllText(savePath, Json.Serialize(game));
	}

	public void ClearSavedGame() {
		Utils.DeleteFile(savePath);
	}

	private void RestoreGame(Dictionary<string, object> game) {
		scoreUI.score = Convert.ToInt32(game["score"]);
		scoreUI.satisfaction = Convert.ToInt32(game["satisfaction"]);
		playTime = Convert.ToSingle(game["playTime"]);
		customersManaged = Convert.ToInt32(game["customersManaged"]);

		IList counters = (IList)game["counters"];
		ScoreUIManager.happyCount = Convert.ToInt32(counters[0]);
		ScoreUIManager.moreHappyCount = Convert.ToInt32(counters[1]);
		ScoreUIManager.unhappyCount = Convert.ToInt32(counters[2]);
		ScoreUIManager.moreUnhappyCount = Convert.ToInt32(counters[3]);

		// Also restores the queue (SetQueue)
		storeLivingObjects.DeserializeCustomers((IList)game["customers"]);
	}

	#endregion
}
