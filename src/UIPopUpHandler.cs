/*
 * Lets a popup remove itself. Close destroys the whole game object that holds this component.
 */
using UnityEngine;

public class UIPopUpHandler : MonoBehaviour 
{
	public void Close()
	{
		Destroy(gameObject);
	}
}
