// Stand-in for Unity's Matrix4x4 (engine stand-in math; [row, column], column vectors).
namespace UnityEngine {
public struct Matrix4x4 {
	public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

	// index = row + column * 4
	public float this[int i] {
		get {
			switch (i) {
				case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
				case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
				case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
				case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
				default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
			}
		}
		set {
			switch (i) {
				case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
				case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
				case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
				case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
				default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
			}
		}
	}
	public float this[int row, int column] { get { return this[row + column * 4]; } set { this[row + column * 4] = value; } }

	public static Matrix4x4 zero { get { return new Matrix4x4(); } }
	public static Matrix4x4 identity { get { Matrix4x4 m = new Matrix4x4(); m.m00 = m.m11 = m.m22 = m.m33 = 1f; return m; } }

	public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
		Matrix4x4 m = identity;
		Vector3 cx = q * new Vector3(s.x, 0, 0), cy = q * new Vector3(0, s.y, 0), cz = q * new Vector3(0, 0, s.z);
		for (int r = 0; r < 3; r++) { m[r, 0] = cx[r]; m[r, 1] = cy[r]; m[r, 2] = cz[r]; m[r, 3] = pos[r]; }
		return m;
	}
	// projection looking down -z, as cameras use it
	public static Matrix4x4 Perspective(float fov, float aspect, float near, float far) {
		float f = 1f / Mathf.Tan(fov * Mathf.Deg2Rad / 2f);
		Matrix4x4 m = new Matrix4x4();
		m.m00 = f / aspect; m.m11 = f;
		m.m22 = (far + near) / (near - far); m.m23 = 2f * far * near / (near - far);
		m.m32 = -1f;
		return m;
	}

	public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b) {
		Matrix4x4 m = new Matrix4x4();
		for (int r = 0; r < 4; r++)
			for (int c = 0; c < 4; c++)
				m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
		return m;
	}

	public Vector3 MultiplyPoint(Vector3 p) {
		float w = m30 * p.x + m31 * p.y + m32 * p.z + m33;
		return MultiplyPoint3x4(p) / w;
	}
	public Vector3 MultiplyPoint3x4(Vector3 p) { return MultiplyVector(p) + new Vector3(m03, m13, m23); }
	public Vector3 MultiplyVector(Vector3 v) {
		return new Vector3(m00 * v.x + m01 * v.y + m02 * v.z, m10 * v.x + m11 * v.y + m12 * v.z, m20 * v.x + m21 * v.y + m22 * v.z);
	}

	public Matrix4x4 transpose {
		get { Matrix4x4 m = new Matrix4x4(); for (int i = 0; i < 16; i++) m[i / 4, i % 4] = this[i % 4, i / 4]; return m; }
	}
	// Gauss-Jordan elimination with partial pivoting; zero when singular
	public Matrix4x4 inverse {
		get {
			Matrix4x4 a = this, inv = identity;
			for (int c = 0; c < 4; c++) {
				int p = c;
				for (int r = c + 1; r < 4; r++) if (Mathf.Abs(a[r, c]) > Mathf.Abs(a[p, c])) p = r;
				if (Mathf.Abs(a[p, c]) < 1e-12f) return zero;
				for (int k = 0; k < 4; k++) {
					float t = a[c, k]; a[c, k] = a[p, k]; a[p, k] = t;
					t = inv[c, k]; inv[c, k] = inv[p, k]; inv[p, k] = t;
				}
				float d = a[c, c];
				for (int k = 0; k < 4; k++) { a[c, k] /= d; inv[c, k] /= d; }
				for (int r = 0; r < 4; r++) {
					if (r == c) continue;
					float f = a[r, c];
					for (int k = 0; k < 4; k++) { a[r, k] -= f * a[c, k]; inv[r, k] -= f * inv[c, k]; }
				}
			}
			return inv;
		}
	}
}
}
