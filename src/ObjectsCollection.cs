/*
 * Holds an inspector-assigned array of Unity objects with no behaviour of its own.
 */
using UnityEngine;

public class ObjectsCollection : MonoBehaviour {

	public Object[] elements;

}
