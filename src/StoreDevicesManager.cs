/*
 * Sorts device stands by whether the main camera can see them, then fills both groups with devices
 * one by one after short random delays. Only the visible stands are watched afterwards. Every 2.5
 * seconds, if at least three of them lack a device, a happiness penalty is sent that grows with
 * the number missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Random = UnityEngine.Random;

public class StoreDevicesManager : MonoBehaviour
{
	const float UPDATE_INTERVAL = 2.5F;
	const int DAMAGE_TRESHOLD = 3;
	const int DAMAGE_AMOUNT = -10;

	public DeviceStand[] devices;

	List<DeviceStand> storeDevices = new List<DeviceStand>();
	List<DeviceStand> staticDevices = new List<DeviceStand>();

	int devicesCount;

	/// <summary>
	/// Counts visible stands that currently hold a device.
	/// </summary>
	int currentDevicsCount
	{
		get
		{
			int count = 0;
			for (int i = 0; i < storeDevices.Count; i++)
			{
				if (storeDevices[i].devicePresent)
				{
					count++;
				}
			}
			return count;
		}
	}

	void Start()
	{
		Initialize();

		devicesCount = storeDevices.Count;

		StartCoroutine(DevicesAgent());
	}

	public void RemoveOneDevice()
	{
		// Shuffled first so the removed device is random. If none is present, nothing happens.
		storeDevices = storeDevices.OrderBy(d => Random.value).ToList();

		for (int i = 0; i < storeDevices.Count; i++)
		{
			if (storeDevices[i].devicePresent)
			{
				storeDevices[i].RemoveDevice();
				break;
			}
		}
	}

	void Initialize()
	{
		var camera = Camera.main;
		// Without a main camera both lists stay empty, so nothing is stocked and the penalty never
		// fires.
		if (camera == null)
			return;

		foreach (var device in devices)
		{
			if (device == null)
				continue;

			if (Utils.IsWithinVewport(camera.WorldToViewportPoint(device.transform.position)))
				storeDevices.Add(device);
			else
				staticDevices.Add(device);
		}
	}

	IEnumerator DevicesAgent()
	{
		StartCoroutine(SetStaticDevices());

		// Randomizes the stocking order of the visible stands.
		storeDevices.Sort((DeviceStand a, DeviceStand b) => UnityEngine.Random.Range(-1, 2));

		var i = 0;
		while (i < storeDevices.Count)
		{
			yield return new WaitForSeconds(Random.Range(0.5F, 0.1F));
			storeDevices[i].SetDevice();
			i++;
		}

		var loss = 0;

		while (true)
		{
			yield return new WaitForSeconds(UPDATE_INTERVAL);

			// devicesCount is the number of visible stands, so loss counts those without a device.
			loss = devicesCount - currentDevicsCount;
			if (loss >= DAMAGE_TRESHOLD)
			{
				// Example with 10 stands and 5 missing: -10 * (1 + 2/7) * 5 is about -64.3, and
				// the int cast gives -64. Missing exactly 3 always gives -50. Max(1, ...) keeps
				// the divisor positive when there are 3 or fewer stands.
				StoreManager.instance.scoreUI.SetHappyness((int)((DAMAGE_AMOUNT) * (1F + (loss - (float)DAMAGE_TRESHOLD) / Mathf.Max(1F, devicesCount - (float)DAMAGE_TRESHOLD)) * 5));
			}
		}
	}

	IEnumerator SetStaticDevices()
	{
		staticDevices.Sort((DeviceStand a, DeviceStand b) => UnityEngine.Random.Range(-1, 2));

		var i = 0;
		while (i < staticDevices.Count)
		{
			yield return new WaitForSeconds(Random.Range(0.5F, 0.1F));
			staticDevices[i].SetDevice();
			i++;
		}
	}
}
