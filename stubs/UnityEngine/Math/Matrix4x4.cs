// Stand-in for UnityEngine.Matrix4x4 (Unity engine replacement): column-major 4x4 matrix, fields mRowColumn, OpenGL-style projection.
using System;
using System.Globalization;

namespace UnityEngine
{
	/// <summary>
	/// This stub has only part of Unity's Matrix4x4. Unity also offers GetColumn, SetRow,
	/// SetColumn, MultiplyPoint, transpose, determinant, Translate, Rotate, Ortho, LookAt, and the
	/// ==, != and Equals members. None of these exist here, so comparing two matrices with == will
	/// not build against this stub.
	/// </summary>
	public struct Matrix4x4
	{
		// Declared column by column, like Unity's; m12 is row 1, column 2.
		public float m00;
		public float m10;
		public float m20;
		public float m30;
		public float m01;
		public float m11;
		public float m21;
		public float m31;
		public float m02;
		public float m12;
		public float m22;
		public float m32;
		public float m03;
		public float m13;
		public float m23;
		public float m33;

		public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
		{
			m00 = column0.x; m10 = column0.y; m20 = column0.z; m30 = column0.w;
			m01 = column1.x; m11 = column1.y; m21 = column1.z; m31 = column1.w;
			m02 = column2.x; m12 = column2.y; m22 = column2.z; m32 = column2.w;
			m03 = column3.x; m13 = column3.y; m23 = column3.z; m33 = column3.w;
		}

		public static Matrix4x4 zero { get { return new Matrix4x4(); } }

		public static Matrix4x4 identity
		{
			get
			{
				return new Matrix4x4(
					new Vector4(1f, 0f, 0f, 0f),
					new Vector4(0f, 1f, 0f, 0f),
					new Vector4(0f, 0f, 1f, 0f),
					new Vector4(0f, 0f, 0f, 1f));
			}
		}

		public float this[int row, int column]
		{
			get { return this[row + column * 4]; }
			set { this[row + column * 4] = value; }
		}

		// Index runs down the columns: index = row + column * 4.
		public float this[int index]
		{
			get
			{
				switch (index)
				{
					case 0: return m00;
					case 1: return m10;
					case 2: return m20;
					case 3: return m30;
					case 4: return m01;
					case 5: return m11;
					case 6: return m21;
					case 7: return m31;
					case 8: return m02;
					case 9: return m12;
					case 10: return m22;
					case 11: return m32;
					case 12: return m03;
					case 13: return m13;
					case 14: return m23;
					case 15: return m33;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
			set
			{
				switch (index)
				{
					case 0: m00 = value; break;
					case 1: m10 = value; break;
					case 2: m20 = value; break;
					case 3: m30 = value; break;
					case 4: m01 = value; break;
					case 5: m11 = value; break;
					case 6: m21 = value; break;
					case 7: m31 = value; break;
					case 8: m02 = value; break;
					case 9: m12 = value; break;
					case 10: m22 = value; break;
					case 11: m32 = value; break;
					case 12: m03 = value; break;
					case 13: m13 = value; break;
					case 14: m23 = value; break;
					case 15: m33 = value; break;
					default: throw new IndexOutOfRangeException("Invalid matrix index!");
				}
			}
		}

		public Vector4 GetRow(int index)
		{
			return new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);
		}

		// Translation, then rotation, then scale: TRS(p, q, s) * v = p + q * Scale(s, v).
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f);
			Vector3 c1 = q * new Vector3(0f, s.y, 0f);
			Vector3 c2 = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4(
				new Vector4(c0.x, c0.y, c0.z, 0f),
				new Vector4(c1.x, c1.y, c1.z, 0f),
				new Vector4(c2.x, c2.y, c2.z, 0f),
				new Vector4(pos.x, pos.y, pos.z, 1f));
		}

		public static Matrix4x4 Scale(Vector3 vector)
		{
			Matrix4x4 m = new Matrix4x4();
			m.m00 = vector.x;
			m.m11 = vector.y;
			m.m22 = vector.z;
			m.m33 = 1f;
			return m;
		}

		// OpenGL-style projection (camera looks down -z, clip z in -1..1); fov is the vertical angle in degrees.
		public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
		{
			float f = 1f / MathF.Tan(fov * Mathf.Deg2Rad * 0.5f);
			float depth = zNear - zFar;
			Matrix4x4 m = new Matrix4x4();
			m.m00 = f / aspect;
			m.m11 = f;
			m.m22 = (zFar + zNear) / depth;
			m.m23 = 2f * zFar * zNear / depth;
			m.m32 = -1f;
			return m;
		}

