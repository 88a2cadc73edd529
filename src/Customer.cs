/*
 * Models one store customer that picks a random wanted device and a hashed unique ID at Start,
 * then follows its child Walker around the store. Each Ping either wears down an endurance counter
 * or resets it to 6 (the random draw always fails in tutorial mode), then tries to open a looking
 * dialogue. When that dialogue completes, the endurance value decides whether the customer asks to
 * join the queue, leaves the store, or keeps walking. Queue requests reach listeners through
 * OnEnqueueRequest, and equality and hashing go by Unity instance ID.
 */
using System;

using Random = UnityEngine.Random;

using UnityEngine;

public class Customer : MonoBehaviour
{
	public const int EXIT_DAMAGE_LOW = -20;
	public const int EXIT_DAMAGE_MID = -60;
	public const int EXIT_DAMAGE_HI = -100;

	public event Action<Customer> OnEnqueueRequest = (Customer c) => { };

	public int endurance = 5;
	[HideInInspector]
	public int exitDamage = EXIT_DAMAGE_LOW;
	[HideInInspector]
	public bool served;

	string _uniqueID = string.Empty;

	public CharacterAvatar avatar
	{
		get
		{
			// Looked up once on first access and cached in _avatar.
			return _avatar ?? (_avatar = GetComponentInChildren<CharacterAvatar>());
		}
	}

	public Device wantedDevice
	{
		get
		{
			// The index is drawn in Initialize, so before Start has run this reads entry 0.
			return Registry.devices[_wantedDevice];
		}
	}

	public string uniqueID
	{
		get
		{
			return _uniqueID;
		}
	}

	public bool isInQueue
	{
		get
		{
			try
			{
				// Any exception thrown by these lookups is reported as not being in the queue.
				return StoreManager.instance.IsCustomerInQueue(this) || StoreManager.instance.IsCustomerWaitingForQueue(this);
			}
			catch
			{
				return false;
			}
		}
	}

	bool waitingForQueue;
	Walker walker;
	CharacterAvatar _avatar;

	int _wantedDevice;
	Animator customerAnimator;

	private void Start()
	{
		exitDamage = EXIT_DAMAGE_LOW;

		Initialize();

		walker = GetComponentInChildren<Walker>();
		if (walker != null)
		{
			walker.OnTargetReached += HandleTargetReached;
		}
	}

	public void Ping()
	{
		Ping(false);
	}

	public void Ping(bool tutorial)
	{
		// Outside tutorial mode the counter only drains while waiting for the queue, or otherwise
		// on a 1-in-5 draw.
		if (!tutorial && (waitingForQueue || UnityEngine.Random.Range(0, 5) == 0))
		{
			// Compares the value before the decrement: from 0 the customer drops to -1 quietly,
			// and only the next draining ping, at -1, turns angry.
			if (endurance-- < 0)
			{
				UserDataSync.syncAgent.GrantAchievement(AchievementsV0.CounterproductivePing);

				exitDamage = EXIT_DAMAGE_MID;

				(customerAnimator ?? (customerAnimator = GetComponentInChildren<Animator>()))
					.SetTrigger("mood2Idle");
				customerAnimator.Play("angry");
				BroadcastMessage("ShowBalloon", new object[] { BalloonType.Talk, BalloonIcon.Annoyed }, SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				(customerAnimator ?? (customerAnimator = GetComponentInChildren<Animator>()))
					.SetTrigger("mood2Idle");
				customerAnimator.Play("discontent");
			}
		}
		else
		{
			// Reset counter if the customer is going to be served
			endurance = 6;
		}

		// Input and camera panning stay locked until LookingDialogueCompleted unlocks them.
		if (StoreManager.instance.dialogueSystem.StartingLookingDialogue(new CustomerInfo(this), LookingDialogueCompleted))
		{
			walker.dialoguing = true;

			CameraPanZoom.allow = false;
			StoreManager.instance.userCanTapCustomers = false;
		}
	}

	public void GetOutOfStore()
	{
		if (walker != null)
		{
			walker.ExitStore();
		}
	}

	void Initialize()
	{
		_wantedDevice = UnityEngine.Random.Range(0, Registry.devices.Length);
		_uniqueID = Utils.MD5Hash(Guid.NewGuid().ToString() + Utils.GetTimestamp());
	}

	void HandleTargetReached()
	{
		// Range(-1, 5) returns -1 to 4, so a customer already waiting re-requests with 1-in-6 odds
		// at each target.
		if (waitingForQueue && UnityEngine.Random.Range(-1, 5) == -1)
		{
			RequestEnqueuement();
		}
	}

	void RequestEnqueuement()
	{
		waitingForQueue = true;
		OnEnqueueRequest(this);
	}

	void LookingDialogueCompleted()
	{
		StoreManager.instance.userCanTapCustomers = true;

		walker.dialoguing = false;
		CameraPanZoom.allow = true;

		// 6 or more is only reached through the reset branch in Ping. 0 or below means pings
		// drained it.
		if (endurance >= 6)
		{
			RequestEnqueuement();
		}
		else if (endurance <= 0)
		{
			GetOutOfStore();
		}
	}

	#region Equitability

	public override int GetHashCode()
	{
		return GetInstanceID();
	}

	public override bool Equals(object o)
	{
		if (!(o is Customer))
			return false;

		return Equals((Customer)o);
	}

	public bool Equals(Customer customer)
	{
		return GetInstanceID() == customer.GetInstanceID();
	}

	#endregion
}
