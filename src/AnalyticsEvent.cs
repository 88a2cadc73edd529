// A design event queued by GameAnalyticsManager; value and position are optional.
using UnityEngine;

public struct AnalyticsEvent {
	public string name;
	public float? value;
	public Vector3? position;
}
