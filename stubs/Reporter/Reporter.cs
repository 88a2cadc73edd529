// Stand-in for the in-game log viewer: collects Debug log lines; OnGUIDraw prints the new ones.
using System.Collections.Generic;
using UnityEngine;

public class Reporter : MonoBehaviour {
	const string Prefix = "[reporter] ";
	readonly List<string> lines = new List<string>();
	int shown;

	void Awake() { Host.Logged += Collect; }
	void OnDestroy() { Host.Logged -= Collect; }

	// only Debug output ([log]/[warning]/[error]), so its own lines never come back
	void Collect(string line) {
		if (line.StartsWith("[log] ") || line.StartsWith("[warning] ") || line.StartsWith("[error] ")) lines.Add(line);
	}

	public void OnGUIDraw() {
		while (shown < lines.Count) Host.Print(Prefix + lines[shown++]);
	}
}
