/*
 * Builds a nine-slice quad in the local XY plane from one texture, so the corners keep a fixed
 * size while the edges and centre stretch to widthHeight. Update runs in edit mode too and
 * compares the inspector fields with cached last values: it pushes sorting layer and order to the
 * renderer when they change and rebuilds the mesh only when border, size or texture change.
 * UpdateMesh gives the renderer a single Sprites/Default material if needed, clamps the inputs and
 * writes a 4x4 vertex grid whose UVs split the texture into thirds.
 */
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Scale9Sprite : MonoBehaviour {
	
	[Range(0.0f,10.0f)]
	public float borderSize = 0.15f;
	
	public Vector2 widthHeight = new Vector2(1,1);

	public Texture2D scale9Texture;

	public string sortingLayer = "Default";
	public int orderInLayer = 0;

	
	
	private Vector2 lastWidthHeight = new Vector2();
	/// <summary>
	/// No finite borderSize equals negative infinity, so the first Update always rebuilds the mesh.
	/// </summary>
	private float lastBorder = float.NegativeInfinity;
	private MeshRenderer _renderer;
	public MeshRenderer renderer {
		get {
			// Fetched lazily and cached; UpdateMesh also reassigns it on each rebuild.
			return this._renderer ?? (this._renderer = (MeshRenderer) GetComponent<Renderer>());
		}
		set { this._renderer = value; }
	}

	private MeshFilter meshFilter;
	
	/// <summary>
	/// A component with no texture at load removes itself, so Update and UpdateMesh never run for
	/// it.
	/// </summary>
	void Awake(){
		if(scale9Texture == null) { 
			Destroy(this);
			return; 
		}
	}
	
	private Texture2D lastTex;
	private string lastSortingLayer;
	/// <summary>
	/// Starting at int.MinValue, and lastSortingLayer at null, makes the first Update push the
	/// inspector values to the renderer.
	/// </summary>
	private int lastOrderInLayer = int.MinValue;

	void Update() {
		if (renderer != null && lastSortingLayer != sortingLayer) {
			renderer.sortingLayerName = lastSortingLayer = sortingLayer;
		}
		if (renderer != null && lastOrderInLayer != orderInLayer) {
			renderer.sortingOrder = lastOrderInLayer = orderInLayer;
		}
		// Swapping the texture also triggers a rebuild, which assigns the new texture to the
		// material.
		if (lastBorder != borderSize || lastWidthHeight != widthHeight || lastTex != scale9Texture) {
			lastBorder = borderSize;
			lastWidthHeight = widthHeight;
			lastTex = scale9Texture;
			UpdateMesh ();
		}
	}
	
	public void UpdateSortingLayer(string layer){
		Debug.Log (layer);
		// Only stores the name; Update applies it to the renderer on the next frame.
		this.sortingLayer = layer;
	}
	
	public void UpdateSortingOrder(int depth){
		this.orderInLayer = depth;
	}
	
	public void IncreaseSortingOrder(int depth){
		// Adds to the current value, e.g. order 2 with depth 3 gives 5, applied on the next
		// Update.
		this.orderInLayer += depth;
	}
	
	void UpdateMesh(){
		
		if(scale9Texture == null) return;

		renderer = (MeshRenderer)GetComponent<Renderer>();
		renderer.receiveShadows = renderer.castShadows = false;
		
		// Materials are replaced only when there isn't exactly one non-null material; otherwise
		// the existing shared material is kept and just its texture is set, which affects every
		// renderer sharing that material.
		if(renderer.sharedMaterials.Length != 1 || renderer.sharedMaterials[0] == null){
			renderer.sharedMaterials = new Material[]{new Material(Shader.Find("Sprites/Default"))};
		}
		
		if(meshFilter == null) meshFilter = GetComponent<MeshFilter>();
		
		renderer.sharedMaterials[0].mainTexture = scale9Texture;
		
		// Absolute values make negative input act as its size; the size is then raised to at least
		// two borders so the middle row and column never turn inside out, e.g. border 0.15 with
		// width 0.2 gives width 0.3 and a zero-width centre.
		borderSize = Mathf.Abs(borderSize);
		widthHeight.x = Mathf.Abs(widthHeight.x);
		widthHeight.y = Mathf.Abs(widthHeight.y);

		widthHeight.x = Mathf.Max(widthHeight.x, 2.0f * borderSize);
		widthHeight.y = Mathf.Max(widthHeight.y, 2.0f * borderSize);
		
		// A mesh is created only once; later rebuilds overwrite that same shared mesh in place.
		if(meshFilter.sharedMesh == null) meshFilter.sharedMesh = new Mesh();
		
		//caculate vertice
		float halfWidth = widthHeight.x * 0.5f, halfHeight = widthHeight.y * 0.5f;
		// Vertices run row by row from top to bottom and left to right, so the index is row * 4 +
		// column; the inner lines sit borderSize in from each edge.
		Vector3[] vertices = {new Vector3(- halfWidth, halfHeight),
							  new Vector3(- halfWidth + borderSize, halfHeight),
							  new Vector3(halfWidth - borderSize, halfHeight),
							  new Vector3(halfWidth, halfHeight),
							  
							  new Vector3(- halfWidth, halfHeight - borderSize),
							  new Vector3(- halfWidth + borderSize, halfHeight - borderSize),
							  new Vector3(halfWidth - borderSize, halfHeight - borderSize),
							  new Vector3(halfWidth, halfHeight - borderSize),
							  
							  new Vector3(- halfWidth, -halfHeight + borderSize),
							  new Vector3(- halfWidth + borderSize, -halfHeight + borderSize),
							  new Vector3(halfWidth - borderSize, -halfHeight + borderSize),
							  new Vector3(halfWidth, -halfHeight + borderSize),
							  
							  new Vector3(- halfWidth, -halfHeight),
							  new Vector3(- halfWidth + borderSize, -halfHeight),
							  new Vector3(halfWidth - borderSize, -halfHeight),
							  new Vector3(halfWidth, -halfHeight)};
		
		//calculate UV
		const float onethird = 1.0f / 3.0f, twothird = 2.0f / 3.0f;
		
		// UVs cut the texture into equal thirds, so the texture's borders must take up a third of
		// each axis. The top row of vertices takes the texture's top (v = 1).
		Vector2[] uv = new Vector2[]{new Vector2(0, 1),
									 new Vector2(onethird, 1),
									 new Vector2(twothird, 1),
									 new Vector2(1, 1),
									 
									 new Vector2(0, twothird),
									 new Vector2(onethird, twothird),
									 new Vector2(twothird, twothird),
									 new Vector2(1, twothird),
									 
									 new Vector2(0, onethird),
									 new Vector2(onethird, onethird),
									 new Vector2(twothird, onethird),
									 new Vector2(1, onethird),
									 
									 new Vector2(0, 0),
									 new Vector2(onethird, 0),
									 new Vector2(twothird, 0),
									 new Vector2(1, 0)};
		
		// Every normal points along +Z.
		Vector3[] normals = new Vector3[vertices.Length];
		
		for(int i = 0; i < normals.Length; i++){
			normals[i] = Vector3.forward;
		}

		// Two triangles per cell across the nine cells, using the row-major indices; e.g. the
		// top-left cell is 0,1,4 and 4,1,5.
		int[] indices = new int[]{0,1,4,4,1,5,
								  1,2,5,5,2,6,
								  6,2,3,6,3,7,
							
			
								 8,4,5,8,5,9,
								 9,5,6,9,6,10,
								 10,6,7,10,7,11,
							
			
								 12,8,9,12,9,13,
								 13,9,10,13,10,14,
								 14,10,11,14,11,15};
		
		// Vertices go in before triangles, since Unity rejects triangles that index vertices the
		// mesh does not have yet.
		meshFilter.sharedMesh.vertices = vertices;
		meshFilter.sharedMesh.normals = normals;
		meshFilter.sharedMesh.uv = uv;
		meshFilter.sharedMesh.triangles = indices;
	}
}