		// A matrix with no inverse gives Matrix4x4.zero.
		public Matrix4x4 inverse
		{
			get
			{
				double[] a = new double[16];
				for (int i = 0; i < 16; i++)
				{
					a[i] = this[i / 4, i % 4];
				}
				// a is row-major here: a[r * 4 + c] is element (r, c).
				double s0 = a[0] * a[5] - a[4] * a[1];
				double s1 = a[0] * a[6] - a[4] * a[2];
				double s2 = a[0] * a[7] - a[4] * a[3];
				double s3 = a[1] * a[6] - a[5] * a[2];
				double s4 = a[1] * a[7] - a[5] * a[3];
				double s5 = a[2] * a[7] - a[6] * a[3];
				double c5 = a[10] * a[15] - a[14] * a[11];
				double c4 = a[9] * a[15] - a[13] * a[11];
				double c3 = a[9] * a[14] - a[13] * a[10];
				double c2 = a[8] * a[15] - a[12] * a[11];
				double c1 = a[8] * a[14] - a[12] * a[10];
				double c0 = a[8] * a[13] - a[12] * a[9];
				double det = s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0;
				if (det == 0.0 || double.IsNaN(det))
				{
					return zero;
				}
				double k = 1.0 / det;
				double[] b = new double[16];
				b[0] = (a[5] * c5 - a[6] * c4 + a[7] * c3) * k;
				b[1] = (-a[1] * c5 + a[2] * c4 - a[3] * c3) * k;
				b[2] = (a[13] * s5 - a[14] * s4 + a[15] * s3) * k;
				b[3] = (-a[9] * s5 + a[10] * s4 - a[11] * s3) * k;
				b[4] = (-a[4] * c5 + a[6] * c2 - a[7] * c1) * k;
				b[5] = (a[0] * c5 - a[2] * c2 + a[3] * c1) * k;
				b[6] = (-a[12] * s5 + a[14] * s2 - a[15] * s1) * k;
				b[7] = (a[8] * s5 - a[10] * s2 + a[11] * s1) * k;
				b[8] = (a[4] * c4 - a[5] * c2 + a[7] * c0) * k;
				b[9] = (-a[0] * c4 + a[1] * c2 - a[3] * c0) * k;
				b[10] = (a[12] * s4 - a[13] * s2 + a[15] * s0) * k;
				b[11] = (-a[8] * s4 + a[9] * s2 - a[11] * s0) * k;
				b[12] = (-a[4] * c3 + a[5] * c1 - a[6] * c0) * k;
				b[13] = (a[0] * c3 - a[1] * c1 + a[2] * c0) * k;
				b[14] = (-a[12] * s3 + a[13] * s1 - a[14] * s0) * k;
				b[15] = (a[8] * s3 - a[9] * s1 + a[10] * s0) * k;
				Matrix4x4 m = new Matrix4x4();
				for (int i = 0; i < 16; i++)
				{
					m[i / 4, i % 4] = (float)b[i];
				}
				return m;
			}
		}

		// Affine transform: the bottom row is taken as (0, 0, 0, 1).
		public Vector3 MultiplyPoint3x4(Vector3 point)
		{
			return new Vector3(
				m00 * point.x + m01 * point.y + m02 * point.z + m03,
				m10 * point.x + m11 * point.y + m12 * point.z + m13,
				m20 * point.x + m21 * point.y + m22 * point.z + m23);
		}

		// Direction transform: no translation.
		public Vector3 MultiplyVector(Vector3 vector)
		{
			return new Vector3(
				m00 * vector.x + m01 * vector.y + m02 * vector.z,
				m10 * vector.x + m11 * vector.y + m12 * vector.z,
				m20 * vector.x + m21 * vector.y + m22 * vector.z);
		}

		public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
			{
				for (int c = 0; c < 4; c++)
				{
					m[r, c] = lhs[r, 0] * rhs[0, c] + lhs[r, 1] * rhs[1, c] + lhs[r, 2] * rhs[2, c] + lhs[r, 3] * rhs[3, c];
				}
			}
			return m;
		}

		public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector)
		{
			return new Vector4(
				lhs.m00 * vector.x + lhs.m01 * vector.y + lhs.m02 * vector.z + lhs.m03 * vector.w,
				lhs.m10 * vector.x + lhs.m11 * vector.y + lhs.m12 * vector.z + lhs.m13 * vector.w,
				lhs.m20 * vector.x + lhs.m21 * vector.y + lhs.m22 * vector.z + lhs.m23 * vector.w,
				lhs.m30 * vector.x + lhs.m31 * vector.y + lhs.m32 * vector.z + lhs.m33 * vector.w);
		}

		public override string ToString()
		{
			return string.Format(CultureInfo.InvariantCulture,
				"{0:F5}\t{1:F5}\t{2:F5}\t{3:F5}\n{4:F5}\t{5:F5}\t{6:F5}\t{7:F5}\n{8:F5}\t{9:F5}\t{10:F5}\t{11:F5}\n{12:F5}\t{13:F5}\t{14:F5}\t{15:F5}\n",
				m00, m01, m02, m03, m10, m11, m12, m13, m20, m21, m22, m23, m30, m31, m32, m33);
		}
	}
}
