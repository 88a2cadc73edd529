/*
 * Forwards every OnGUI call to the sibling Reporter's OnGUIDraw, found in Awake.
 */
using UnityEngine;

public class ReporterGUI : MonoBehaviour
{
	private Reporter reporter;
	
	private void Awake()
	{
		reporter = gameObject.GetComponent<Reporter>();
	}
	
	
	private void OnGUI()
	{
		reporter.OnGUIDraw();
	}
}
