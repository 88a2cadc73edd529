// Stand-in for Unity's TextAsset (engine stand-in): a text or binary file loaded by Resources.
using System.Text;

namespace UnityEngine {
public class TextAsset : Object {
	readonly byte[] data;
	internal TextAsset(byte[] bytes) { data = bytes; }
	public string text { get { return Encoding.UTF8.GetString(data).TrimStart('\uFEFF'); } }
	public byte[] bytes { get { return data; } }
	public override string ToString() { return text; }
}
}
