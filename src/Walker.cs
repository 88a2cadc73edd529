/*
 * Moves a store character along waypoint paths and decides what it does when a path ends. Each
 * frame Update calls Walk, which dequeues the next point into currentTarget, steps toward it,
 * pauses for nearby walkers and fires OnTargetReached at the end, where HandleTargetReached
 * destroys the walker, wanders on or starts queue checks. A patience timer from spawnTime,
 * compared with actualFedUpTime, makes the walker hurry at half the limit and leave through
 * ExitStore at the full limit.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Walker : MonoBehaviour
{
	[HideInInspector]public bool dialoguing = false;
	[HideInInspector]public GameObject stinkDrop;
	// STATIC //
	private const float LIVING_SPACE						= 0.65f;
	/// <summary>
	/// Units per second, multiplied by personalSpeedFactor; thieves use THIEF_SPEED instead.
	/// </summary>
	private const float BASE_SPEED							= 0.85f;
	private const float THIEF_SPEED							= 0.38f;
	/// <summary>
	/// A target closer than this counts as reached; also used to tell whether the walker stands on
	/// an exit node.
	/// </summary>
	public const float DISTANCE_TOLLERANCE					= 0.1f;
	private const float WALK_VELOCITY_TRESHOLD				= 0.05f;
	/// <summary>
	/// Range of delays before wandering on; the maximum also sets the paranoid-mode check interval.
	/// </summary>
	private const float NEW_TARGET_INTERVAL_MIN				= 5f;
	private const float NEW_TARGET_INTERVAL_MAX				= 15f;
	
	// FED UP
	private const float FED_UP_TIME_0						= 240f;
	private const float FED_UP_TIME_6						= 180f;
	private const float FED_UP_TIME_11						= 120f;
	
	// Always
	[Range(0.2f, 5f)]
	public float personalSpeedFactor						= 1f;
	public bool orientToMotion								= true;
	public bool animate										= true;
	
	public bool headTowardsDevices							= true;
	public bool walkAround									= true;
	[HideInInspector]public bool ignoreCollisions			= true;
	
	private Vector3 currentTarget							= Utils.NULL_VECTOR3;
	private Queue<Vector3> waypoints						= null;
	private Customer _customer								= null;
	private Collider _tappable								= null;
	/// <summary>
	/// Set by GoThroughTo; a finished path then starts paranoid mode, and AcquireNewTarget assigns
	/// no wander path.
	/// </summary>
	private bool enqueued									= false;
	
	public event System.Action OnTargetReached				= () => {};
	public event System.Action<Customer> OnCustomerLost		= (Customer c) => {};
	private float spawnTime									= 0f;
	
	/// <summary>
	/// True for one second after being blocked; other walkers skip walkers in this state in their
	/// obstacle check.
	/// </summary>
	private bool waitingBecauseOfObstacle					= false;
	
	private Transform	t									= null;
	
	private Vector3 cacheV3									= new Vector3();
	private List<Collider> cacheCLS							= new List<Collider>();
	
	private Animator animator								= null;
	private int cacheI										= 0;
	
	private CharacterAvatar _avatar							= null;
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Walker"/> is
	/// standing still (not moving).
	/// </summary>
	/// <value><c>true</c> if standing; otherwise, <c>false</c>.</value>
	private bool standing
	{
		get
		{
			// Standing means no queued points and no current target, e.g. after a path finished or
			// was dropped by an obstacle.
			return (waypoints == null || waypoints.Count == 0) && currentTarget.Equals(Utils.NULL_VECTOR3);
		}
	}
	
	private CharacterAvatar avatar
	{
		get
		{
			return _avatar == null ? (_avatar = GetComponentInChildren<CharacterAvatar>()) : _avatar;
		}
	}
	
	private Collider tappable
	{
		get
		{
			// Takes the first child collider on the InputControls layer; if none exists the field
			// stays null and the search repeats on each access.
			if( _tappable == null )
			{
				Collider[] cols									= GetComponentsInChildren<Collider>();
				int controlsLayer								= LayerMask.NameToLayer("InputControls");
				
				foreach( Collider c in cols )
				{
					if( c.gameObject.layer == controlsLayer )
					{
						_tappable								= c;
						break;
					}
				}
			}
			
			return _tappable;
		}
	}
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="Walker"/> is
	/// exiting the store.
	/// </summary>
	/// <value><c>true</c> if exiting; otherwise, <c>false</c>.</value>
	private bool _exiting										= false;
	public bool exiting
	{
		get
		{
			return _exiting;
		}
	}
	
	/// <summary>
	/// Gets the fed up time.
	/// </summary>
	/// <value>The fed up time.</value>
	private float actualFedUpTime
	{
		get
		{
			// Without a StoreManager the limit is 0, so any time since spawnTime counts as fed up.
			if( StoreManager.instance == null )
			{
				return 0f;
			}
			
			// E.g. 7 managed customers: more than 5 but at most 10, so the limit is 180 seconds.
			int customersCount							= StoreManager.instance.customersManaged;
			
			if( customersCount <= 5 ) 
			{
				return FED_UP_TIME_0;
			}
			else if( customersCount <= 10 )
			{
				return FED_UP_TIME_6;
			}
			return FED_UP_TIME_11;
		}	
	}
	
	/// <summary>
	/// Gets a value indicating whether loses interest because he's hurried.
	/// </summary>
	/// <value><c>true</c> if hurried; otherwise, <c>false</c>.</value>
	public bool hasty
	{
		get
		{
			// Hurried after half the limit: with 240 seconds of patience, 120 seconds after
			// spawnTime.
			return Time.time > spawnTime + actualFedUpTime * 0.5f;
		}
	}
	
	private Customer customer
	{
		get
		{
			return _customer == null ? _customer = GetComponentInChildren<Customer>() : _customer;
		}
		set
		{
			_customer 										= value;	
		}
	}
	
	/// <summary>
	/// Awake this instance.
	/// </summary>
	private void Awake()
	{
		t													= transform;
	}
	
	
	/// <summary>
	/// Start this instance.
	/// </summary>
	private void Start()
	{
		OnTargetReached										+= HandleTargetReached;
		spawnTime											= Time.time;
	}
	
	
	/// <summary>
	/// Update this instance.
	/// </summary>
	private void Update()
	{
		// A queued customer at any position other than queueLen-1 has its timer reset every frame,
		// so only that index accumulates waiting time.
		if( customer != null && StoreManager.instance.IsCustomerInQueue(customer) && StoreManager.instance.CustomerQueuePosition(customer) != StoreManager.instance.queueLen-1 )
		{
			ResetSpawnTime();
		}		
		
		Walk();
	}
	
	
	/// <summary>
	/// Lates the update.
	/// </summary>
	private void LateUpdate()
	{
		if( animator != null )
		{
			// Walking animations play at personalSpeedFactor to match the movement speed; every
			// other state runs at normal speed.
			animator.speed										= animator.GetCurrentAnimatorStateInfo(0).IsName("walk") || animator.GetCurrentAnimatorStateInfo(0).IsName("thief_walk") ? personalSpeedFactor : 1f;
		}
	}

	
	/// <summary>
	/// Gos through to waypoint i.
	/// </summary>
	/// <param name="waypoint">Waypoint.</param>
	public void GoThroughTo(int waypoint)
	{
		// Collisions are ignored for this trip, and the path's end starts paranoid mode instead of
		// wandering.
		ignoreCollisions									= true;
		enqueued											= true;
		GoTo(waypoint);
	}
	
	/// <summary>
	/// Gos to.
	/// </summary>
	/// <param name="waypoint">Waypoint.</param>
	public void GoTo(int waypoint)
	{
		if( Registry.storeWaypoints == null || Registry.storeWaypoints.Length == 0 )
		{
			return;
		}
		waypoints											= new Queue<Vector3>(WaypointSystem.FindMeAPath(t.position, waypoint));
	}
	
	/// <summary>
	/// Gos to.
	/// </summary>
	/// <param name="target">Target.</param>
	public void GoTo(Vector3 target)
	{
		if( Registry.storeWaypoints == null || Registry.storeWaypoints.Length == 0 )
		{
			return;
		}
		waypoints											= new Queue<Vector3>(WaypointSystem.FindMeAPath(t.position, target));	
	}
	
	/// <summary>
	/// Gos to from x to y.
	/// </summary>
	/// <param name="from">From.</param>
	/// <param name="to">To.</param>
	public void GoToFrom(int from, int to)
	{
		if( Registry.storeWaypoints == null || Registry.storeWaypoints.Length == 0 )
		{
			return;
		}
		// Unlike the GoTo overloads, the path starts at node from rather than at the walker's
		// position.
		waypoints											= new Queue<Vector3>(WaypointSystem.FindMeAPath(from, to));	
	}
	
	/// <summary>
	/// Forces a specified path.
	/// </summary>
	/// <param name="path">Path.</param>
	public void ForcePath(Queue<Vector3> path)
	{
		// Clearing the target makes the next Walk start on the path's first point at once,
		// dropping any point in progress.
		currentTarget										= Utils.NULL_VECTOR3;
		waypoints											= path;
	}
	
	
	/// <summary>
	/// Enters the store.
	/// </summary>
	public void EnterStore()
	{
		cacheV3												= Registry.storeWaypoints[t.position.z > 0f ? WaypointSystem.EXIT[0] : WaypointSystem.EXIT[1]];
		
		// Points are pushed in reverse because Stack.ToArray lists the last push first: x = 10 at
		// the walker's own z (only when x < 8.3), then x = 10 at the exit's z, then the exit node.
		Stack<Vector3> path									= new Stack<Vector3>();
		path.Push(cacheV3);
		cacheV3.x											= 10f;
		path.Push(cacheV3);
		
		cacheV3												= t.position;
		if( cacheV3.x < 8.3f)
		{
			cacheV3.x										= 10f;
			path.Push(cacheV3);
		}
		
		ForcePath(new Queue<Vector3>(path.ToArray()));		
	}
	
	
	/// <summary>
	/// Exits the store.
	/// </summary>
	public void ExitStore()
	{
		_exiting											= true;
		
		if( StoreManager.instance != null && StoreManager.instance.IsCustomerInQueue(customer) )
		{
			StoreManager.instance.GetOutOfQueue(customer);
		}
		
		Queue<Vector3> path;
		int exitPoint										= t.position.z > 0f ? WaypointSystem.EXIT[0] : WaypointSystem.EXIT[1];
		Collider[] cols										= GetComponentsInChildren<Collider>();
		foreach( Collider c in cols )
		{
			// Tap colliders are switched off so the leaving walker can no longer be tapped.
			if( c.gameObject.layer							== LayerMask.NameToLayer("InputControls") )
			{
				c.enabled										= false;
			}
		}
		
		int nearestPoint									= WaypointSystem.GetNearestNode(t.position);
		
		// Off the queue the path follows the waypoint graph; from a queue node it moves halfway to
		// the exit in x, then to the exit's z, skipping the graph.
		if( System.Array.IndexOf(WaypointSystem.QUEUE, nearestPoint) == -1 )
		{
			path											= new Queue<Vector3>(WaypointSystem.FindMeAPath(nearestPoint, exitPoint));
			cacheV3											= Registry.storeWaypoints[exitPoint];
		}
		else
		{
			path											= new Queue<Vector3>();
			cacheV3											= t.position;
			cacheV3.x										= Mathf.Lerp(cacheV3.x, Registry.storeWaypoints[exitPoint].x, 0.5f);
			path.Enqueue(cacheV3);
			cacheV3.z										= Registry.storeWaypoints[exitPoint].z;
			path.Enqueue(cacheV3);
		}
		
		// Both routes end at x = 10, then z = 5 or -15 by exit, where HandleTargetReached sees
		// _exiting and reports the customer lost.
		cacheV3.x											= 10f;
		path.Enqueue(cacheV3);
		cacheV3.z											= exitPoint == WaypointSystem.EXIT[0] ? 5f : -15f;
		path.Enqueue(cacheV3);
		ForcePath(path);
	}
	
	
	/// <summary>
	/// Resets the internal timer before he leaves.
	/// </summary>
	public void ResetSpawnTime()
	{
		spawnTime											= Time.time;
	}
	
	
	/// <summary>
	/// Starts the paranoid mode.
	/// </summary>
	public void StartParanoidMode()
	{
		ignoreCollisions									= true;
		if( avatar.initialStateCache != CharacterAvatar.StartingState.Burger )
		{
			spawnTime										= Time.time;
			// Checks the seller's attention every 15 s, the first time 15 s from now; Burger
			// avatars skip this. An earlier slot's check is replaced, not added to.
			CancelInvoke("CheckSellerAttention");
			InvokeRepeating("CheckSellerAttention", NEW_TARGET_INTERVAL_MAX, NEW_TARGET_INTERVAL_MAX);
		}
	}
	
	
	/// <summary>
	/// Walk this instance.
	/// </summary>
	private void Walk()
	{
		// The Animator is fetched lazily; the beating and disappearing thief states freeze
		// movement entirely.
		if( animator || (animator = GetComponentInChildren<Animator>()) != null )
		{
			if( animator.GetCurrentAnimatorStateInfo(0).IsName("thief_beat") || animator.GetCurrentAnimatorStateInfo(0).IsName("thief_disappear") )
			{
				return;
			}
		}
		
		if( !_exiting && dialoguing )
		{
			animator.Play(avatar.gender == CharacterAvatar.Gender.Thief ? "thief_idle" : "idle");
			return;
		}
		
		// While blocked the walker stays put, and a walking animation is switched to idle.
		if( waitingBecauseOfObstacle )
		{
			if( animate && animator != null )
			{
				if( animator.GetCurrentAnimatorStateInfo(0).IsName("walk") || animator.GetCurrentAnimatorStateInfo(0).IsName("thief_walk") )
				{
					animator.Play(avatar.gender == CharacterAvatar.Gender.Thief ? "thief_idle" : "idle");
				}
			}
			return;
		}
		
		if( standing )
		{
			if( animate && animator != null )
			{
				if( animator.GetCurrentAnimatorStateInfo(0).IsName("walk") || animator.GetCurrentAnimatorStateInfo(0).IsName("thief_walk") )
				{
					// Only walkers outside the store queue face their first nearby device, with
					// its y flattened so only yaw changes; an exception from the lookup just skips
					// the turn.
					if( headTowardsDevices )
					{
						if( customer == null || StoreManager.instance == null || !StoreManager.instance.IsCustomerInQueue(customer) )
						{
							try
							{
								cacheV3								= avatar.NearDevices()[0];
								cacheV3.y							= t.position.y;
								t.LookAt(cacheV3, Vector3.up);
							}
							catch (System.Exception e)
							{
							}
						}
					}
					animator.Play(avatar.gender == CharacterAvatar.Gender.Thief ? "thief_idle" : "idle");
				}
			}
		}
		else
		{
			// Taking the next point uses up this frame; movement toward it starts next frame.
			if( currentTarget.Equals(Utils.NULL_VECTOR3) )
			{
				currentTarget												= waypoints.Dequeue();
			}
			else
			{
				if(
					!ignoreCollisions &&
					avatar.gender != CharacterAvatar.Gender.Stink &&
					avatar.gender != CharacterAvatar.Gender.Thief
				)
				{
					// A sphere of radius LIVING_SPACE centred that far ahead reaches 1.3 units in
					// front; this GameObject's colliders and already waiting walkers are removed.
					cacheCLS												= new List<Collider>(Physics.OverlapSphere(t.position + t.forward * LIVING_SPACE, LIVING_SPACE, 1<<LayerMask.NameToLayer("Player")));
					cacheCLS.RemoveAll( c => c.gameObject.GetInstanceID() == base.gameObject.GetInstanceID() || c.GetComponent<Walker>().waitingBecauseOfObstacle == true );
					
					// Blocked: the path is dropped, the walker idles one second, and a new target
					// is chosen after 0.25 to 0.75 seconds.
					if( cacheCLS.Count > 0 )
					{
						WaitBecauseOfObstacle();					
						waypoints											= null;
						currentTarget										= Utils.NULL_VECTOR3;
						StartCoroutine( AcquireNewTarget(Random.Range(0.25f, 0.75f)) );
						cacheCLS											= null;
						return;
					}
				}
				
				// With points left the method returns and the next frame dequeues one; only the
				// final point fires OnTargetReached.
				if( Vector3.Distance(t.position, currentTarget) < DISTANCE_TOLLERANCE )
				{
					currentTarget											= Utils.NULL_VECTOR3;
					
					if( waypoints == null || waypoints.Count == 0 )
						OnTargetReached.Invoke();
					else
						return;
				}
				else
				{
					if( animate )
					{
						if( animator || (animator = GetComponentInChildren<Animator>()) != null )
						{
							if( !animator.GetCurrentAnimatorStateInfo(0).IsName("walk") )
							{

								// When a Stink walker starts walking inside x < 9 and z > -9, a
								// drop appears only if the downward ray finds no Stink-tagged
								// collider, so drops do not stack.
								if( avatar.gender == CharacterAvatar.Gender.Stink && stinkDrop != null )
								{
									if( t.position.x < 9f )
									{
										if( t.position.z > -9f )
										{
											RaycastHit[] cols		= Physics.RaycastAll(new Ray(t.position + Vector3.up, Vector3.down), 2f, 1<<LayerMask.NameToLayer("InputControls"));
											
											bool stinkFound			= false;
											for( int i=0; i<cols.Length; ++i )
											{
												stinkFound			|= cols[i].collider.tag == "Stink";
											}
											
											if( !stinkFound )
											{
												Instantiate(stinkDrop, t.position, Quaternion.identity);
											}
										}
									}
								}
								animator.Play(avatar.gender == CharacterAvatar.Gender.Thief ? "thief_walk" : "walk");
							}
						}
					}
					// E.g. 0.85 × factor 2 at 60 fps moves about 0.028 units per frame, well under
					// DISTANCE_TOLLERANCE, so the arrival check catches the target.
					cacheV3													= (currentTarget - t.position).normalized;
					t.position												+= cacheV3 * (avatar != null && avatar.gender == CharacterAvatar.Gender.Thief ? THIEF_SPEED : BASE_SPEED) * personalSpeedFactor * Time.deltaTime;
					
					if( orientToMotion )
					{
						// Zeroing y keeps turns to yaw; the length check avoids LookRotation on a
						// zero vector, and each frame closes a quarter of the remaining turn.
						cacheV3.y											= 0f;
						if( cacheV3.magnitude > 0f )
							t.rotation										= Quaternion.Lerp(t.rotation, Quaternion.LookRotation(cacheV3, Vector3.up), 0.25f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Acquires new target.
	/// </summary>
	/// <returns>An Enumerator interface.</returns>
	/// <param name="delay">Optional delay before targeting.</param>
	private IEnumerator AcquireNewTarget(float delay = 0f)
	{
		// Wait
		yield return new WaitForSeconds(delay);

		while( dialoguing )
		{
			yield return new WaitForEndOfFrame();
		}
		
		if( StoreManager.instance.IsCustomerInQueue(customer) )
		{
			spawnTime								= Time.time;
		}
		// If I'm fed up, leave the store.
		if( Time.time > spawnTime + actualFedUpTime )
		{
			try
			{
				// Fed up: walkers outside the queue stop checking collisions, the catch covers a
				// missing Customer child, and the walker shows a balloon, counts as unhappy and
				// leaves.
				if( !GetComponentInChildren<Customer>().isInQueue )
				{
					ignoreCollisions						= true;
				}
			}
			catch (System.Exception e)
			{
			}
			
			BroadcastMessage("ShowBalloon", new object[]{BalloonType.Talk, BalloonIcon.Uncomfortable}, SendMessageOptions.DontRequireReceiver);
			ScoreUIManager.unhappyCount++;
			ExitStore();
			yield break;
		}
		
		// Hurried customers ask to join the queue instead of wandering.
		if( hasty && customer != null )
		{
			customer.SendMessage("RequestEnqueuement");
			yield break;
		}
		
		// Up to three random pavilions are tried, accepting one with no Player collider within 1
		// unit; if all are taken, tries falls 2, 1, 0 and the search restarts after 0.5 to 1.5
		// seconds.
		int tries = 3;
		do
		{
			cacheI													= (avatar != null && avatar.gender == CharacterAvatar.Gender.Thief) ? WaypointSystem.THIEF_PAVILLIONS[Random.Range(0, WaypointSystem.THIEF_PAVILLIONS.Length)] : WaypointSystem.PAVILLIONS[Random.Range(0, WaypointSystem.PAVILLIONS.Length)];
			if( Physics.OverlapSphere(Registry.storeWaypoints[cacheI], 1f, 1 << LayerMask.NameToLayer("Player")).Length == 0 )
			{
				break;
			}
		}
		while( --tries > 0 );
		
		if( tries <= 0 )
		{
			StartCoroutine( AcquireNewTarget(Random.Range(0.5f, 1.5f)) );
			yield break;
		}
		
		if( enqueued )
		{
			yield break;
		}
		
		waypoints													= new Queue<Vector3>(WaypointSystem.FindMeAPath(t.position, cacheI));
	}
	
	/// <summary>
	/// Finds a new target.
	/// </summary>
	private void FindNewTarget()
	{
		// Wandering waits 5 to 15 seconds; with walkAround off the walker stays where it stopped.
		if( !walkAround )
		{
			return;
		}
		
		StartCoroutine( AcquireNewTarget(Random.Range(NEW_TARGET_INTERVAL_MIN, NEW_TARGET_INTERVAL_MAX)) );
	}
	
	
	/// <summary>
	/// Handles what to do when this Walker reaches his target.
	/// </summary>
	private void HandleTargetReached()
	{
		if( _exiting )
		{
			OnCustomerLost.Invoke(customer == null ? customer = GetComponentInChildren<Customer>() : customer);
			Destroy(gameObject);
			return;
		}
		
		cacheV3		= t.position;
		// Reaching an exit node while collisions are still ignored, as after entering, enables
		// them and picks a pavilion at once; with collisions on nothing happens.
		if( Vector3.Distance(cacheV3, Registry.storeWaypoints[WaypointSystem.EXIT[0]]) < DISTANCE_TOLLERANCE || Vector3.Distance(cacheV3, Registry.storeWaypoints[WaypointSystem.EXIT[1]]) < DISTANCE_TOLLERANCE)
		{
			if( ignoreCollisions )
			{
				ignoreCollisions									= false;
				StartCoroutine( AcquireNewTarget() );
			}
		}
		else if( cacheV3.x > 9.75f && (cacheV3.z < -14.75f || cacheV3.z > 5.75f) )
		{
			// Ending beyond x 9.75 and outside z -14.75 to 5.75 destroys the walker without
			// raising OnCustomerLost.
			Destroy(this.gameObject);
		}
		
		else
		{
			if( enqueued )
			{
				StartParanoidMode();
			}
			else
			{
				FindNewTarget();
			}
		}
	}
	
	/// <summary>
	/// Checks the Seller's attention.
	/// </summary>
	private void CheckSellerAttention()
	{
		// Only the walker at index queueLen-1, unless that index is 0, accumulates patience: past
		// the limit it leaves and stops these checks, past half it shows a hurried balloon; other
		// positions restart the timer.
		int queuePosition										= StoreManager.instance.CustomerQueuePosition(customer);
		
		if( queuePosition != 0 && queuePosition == StoreManager.instance.queueLen-1 )
		{
			if( Time.time > spawnTime + actualFedUpTime )
			{
				ExitStore();
				CancelInvoke("CheckSellerAttention");
			}
			else if( hasty )
			{
				BroadcastMessage("ShowBalloon", new object[]{BalloonType.Think, BalloonIcon.Hurried, 1.5f}, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			spawnTime											= Time.time;
		}
	}
	
	/// <summary>
	/// Waits because of obstacle for 1 second.
	/// </summary>
	private void WaitBecauseOfObstacle()
	{
		// Walk sees the flag and pauses until the Invoke clears it one second later.
		waitingBecauseOfObstacle								= true;
		Invoke("StopWaitingBecauseOfObstacle", 1f);
	}
	
	/// <summary>
	/// Allows Walking again ;)
	/// </summary>
	private void StopWaitingBecauseOfObstacle()
	{
		waitingBecauseOfObstacle								= false;
	}
	
	
}
