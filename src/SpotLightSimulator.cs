/*
 * Draws a ring mesh in front of a camera whose hole follows a point easing toward target, to
 * imitate a spotlight. Update moves the tracked point by followSpeed and calls CalculateMesh only
 * when that point, aperture or point count changed. CalculateMesh builds a ring whose outer radius
 * covers the camera's view just beyond the near plane and whose inner radius is aperture times
 * that. It then parents the object to the camera and places it at the target's clamped viewport
 * position.
 */
using UnityEngine;

/// <summary>
/// Colocar en la lámpara a la que se le quiera simular el efecto de una luz focal
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(MeshRenderer))]
[RequireComponent(typeof(MeshFilter))]
public class SpotLightSimulator : MonoBehaviour {
	
	/// <summary>
	/// Depth factor on the near plane, so the ring sits just beyond it and is not clipped.
	/// </summary>
	private const float MARGIN = 1.05f;
	/// <summary>
	/// The outer radius is 1.5 times the view diagonal at that depth, enough to cover the screen
	/// even with the centre at a corner.
	/// </summary>
	private const float RADIUS_OVERFLOW = 1.5f;
	
	public Camera cameraBinding;
	
	public Transform target;
	
	[Range(0.0f,1.0f)]
	public float followSpeed = 0.5f;
	
	[Range(0.0f,1.0f)]
	public float aperture = 1;
	
	[Range(4,64)]
	public int circumferencePoints = 12;
	
	public bool useAdaptiveCircumferencePoints;
	
	int adaptiveCircumferencePoints;
	
	private Vector3 targetSpot = Vector3.zero;
	
	private Vector3[] outerCircumference;
	private Vector3[] innerCircumference;
	
	/// <summary>
	/// Starting below any valid aperture or point count forces the first Update to build the mesh.
	/// </summary>
	private float lastAperture = -1;
	private float lastResolution = -1;
	
	private Transform t;
	
	/// <summary>
	/// Componente que se encarga de calcular la malla
	/// </summary>
	private MeshFilter meshFilter;

	private void Awake() {
		if(cameraBinding == null)
			cameraBinding = Camera.main;
		
		t = this.transform;
		meshFilter = GetComponent<MeshFilter>();
		
		((MeshRenderer)renderer).material = new Material(Shader.Find("Unlit/Masked Colored"));
	}
	
	private Vector3 cacheV3 = new Vector3();

	private void Update() {
		
		// Each frame the spot covers followSpeed of the remaining gap, e.g. 0.5 halves it, and
		// rebuilds continue until the step becomes exactly zero; with no target it drifts to the
		// world origin.
		cacheV3 = Vector3.Lerp(targetSpot, target == null ? Vector3.zero : target.position, followSpeed);
		
		if(aperture == lastAperture && (cacheV3 - targetSpot) == Vector3.zero && circumferencePoints == lastResolution)
			return;
		
		targetSpot = cacheV3;
		
		lastAperture = aperture;
		
		lastResolution = circumferencePoints;
		
		CalculateMesh();
	}
	
	void CalculateMesh() {
		
		// With no camera to place against, the mesh is dropped instead of built.
		if(!this.enabled || cameraBinding == null) {
			meshFilter.mesh = null;
			System.GC.Collect();
			return;
		}
		
		// With adaptive points, a smaller aperture uses fewer points, e.g. 12 points at aperture
		// 0.5 gives Lerp(6, 12, 0.5) = 9.
		adaptiveCircumferencePoints = 
			useAdaptiveCircumferencePoints? (int)Mathf.Lerp(circumferencePoints / 2, circumferencePoints, aperture) : circumferencePoints;
		
		// Distance between the view's bottom-left and top-right corners at the ring's depth,
		// scaled by RADIUS_OVERFLOW.
		float scale = 
			Vector3.Distance(cameraBinding.ViewportToWorldPoint(new Vector3(0, 0, cameraBinding.nearClipPlane * MARGIN)), cameraBinding.ViewportToWorldPoint(new Vector3(1, 1, cameraBinding.nearClipPlane * MARGIN))) * RADIUS_OVERFLOW;
		
		// 2 vertexes(inner and outer circunferences) x number of circumference points
		Vector3[] vertexes = new Vector3[adaptiveCircumferencePoints * 2];
		
		//1 quad x 2 triangles x 3 vertexes x circumference points
		int[] indices = new int[vertexes.Length * 3];
		
		// All UVs are zero, so every vertex samples the same texel.
		Vector2[] uv = new Vector2[vertexes.Length];
		for(int i = 0; i < uv.Length; i++)
			uv[i] = Vector2.zero;
		
		Vector3[] normals = new Vector3[vertexes.Length];
		for(int i = 0; i < normals.Length; i++)
			normals[i] = Vector3.back;
		
		// Angle between spokes, e.g. 12 points gives 30 degrees.
		float step = 2.0f * Mathf.PI / adaptiveCircumferencePoints;
		float angle = 0f;
		Vector3 cache = new Vector3(1,1,0);
		int indice = 0;
		int triangleStart = 0;
		for(int i = 0; i < adaptiveCircumferencePoints; i++) {
			
			indice = i * 2;
			
			angle = step * i;
			cache.x = Mathf.Cos(angle);
			cache.y = Mathf.Sin(angle);
			
			// Even indices hold outer points and odd indices inner points, so aperture 0 collapses
			// the hole to the centre.
			vertexes[indice] = cache * scale;
			
			vertexes[indice + 1] = cache * scale * aperture;
			
			if(i == 0)
				continue;
			
			// Quad i joins spokes i - 1 and i; e.g. i = 1 writes triangles 3,0,1 and 3,2,0.
			triangleStart = (i - 1) * 6;
			
			
			indices[triangleStart] = indice + 1;
			indices[triangleStart + 1] = indice - 2;
			indices[triangleStart + 2] = indice - 1;
			indices[triangleStart + 3] = indice + 1;
			indices[triangleStart + 4] = indice;
			indices[triangleStart + 5] = indice - 2;
			
			
			
			// The last spoke also closes the ring back to spoke 0 in the final six slots, e.g. 12
			// points fill slots 66 to 71 of 72.
			if(i < adaptiveCircumferencePoints - 1)
				continue;
			
			indices[triangleStart + 6] = 1;
			indices[triangleStart + 7] = indice;
			indices[triangleStart + 8] = indice + 1;
			indices[triangleStart + 9] = 1;
			indices[triangleStart + 10] = 0;
			indices[triangleStart + 11] = indice;
			
		
		}
		
		// Clearing first drops the old triangles, so a smaller vertex count can be assigned
		// without them pointing past its end.
		meshFilter.mesh.Clear();
		
		meshFilter.mesh.vertices = vertexes;
		meshFilter.mesh.normals = normals;
		meshFilter.mesh.uv = uv;
		meshFilter.mesh.triangles = indices;
		
		// The target goes to viewport space and is clamped to 0..1, so an off-screen target keeps
		// the hole on the screen edge before it returns to world space at the ring's depth.
		cacheV3 = cameraBinding.WorldToViewportPoint(targetSpot);
		
		cacheV3.x = Mathf.Clamp01(cacheV3.x);
		cacheV3.y = Mathf.Clamp01(cacheV3.y);
		cacheV3.z = cameraBinding.nearClipPlane * MARGIN;
		
		cacheV3 = cameraBinding.ViewportToWorldPoint(cacheV3);
		
		// Zero local rotation under the camera keeps the ring's plane parallel to the camera's
		// near plane.
		t.parent = cameraBinding.transform;
		t.position = cacheV3;
		t.localEulerAngles = Vector3.zero;
	}
}
