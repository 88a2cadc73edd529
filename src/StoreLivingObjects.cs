/*
 * Keeps the store populated with customer avatars, and saves and restores them. Start launches
 * Population, which after each actualSpawnInterval prunes destroyed avatars from instances and
 * spawns one more at a random spawn point, sometimes a thief or stinky character once enough
 * customers are served and play time is long enough. The spawn methods stop at objectsCount
 * avatars, doubled while sales is set, and each spawn raises OnCustomerSpawned. SerializeCustomers
 * writes each avatar's transform, queue slot and avatar data as dictionaries; DeserializeCustomers
 * replaces all current avatars with those records and rebuilds StoreManager's queue from their
 * slots.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class StoreLivingObjects : MonoBehaviour {

	/// <summary>
	/// Seconds between spawns, picked by actualSpawnInterval from the number of customers managed.
	/// </summary>
	private const float SPAWN_INTERVAL_0 = 75f;
	private const float SPAWN_INTERVAL_4 = 60f;
	private const float SPAWN_INTERVAL_7 = 45f;
	private const float SPAWN_INTERVAL_11 = 30f;
	/// <summary>
	/// Keys of each record built by SerializeCustomers and read by DeserializeCustomers.
	/// </summary>
	private const string JSON_POSITION = "position";
	private const string JSON_ROTATION = "rotation";
	private const string JSON_SCALE = "scale";
	private const string JSON_QUEUE = "queue";
	private const string JSON_DATA = "data";
	
	/// <summary>
	/// Doubles the avatar cap while set.
	/// </summary>
	public static bool sales = false;
	
	public CharacterAvatar avatarPrefab;
	public CharacterAvatar stinkyPrefab;
	public CharacterAvatar thiefPrefab;
	public Transform[] spawnPoints;
	public GameObject stinkDrop;
	private GameObject stinkyInstance;
	private GameObject thiefInstance;
	
	public int objectsCount = 5;
	
	/// <summary>
	/// Holds spawned and restored CharacterAvatar instances; its count is what the cap is checked
	/// against.
	/// </summary>
	public List<object> instances = new List<object>();
	
	/// <summary>
	/// Starting with an empty delegate lets it be raised without a null check.
	/// </summary>
	public event Action<Customer> OnCustomerSpawned = delegate {};
	
	private void Awake() {
			
		// The field is static and outlives this instance, so it is reset here.
		sales = false;
	
		}
	
		// Use this for initialization
	private void Start() {
	
			StartCoroutine(Population());
	
		}
	
	/// <summary>
	/// Utilizado para serializar la posición de todos los clientes de la tienda
	/// </summary>
	/// <returns>Un IList de Diccionarios que contienen información particular de cada cliente</returns>
	public IList<Dictionary<string, object>> SerializeCustomers() {
		
		IList<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
		Dictionary<string, object> currentCustomer;
		
		// Entries that aren't avatars, are destroyed (Unity's overloaded null), or have no
		// Customer child are skipped.
		foreach(object o in instances) {
			if(!(o is CharacterAvatar))
				continue;
			
			CharacterAvatar current = (CharacterAvatar)o;
			if(current == null)
				continue;
			
			Customer c = current.GetComponentInChildren<Customer>();
			if(c == null)
				continue;
			
			currentCustomer = new Dictionary<string, object>();
			
			Transform t = current.transform;
			// Transforms are saved as their ToString text and read back with Utils.ToVector3 and
			// Utils.ToQuaternion.
			currentCustomer.Add(JSON_POSITION, t.position.ToString());
			currentCustomer.Add(JSON_ROTATION, t.rotation.ToString());
			currentCustomer.Add(JSON_SCALE, t.localScale.ToString());
			// A slot outside the queue's range is treated as not queued when loading.
			currentCustomer.Add(JSON_QUEUE, StoreManager.instance.CustomerQueuePosition(c));
			currentCustomer.Add(JSON_DATA, current.SerializeAvatar());
			
			result.Add(currentCustomer);	
		}
		
		return result;
	}
	
	/// <summary>
	/// Coloca en escena los clientes guardados previamente
	/// </summary>
	/// <param name="serializedCustomers">colección de clientes a colocar</param>
	public void DeserializeCustomers(IList serializedCustomers) {
		
		// Every current avatar is destroyed first; the catch skips entries that aren't avatars or
		// are already gone.
		instances.ForEach(o => {
			try {
				Destroy((o as CharacterAvatar).gameObject);
			} catch {}
		});
		instances.Clear();
		
		// One slot per position in WaypointSystem.QUEUE, filled from the records' queue values.
		Customer[] order = new Customer[WaypointSystem.QUEUE.Length];
		CharacterAvatar ca;
		Customer currentCustomer;
		IDictionary<string, object> raw;
		Vector3 currentPosition = new Vector3();
		
		for(int i = 0; i < serializedCustomers.Count; i++) {
			
			raw = serializedCustomers[i] as Dictionary<string, object>;
			if(raw == null)
				continue;
			
			// The prefab's startingState is switched to Hybrid only for this Instantiate and then
			// restored, so later spawns from the same prefab are unaffected.
			CharacterAvatar.StartingState prevState = avatarPrefab.startingState;
			avatarPrefab.startingState = CharacterAvatar.StartingState.Hybrid; 
			ca = Instantiate(avatarPrefab, Utils.ToVector3(raw[JSON_POSITION] as string), Utils.ToQuaternion(raw[JSON_ROTATION] as string)) as CharacterAvatar;
			avatarPrefab.startingState = prevState;
			ca.transform.localScale = Utils.ToVector3(raw[JSON_SCALE] as string);
			Walker w = ca.gameObject.AddComponent<Walker>();
			currentCustomer = ca.GetComponentInChildren<Customer>();
			
			// The queue value must be a boxed long, since unboxing it straight to int would throw;
			// e.g. 0 places the customer at the front.
			if((int)(long)raw[JSON_QUEUE] >= 0 && (int)(long)raw[JSON_QUEUE] < order.Length) {
				order[(int)(long)raw[JSON_QUEUE]] = currentCustomer;
				w.walkAround = false;
				w.StartParanoidMode();
			} else {
				currentPosition = ca.transform.position;
				w.walkAround = true;
				// Unqueued avatars with x above 8.3 or z below -8.3 enter the store; others get
				// AcquireNewTarget with 0 when the nearest node is not a pavilion, or a random 2
				// to 4 when it is.
				if(currentPosition.x > 8.3f || currentPosition.z < -8.3f)
					w.EnterStore();
				else if(Array.IndexOf(WaypointSystem.PAVILLIONS, WaypointSystem.GetNearestNode(currentPosition)) == -1)
					w.SendMessage("AcquireNewTarget", 0f, SendMessageOptions.DontRequireReceiver);
				else
					w.SendMessage("AcquireNewTarget", UnityEngine.Random.Range(2, 5), SendMessageOptions.DontRequireReceiver);
			}
			
			
			// Avatar data is applied after placement and walker setup.
			ca.Parse(raw[JSON_DATA] as Dictionary<string, object>);
			ca.DisableBadge();
			
			instances.Add(ca);
			
			OnCustomerSpawned(currentCustomer);
		}
		
		Queue<Customer> clientQueue = new Queue<Customer>();
		// The queue is rebuilt in slot order, skipping empty slots, and only the customer in slot
		// 0 keeps its capsule collider enabled.
		for(int i = 0; i < order.Length; i++) {
			if(order[i] == null)
				continue;
			
			order[i].GetComponentInChildren<CapsuleCollider>().enabled = (i == 0);
			clientQueue.Enqueue(order[i]);
		}
		
		StoreManager.instance.SetQueue(clientQueue);
		
	}
	
	public void SpawnAvatar(Vector3 position) {
		SpawnAvatar(avatarPrefab, position);
	}
	
	/// <summary>
	/// Returns null when there is no prefab or the cap is reached. The avatar is not added to
	/// instances, so it neither counts toward the cap nor gets saved.
	/// </summary>
	public Walker SpawnDemoAvatar() {
		if(avatarPrefab == null || instances.Count >= (sales ? objectsCount * 2 : objectsCount))
			return null;
		
		CharacterAvatar instance = Instantiate(avatarPrefab, Registry.storeWaypoints[WaypointSystem.PAVILLIONS[24]] , Quaternion.identity) as CharacterAvatar;
		instance.startingState = CharacterAvatar.StartingState.Customer;
		instance.headDeviceOnStart = true;
		// Any failure here, such as a missing Balloon, is ignored.
		try {instance.GetComponentInChildren<Balloon>().forbiddenBalloons.Add(0); } catch {}
		Walker w = instance.gameObject.AddComponent<Walker>();
		w.walkAround = false;
		OnCustomerSpawned(instance.GetComponentInChildren<Customer>());
		
		return w;
	}
	
	public void Prewarm(int amount) {
		// indexed is the same array as WaypointSystem.PAVILLIONS, so the random-order sort below
		// reorders it for every later reader, including SpawnDemoAvatar's index 24.
		int[] indexed = WaypointSystem.PAVILLIONS;
		Array.Sort(indexed, (a, b) => UnityEngine.Random.Range(-1, 2)); 
		
		// Spawns up to the smaller of amount and objectsCount, stopping early at the cap; e.g.
		// amount 8 with objectsCount 5 spawns at most 5.
		for(int i = 0; i < Mathf.Min(amount, objectsCount); i++) {
			if(avatarPrefab == null || instances.Count >= (sales ? objectsCount * 2 : objectsCount))
				return;
			
			CharacterAvatar instance = Instantiate(avatarPrefab, Registry.storeWaypoints[indexed[i]] , Quaternion.identity) as CharacterAvatar;
			instance.startingState = CharacterAvatar.StartingState.Customer;
			instance.headDeviceOnStart = true;
			Walker w = instance.gameObject.AddComponent<Walker>();
			w.walkAround = true;
			w.SendMessage("AcquireNewTarget", UnityEngine.Random.Range(2, 5), SendMessageOptions.DontRequireReceiver);
			instances.Add(instance);
			
			OnCustomerSpawned(instance.GetComponentInChildren<Customer>());
		}
	}

	private void SpawnAvatar(int point) {
		
		SpawnAvatar(Registry.storeWaypoints[point]);
		
	}
	
	/// <summary>
	/// Shared by every spawn path: it checks the cap, records stinky and thief instances by gender
	/// so Population can tell whether one is alive, and starts only other avatars as customers.
	/// </summary>
	private void SpawnAvatar(CharacterAvatar prefab, Vector3 position) {
			
		
		if(prefab == null || instances.Count >= (sales ? objectsCount * 2 : objectsCount))
				return;	
		CharacterAvatar instance = Instantiate(prefab, position, Quaternion.identity) as CharacterAvatar;
		if (instance.gender == CharacterAvatar.Gender.Stink) {
				
			stinkyInstance = instance.gameObject; 
		
		}
		else if (instance.gender == CharacterAvatar.Gender.Thief) { 
		
			thiefInstance = instance.gameObject;
			
		}
		
		if (instance.gender != CharacterAvatar.Gender.Stink && instance.gender != CharacterAvatar.Gender.Thief)
			instance.startingState = CharacterAvatar.StartingState.Customer;
		
		instance.headDeviceOnStart = true;
		Walker w = instance.gameObject.AddComponent<Walker>();
		if (instance.gender == CharacterAvatar.Gender.Stink) {
			
			w.stinkDrop = stinkDrop;
		}
		w.walkAround = true;
		
		// Thieves pick a target at once; every other avatar walks into the store.
		if (instance.gender != CharacterAvatar.Gender.Thief)
			w.EnterStore();
		else
			w.SendMessage("AcquireNewTarget", UnityEngine.Random.Range(2, 5), SendMessageOptions.DontRequireReceiver);
		
		instances.Add(instance);
		
		OnCustomerSpawned(instance.GetComponentInChildren<Customer>());
	
		}
	
	private IEnumerator Population() {
			
		// Starts to spawn clients with a delay
		yield return new WaitForSeconds(1);
			
		while (true) {
			
		// While disabled it waits frame by frame, so spawning pauses without ending the coroutine.
		while(!this.enabled)
			yield return new WaitForEndOfFrame();
		
			if(spawnPoints.Length > 0) {
				
				// Destroyed avatars are pruned first, so the cap counts only live ones.
				instances.RemoveAll(o => o == null || o is CharacterAvatar && ((CharacterAvatar)o == null || ((CharacterAvatar)o).gameObject == null));
				int customersManaged = StoreManager.instance.customersManaged;
				
				// Once both thresholds are passed, each tick has a 1 in 15 chance of a special
				// spawn.
				if (customersManaged > Registry.SPECIAL_EVENT_CUSTOMERS && StoreManager.instance.playTime > Registry.SPECIAL_EVENT_INTERVAL && UnityEngine.Random.Range(0, 15) == 0) {
					
					// A coin flip decides which special character is tried first, falling back to
					// the other and then to a regular customer when both are alive.
					int stinkyOrThief = UnityEngine.Random.Range(0, 2);
					if (stinkyOrThief == 0) {
						
						if (thiefInstance == null)
						SpawnAvatar(thiefPrefab, Registry.storeWaypoints[Registry.thiefSpawnPoints[UnityEngine.Random.Range(0, Registry.thiefSpawnPoints.Length)]]);
						else if (stinkyInstance == null)
						SpawnAvatar(stinkyPrefab, spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position);
						else SpawnAvatar(spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position);
						
					}
					else {
						
						if (stinkyInstance == null)
						SpawnAvatar(stinkyPrefab, spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position);
						else if (thiefInstance == null)
						SpawnAvatar(thiefPrefab, Registry.storeWaypoints[Registry.thiefSpawnPoints[UnityEngine.Random.Range(0, Registry.thiefSpawnPoints.Length)]]);
						else SpawnAvatar(spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position);
						
					}
				}
				else if(spawnPoints.Length > 0)
					SpawnAvatar(spawnPoints[UnityEngine.Random.Range(0, spawnPoints.Length)].position);
			}
			
			int actualSMan = StoreManager.instance.customersManaged;
			// The interval is read after every spawn, so it shortens as more customers are
			// managed.
			yield return new WaitForSeconds(actualSpawnInterval);
		}
	}
	
	private float actualSpawnInterval {
		get{
			// Without a StoreManager the interval is zero.
			if(StoreManager.instance == null)
				return 0;
			
			int customerCount = StoreManager.instance.customersManaged;

			// 0 to 3 customers give 75 s, 4 to 6 give 60 s, 7 to 10 give 45 s, and above 10 give
			// 30 s.
			if(customerCount <= 3)
              return SPAWN_INTERVAL_0;
			else if (customerCount <= 6)
			  return SPAWN_INTERVAL_4;
			else if (customerCount <= 10)
			  return SPAWN_INTERVAL_7;
          
			return SPAWN_INTERVAL_11;
          
		}
	}
}
