// Stand-in for Unity's Texture and Texture2D (engine stand-in; keeps PNG bytes, no pixels).
namespace UnityEngine {
public class Texture : Object {
	internal int w, h;
	public int width { get { return w; } set { w = value; } }
	public int height { get { return h; } set { h = value; } }
	public int anisoLevel;
	public float mipMapBias;
}

public class Texture2D : Texture {
	byte[] png;
	public Texture2D(int width, int height) { w = width; h = height; }

	// keeps the bytes; the size comes from the PNG header (IHDR)
	public bool LoadImage(byte[] data) {
		if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return false;
		png = (byte[])data.Clone();
		w = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
		h = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
		return true;
	}
	public byte[] EncodeToPNG() { return png == null ? new byte[0] : (byte[])png.Clone(); }
	public void Apply() {}
}
}
