// Stand-in for the GameAnalytics SDK: GA.API.Design.NewEvent records and logs design events.
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Events only collect in a list; the SDK sends them to GameAnalytics.
/// </summary>
public class GA {
	public static readonly List<string> events = new List<string>();
	public static readonly GA API = new GA();
	public readonly DesignEvents Design = new DesignEvents();

	public class DesignEvents {
		public void NewEvent(string name) { Record(name); }
		public void NewEvent(string name, float value) { Record(name + " " + value.ToString(CultureInfo.InvariantCulture)); }

		static void Record(string e) {
			events.Add(e);
			UnityEngine.Host.Print("[analytics] " + e);
		}
	}
}
