// Stand-in for Unity's Sprite (engine stand-in): a rectangle of a texture with a size in world units.
namespace UnityEngine {
public class Sprite : Object {
	Texture2D tex;
	Rect r;
	Vector2 pivot;
	float ppu;

	public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) {
		return new Sprite { tex = texture, r = rect, pivot = pivot, ppu = pixelsPerUnit, name = texture != null ? texture.name : "" };
	}
	public Texture2D texture { get { return tex; } }
	public Rect rect { get { return r; } }
	public Bounds bounds {
		get {
			Vector3 size = new Vector3(r.width / ppu, r.height / ppu, 0f);
			return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0f), size);
		}
	}
}
}
