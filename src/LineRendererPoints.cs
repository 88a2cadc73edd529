/*
 * Each frame, in edit mode too, sizes the attached LineRenderer to the points array and places
 * each vertex at the world position of its transform, in order.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(LineRenderer))]
public class LineRendererPoints : MonoBehaviour {

	public Transform[] points;
	
	void Update() {
		UpdatePoints();
	}

	public void UpdatePoints() {
		LineRenderer r = GetComponent<LineRenderer>();
		
		r.SetVertexCount(points.Length);
		
		for (int i = 0; i < points.Length; i++) {
			r.SetPosition(i, points[i].position);
		}
		
	}

}
