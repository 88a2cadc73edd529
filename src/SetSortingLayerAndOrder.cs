/*
 * Applies layerName and orderInLayer to the renderer once on load, swallowing any error, then
 * removes itself at once.
 */
using UnityEngine;

[ExecuteInEditMode]

public class SetSortingLayerAndOrder : MonoBehaviour {
	
	public int orderInLayer = 0;
	public string layerName = "Default";
	
	void Awake() {
		
		if (renderer != null) {
			try {
				renderer.sortingLayerName = layerName;
				renderer.sortingOrder = orderInLayer;
			} catch {
				
		        }
		
		}
		
		DestroyImmediate(this);
	}
	
}
