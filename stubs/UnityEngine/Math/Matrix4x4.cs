// Stand-in for Unity (UnityEngine): Matrix4x4, a 4x4 transform matrix (column vectors, mRowColumn fields as Unity's).
using System.Runtime.Serialization;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		public float m00, m10, m20, m30;
		public float m01, m11, m21, m31;
		public float m02, m12, m22, m32;
		public float m03, m13, m23, m33;

		/// <summary>
		/// Private here, while Unity's this[row, column] indexer is public. Code outside the struct
		/// must use the mRowColumn fields.
		/// </summary>
		float this[int row, int column]
		{
			get
			{
				switch (row + column * 4)
				{
					case 0: return m00; case 1: return m10; case 2: return m20; case 3: return m30;
					case 4: return m01; case 5: return m11; case 6: return m21; case 7: return m31;
					case 8: return m02; case 9: return m12; case 10: return m22; case 11: return m32;
					case 12: return m03; case 13: return m13; case 14: return m23; case 15: return m33;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (row + column * 4)
				{
					case 0: m00 = value; break; case 1: m10 = value; break; case 2: m20 = value; break; case 3: m30 = value; break;
					case 4: m01 = value; break; case 5: m11 = value; break; case 6: m21 = value; break; case 7: m31 = value; break;
					case 8: m02 = value; break; case 9: m12 = value; break; case 10: m22 = value; break; case 11: m32 = value; break;
					case 12: m03 = value; break; case 13: m13 = value; break; case 14: m23 = value; break; case 15: m33 = value; break;
					default: throw new System.IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		// Translation, then rotation, then scale: a point p maps to pos + q * (s * p).
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 r = q * new Vector3(s.x, 0f, 0f);
			Vector3 u = q * new Vector3(0f, s.y, 0f);
			Vector3 f = q * new Vector3(0f, 0f, s.z);
			Matrix4x4 m = new Matrix4x4();
			m.m00 = r.x; m.m10 = r.y; m.m20 = r.z;
			m.m01 = u.x; m.m11 = u.y; m.m21 = u.z;
			m.m02 = f.x; m.m12 = f.y; m.m22 = f.z;
			m.m03 = pos.x; m.m13 = pos.y; m.m23 = pos.z;
			m.m33 = 1f;
			return m;
		}

		// The inverse by Gauss-Jordan elimination; a singular matrix gives the zero matrix, as Unity.
		[IgnoreDataMember]
		public Matrix4x4 inverse
		{
			get
			{
				double[,] a = new double[4, 8];
				for (int i = 0; i < 4; i++)
				{
					for (int j = 0; j < 4; j++) a[i, j] = this[i, j];
					a[i, 4 + i] = 1.0;
				}
				for (int c = 0; c < 4; c++)
				{
					int pivot = c;
					for (int i = c + 1; i < 4; i++)
						if (System.Math.Abs(a[i, c]) > System.Math.Abs(a[pivot, c])) pivot = i;
					if (System.Math.Abs(a[pivot, c]) < 1e-12) return new Matrix4x4();
					for (int j = 0; j < 8; j++)
					{
						double t = a[c, j]; a[c, j] = a[pivot, j]; a[pivot, j] = t;
					}
					double p = a[c, c];
					for (int j = 0; j < 8; j++) a[c, j] /= p;
					for (int i = 0; i < 4; i++)
					{
						if (i == c || a[i, c] == 0.0) continue;
						double factor = a[i, c];
						for (int j = 0; j < 8; j++) a[i, j] -= factor * a[c, j];
					}
				}
				Matrix4x4 result = new Matrix4x4();
				for (int i = 0; i < 4; i++)
					for (int j = 0; j < 4; j++) result[i, j] = (float)a[i, 4 + j];
				return result;
			}
		}
	}
}
