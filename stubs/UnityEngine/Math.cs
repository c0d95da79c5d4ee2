// Stand-in for the Unity engine (not the real engine): math types (vectors, quaternions, Mathf,
// Color, Random, Space) with Unity's conventions: left-handed, Euler order Z then X then Y,
// angles in degrees.
namespace UnityEngine
{
	/// <summary>
	/// Unity's math value types, copying Unity's tolerances (1e-5 for vectors, a dot above 0.999999
	/// for quaternions); LookRotation and Random differ from Unity as noted at those members.
	/// </summary>
	public enum Space { World = 0, Self = 1 }

	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y) { this.x = x; this.y = y; }

		public static Vector2 zero => new Vector2(0f, 0f);

	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0f, 0f, 0f);
		public static Vector3 one => new Vector3(1f, 1f, 1f);
		public static Vector3 up => new Vector3(0f, 1f, 0f);
		public static Vector3 down => new Vector3(0f, -1f, 0f);
		public static Vector3 right => new Vector3(1f, 0f, 0f);
		public static Vector3 forward => new Vector3(0f, 0f, 1f);

		public float magnitude => (float)System.Math.Sqrt(x * x + y * y + z * z);

		// Vectors shorter than 1e-5 normalize to zero, as in Unity
		public Vector3 normalized
		{
			get
			{
				float Length = magnitude;
				return Length > 1E-05f ? this / Length : zero;
			}
		}

		public static float Dot(Vector3 lhs, Vector3 rhs) => lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z;

		public static Vector3 Cross(Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.y * rhs.z - lhs.z * rhs.y, lhs.z * rhs.x - lhs.x * rhs.z, lhs.x * rhs.y - lhs.y * rhs.x);
		}

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

		// Unsigned angle in degrees, 0..180
		public static float Angle(Vector3 from, Vector3 to)
		{
			double Denominator = System.Math.Sqrt((double)Dot(from, from) * Dot(to, to));
			if (Denominator < 1e-15) return 0f;
			double Cos = System.Math.Max(-1.0, System.Math.Min(1.0, Dot(from, to) / Denominator));
			return (float)(System.Math.Acos(Cos) * 180.0 / System.Math.PI);
		}

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 Delta = target - current;
			float SqrDistance = Dot(Delta, Delta);
			if (SqrDistance == 0f || (maxDistanceDelta >= 0f && SqrDistance <= maxDistanceDelta * maxDistanceDelta)) return target;
			return current + Delta / (float)System.Math.Sqrt(SqrDistance) * maxDistanceDelta;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			return a + (b - a) * t;
		}

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		// Equal when closer than 1e-5, as in Unity
		public static bool operator ==(Vector3 lhs, Vector3 rhs)
		{
			Vector3 Delta = lhs - rhs;
			return Dot(Delta, Delta) < 9.99999944E-11f;
		}
		public static bool operator !=(Vector3 lhs, Vector3 rhs) => !(lhs == rhs);

		public override bool Equals(object other) => other is Vector3 && this == (Vector3)other;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public static Vector4 zero => new Vector4();
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 Axis = axis.normalized;
			if (Axis == Vector3.zero) return identity;
			double Half = angle * System.Math.PI / 360.0;
			float Sin = (float)System.Math.Sin(Half);
			return new Quaternion(Axis.x * Sin, Axis.y * Sin, Axis.z * Sin, (float)System.Math.Cos(Half));
		}

		// Rotates z degrees around z, then x around x, then y around y
		public static Quaternion Euler(float x, float y, float z)
		{
			return AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		}
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

		/// <summary>
		/// The rotation whose z axis points along forward and whose y axis lies towards upwards. When
		/// forward is parallel to upwards, the x axis stays as close to world right as it can.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
		{
			Vector3 F = forward.normalized;
			// A zero forward gives identity silently in this stub; Unity also returns identity but
			// first logs "Look rotation viewing vector is zero".
			if (F == Vector3.zero) return identity;
			Vector3 R = Vector3.Cross(upwards, F);
			if (Vector3.Dot(R, R) < 1e-12f)
			{
				R = Vector3.right - F * Vector3.Dot(F, Vector3.right);
				if (Vector3.Dot(R, R) < 1e-12f) R = Vector3.Cross(Vector3.up, F);
			}
			R = R.normalized;
			Vector3 U = Vector3.Cross(F, R);
			return FromAxes(R, U, F);
		}

		// Rotation from the columns of a rotation matrix
		static Quaternion FromAxes(Vector3 R, Vector3 U, Vector3 F)
		{
			float Trace = R.x + U.y + F.z;
			Quaternion Q;
			if (Trace > 0f)
			{
				float S = (float)System.Math.Sqrt(Trace + 1f) * 2f;
				Q = new Quaternion((U.z - F.y) / S, (F.x - R.z) / S, (R.y - U.x) / S, 0.25f * S);
			}
			else if (R.x > U.y && R.x > F.z)
			{
				float S = (float)System.Math.Sqrt(1f + R.x - U.y - F.z) * 2f;
				Q = new Quaternion(0.25f * S, (U.x + R.y) / S, (F.x + R.z) / S, (U.z - F.y) / S);
			}
			else if (U.y > F.z)
			{
				float S = (float)System.Math.Sqrt(1f + U.y - R.x - F.z) * 2f;
				Q = new Quaternion((U.x + R.y) / S, 0.25f * S, (F.y + U.z) / S, (F.x - R.z) / S);
			}
			else
			{
				float S = (float)System.Math.Sqrt(1f + F.z - R.x - U.y) * 2f;
				Q = new Quaternion((F.x + R.z) / S, (F.y + U.z) / S, 0.25f * S, (R.y - U.x) / S);
			}
			return Q;
		}

		public static Quaternion Inverse(Quaternion rotation)
		{
			float Norm = rotation.x * rotation.x + rotation.y * rotation.y + rotation.z * rotation.z + rotation.w * rotation.w;
			if (Norm <= 0f) return identity;
			return new Quaternion(-rotation.x / Norm, -rotation.y / Norm, -rotation.z / Norm, rotation.w / Norm);
		}

		/// <summary>
		/// Euler angles in degrees, each in 0..360 (x within 0..90 or 270..360), like Unity.
		/// </summary>
		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix entries of this (normalized) quaternion
				float Norm = (float)System.Math.Sqrt(x * x + y * y + z * z + w * w);
				if (Norm <= 0f) return Vector3.zero;
				float X = x / Norm, Y = y / Norm, Z = z / Norm, W = w / Norm;
				float M00 = 1f - 2f * (Y * Y + Z * Z), M02 = 2f * (X * Z + W * Y), M10 = 2f * (X * Y + W * Z);
				float M11 = 1f - 2f * (X * X + Z * Z), M12 = 2f * (Y * Z - W * X), M20 = 2f * (X * Z - W * Y), M22 = 1f - 2f * (X * X + Y * Y);
				double Pitch = System.Math.Asin(System.Math.Max(-1f, System.Math.Min(1f, -M12)));
				double Yaw, Roll;
				if (System.Math.Abs(M12) < 0.9999f)
				{
					Yaw = System.Math.Atan2(M02, M22);
					Roll = System.Math.Atan2(M10, M11);
				}
				else
				{
					// Looking straight up or down: the roll is folded into the yaw
					Yaw = System.Math.Atan2(-M20, M00);
					Roll = 0.0;
				}
				return new Vector3(Degrees(Pitch), Degrees(Yaw), Degrees(Roll));
			}
			set { this = Euler(value); }
		}

		static float Degrees(double Radians)
		{
			float D = (float)(Radians * 180.0 / System.Math.PI) % 360f;
			if (D < 0f) D += 360f;
			return D >= 360f ? 0f : D + 0f;
		}

		public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
		{
			return new Quaternion(
				lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
				lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
				lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
				lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			Vector3 Q = new Vector3(rotation.x, rotation.y, rotation.z);
			Vector3 T = 2f * Vector3.Cross(Q, point);
			return point + rotation.w * T + Vector3.Cross(Q, T);
		}

		// Equal when the rotations match (dot above 1 - 1e-6), as in Unity
		public static bool operator ==(Quaternion lhs, Quaternion rhs)
		{
			return lhs.x * rhs.x + lhs.y * rhs.y + lhs.z * rhs.z + lhs.w * rhs.w > 0.999999f;
		}
		public static bool operator !=(Quaternion lhs, Quaternion rhs) => !(lhs == rhs);

		public override bool Equals(object other) => other is Quaternion && this == (Quaternion)other;
		public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
	}

	public struct Mathf
	{
		public static float Abs(float f) => System.Math.Abs(f);
		public static int Abs(int value) => System.Math.Abs(value);
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;

		// 1 for zero and positive values
		public static float Sign(float f) => f >= 0f ? 1f : -1f;

		public static float Clamp(float value, float min, float max) => value < min ? min : (value > max ? max : value);
		public static int Clamp(int value, int min, int max) => value < min ? min : (value > max ? max : value);
		public static float Clamp01(float value) => Clamp(value, 0f, 1f);

		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0f;

		public static float MoveTowards(float current, float target, float maxDelta)
		{
			if (Abs(target - current) <= maxDelta) return target;
			return current + Sign(target - current) * maxDelta;
		}

		// Halves round to the even number, as Unity's Math.Round does
		public static int RoundToInt(float f) => (int)System.Math.Round(f);
		public static int FloorToInt(float f) => (int)System.Math.Floor(f);

		public static bool Approximately(float a, float b)
		{
			return Abs(b - a) < Max(1E-06f * Max(Abs(a), Abs(b)), float.Epsilon * 8f);
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
		}

		public override string ToString() { return string.Format(System.Globalization.CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a); }
	}

	public static class Random
	{
		/// <summary>
		/// Unity's Random runs its own generator, whose seed Random.InitState can set. This stub
		/// draws from a System.Random created without a seed and offers no way to set one, so a
		/// run's values cannot be repeated.
		/// </summary>
		static System.Random Generator = new System.Random();

		// 0..1, both ends included
		public static float value => Generator.Next(0, 16777217) / 16777216f;

		// Both ends included
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		// The maximum is excluded; an empty range gives the minimum
		public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : Generator.Next(minInclusive, maxExclusive);

		public static Vector3 onUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 V = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					float SqrLength = Vector3.Dot(V, V);
					if (SqrLength > 1e-6f && SqrLength <= 1f) return V / (float)System.Math.Sqrt(SqrLength);
				}
			}
		}
	}
}
