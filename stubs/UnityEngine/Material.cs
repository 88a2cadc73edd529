// Stand-in for Unity's Material and Shader (engine stand-in; named properties, no rendering).
using System.Collections.Generic;

namespace UnityEngine {
public class Material : Object {
	public Shader shader;
	readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
	readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
	readonly Dictionary<string, float> floats = new Dictionary<string, float>();
	readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

	public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : ""; }
	public Material(Material source) {
		shader = source.shader; name = source.name;
		colors = new Dictionary<string, Color>(source.colors);
		textures = new Dictionary<string, Texture>(source.textures);
		floats = new Dictionary<string, float>(source.floats);
		offsets = new Dictionary<string, Vector2>(source.offsets);
	}

	public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
	public Texture mainTexture { get { Texture t; return textures.TryGetValue("_MainTex", out t) ? t : null; } set { textures["_MainTex"] = value; } }
	public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

	public void SetColor(string property, Color value) { colors[property] = value; }
	public Color GetColor(string property) { Color c; return colors.TryGetValue(property, out c) ? c : Color.white; }
	public void SetFloat(string property, float value) { floats[property] = value; }
	public float GetFloat(string property) { float f; return floats.TryGetValue(property, out f) ? f : 0f; }
	public void SetTextureOffset(string property, Vector2 value) { offsets[property] = value; }
	public Vector2 GetTextureOffset(string property) { Vector2 v; return offsets.TryGetValue(property, out v) ? v : Vector2.zero; }
}

public class Shader : Object {
	static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();
	public static Shader Find(string name) {
		Shader s;
		// Any name gives a shader here, created and cached on first request, while Unity's
		// Shader.Find returns null for a shader it cannot find.
		if (!known.TryGetValue(name, out s)) known[name] = s = new Shader { name = name };
		return s;
	}
}
}
