// Stand-in for the Unity engine: the value types (Vector2/3, Quaternion, Color, Rect, Bounds) and Mathf, Random.
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float pX, float pY) { x = pX; y = pY; }
		public static Vector2 zero { get { return new Vector2(0, 0); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }
		public static Vector2 operator +(Vector2 pA, Vector2 pB) { return new Vector2(pA.x + pB.x, pA.y + pB.y); }
		public static Vector2 operator -(Vector2 pA, Vector2 pB) { return new Vector2(pA.x - pB.x, pA.y - pB.y); }
		public static Vector2 operator *(Vector2 pA, float pD) { return new Vector2(pA.x * pD, pA.y * pD); }
		public static Vector2 operator /(Vector2 pA, float pD) { return new Vector2(pA.x / pD, pA.y / pD); }
		public static implicit operator Vector2(Vector3 pV) { return new Vector2(pV.x, pV.y); }
		public static implicit operator Vector3(Vector2 pV) { return new Vector3(pV.x, pV.y, 0); }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")"; }
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float pX, float pY, float pZ = 0) { x = pX; y = pY; z = pZ; }
		public void Set(float pX, float pY, float pZ) { x = pX; y = pY; z = pZ; }
		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public Vector3 normalized { get { float _m = magnitude; return _m > 1e-5f ? this / _m : zero; } }
		public static Vector3 Scale(Vector3 pA, Vector3 pB) { return new Vector3(pA.x * pB.x, pA.y * pB.y, pA.z * pB.z); }
		public static float Distance(Vector3 pA, Vector3 pB) { return (pA - pB).magnitude; }
		public static Vector3 operator +(Vector3 pA, Vector3 pB) { return new Vector3(pA.x + pB.x, pA.y + pB.y, pA.z + pB.z); }
		public static Vector3 operator -(Vector3 pA, Vector3 pB) { return new Vector3(pA.x - pB.x, pA.y - pB.y, pA.z - pB.z); }
		public static Vector3 operator -(Vector3 pA) { return new Vector3(-pA.x, -pA.y, -pA.z); }
		public static Vector3 operator *(Vector3 pA, float pD) { return new Vector3(pA.x * pD, pA.y * pD, pA.z * pD); }
		public static Vector3 operator *(float pD, Vector3 pA) { return pA * pD; }
		public static Vector3 operator /(Vector3 pA, float pD) { return new Vector3(pA.x / pD, pA.y / pD, pA.z / pD); }
		public static bool operator ==(Vector3 pA, Vector3 pB) { return (pA - pB).magnitude < 1e-5f; }
		public static bool operator !=(Vector3 pA, Vector3 pB) { return !(pA == pB); }
		public override bool Equals(object pOther) { return pOther is Vector3 && this == (Vector3)pOther; }
		public override int GetHashCode() { return x.GetHashCode() ^ y.GetHashCode() << 2 ^ z.GetHashCode() >> 2; }
		public override string ToString() { return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ", " + z.ToString("F1") + ")"; }
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float pX, float pY, float pZ, float pW) { x = pX; y = pY; z = pZ; w = pW; }
		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		/// <summary>Rotation about z, then x, then y (Unity's order), angles in degrees.</summary>
		public static Quaternion Euler(float pX, float pY, float pZ)
		{
			return axis(0, 1, 0, pY) * axis(1, 0, 0, pX) * axis(0, 0, 1, pZ);
		}
		public static Quaternion Euler(Vector3 pAngles) { return Euler(pAngles.x, pAngles.y, pAngles.z); }

		private static Quaternion axis(float pX, float pY, float pZ, float pDegrees)
		{
			double _half = pDegrees * Math.PI / 360.0;
			float _s = (float)Math.Sin(_half);
			return new Quaternion(pX * _s, pY * _s, pZ * _s, (float)Math.Cos(_half));
		}

		public static Quaternion Inverse(Quaternion pQ) { return new Quaternion(-pQ.x, -pQ.y, -pQ.z, pQ.w); }

		public Vector3 eulerAngles {
			get {
				double _sinX = 2 * (w * x - y * z);
				double _ax = Math.Abs(_sinX) >= 1 ? Math.Sign(_sinX) * Math.PI / 2 : Math.Asin(_sinX);
				double _ay = Math.Atan2(2 * (w * y + x * z), 1 - 2 * (x * x + y * y));
				double _az = Math.Atan2(2 * (w * z + x * y), 1 - 2 * (x * x + z * z));
				return new Vector3(degrees(_ax), degrees(_ay), degrees(_az));
			}
		}

		private static float degrees(double pRadians) { double _d = pRadians * 180 / Math.PI; return (float)(_d < 0 ? _d + 360 : _d); }

		public static Quaternion operator *(Quaternion pA, Quaternion pB)
		{
			return new Quaternion(
				pA.w * pB.x + pA.x * pB.w + pA.y * pB.z - pA.z * pB.y,
				pA.w * pB.y - pA.x * pB.z + pA.y * pB.w + pA.z * pB.x,
				pA.w * pB.z + pA.x * pB.y - pA.y * pB.x + pA.z * pB.w,
				pA.w * pB.w - pA.x * pB.x - pA.y * pB.y - pA.z * pB.z);
		}

		public static Vector3 operator *(Quaternion pQ, Vector3 pV)
		{
			Quaternion _r = pQ * new Quaternion(pV.x, pV.y, pV.z, 0) * Inverse(pQ);
			return new Vector3(_r.x, _r.y, _r.z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float pR, float pG, float pB, float pA = 1) { r = pR; g = pG; b = pB; a = pA; }
		public static Color white { get { return new Color(1, 1, 1, 1); } }
		public static Color green { get { return new Color(0, 1, 0, 1); } }
		/// <summary>
		/// Components print in the default float format here; Unity prints three decimals each.
		/// </summary>
		public override string ToString() { return "RGBA(" + r + ", " + g + ", " + b + ", " + a + ")"; }
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float pX, float pY, float pWidth, float pHeight) { x = pX; y = pY; width = pWidth; height = pHeight; }
		public bool Contains(Vector2 pPoint) { return pPoint.x >= x && pPoint.x < x + width && pPoint.y >= y && pPoint.y < y + height; }
	}

	public struct Bounds
	{
		public Vector3 center, size;
		public Bounds(Vector3 pCenter, Vector3 pSize) { center = pCenter; size = pSize; }
		public Vector3 extents { get { return size * 0.5f; } }
		public Vector3 min { get { return center - extents; } }
		public Vector3 max { get { return center + extents; } }

		public bool Intersects(Bounds pOther)
		{
			return min.x <= pOther.max.x && max.x >= pOther.min.x && min.y <= pOther.max.y && max.y >= pOther.min.y && min.z <= pOther.max.z && max.z >= pOther.min.z;
		}

		public bool Contains(Vector3 pPoint)
		{
			return pPoint.x >= min.x && pPoint.x <= max.x && pPoint.y >= min.y && pPoint.y <= max.y && pPoint.z >= min.z && pPoint.z <= max.z;
		}
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Infinity = float.PositiveInfinity;
		public static float Abs(float pV) { return Math.Abs(pV); }
		public static int Abs(int pV) { return Math.Abs(pV); }
		public static float Sin(float pV) { return (float)Math.Sin(pV); }
		public static float Cos(float pV) { return (float)Math.Cos(pV); }
		public static float Atan(float pV) { return (float)Math.Atan(pV); }
		public static float Atan2(float pY, float pX) { return (float)Math.Atan2(pY, pX); }
		public static float Sqrt(float pV) { return (float)Math.Sqrt(pV); }
		public static float Pow(float pV, float pP) { return (float)Math.Pow(pV, pP); }
		public static float Floor(float pV) { return (float)Math.Floor(pV); }
		public static float Ceil(float pV) { return (float)Math.Ceiling(pV); }
		public static float Round(float pV) { return (float)Math.Round(pV, MidpointRounding.ToEven); }
		public static int FloorToInt(float pV) { return (int)Math.Floor(pV); }
		public static int RoundToInt(float pV) { return (int)Math.Round(pV, MidpointRounding.ToEven); }
		public static float Max(float pA, float pB) { return Math.Max(pA, pB); }
		public static int Max(int pA, int pB) { return Math.Max(pA, pB); }
		public static float Min(float pA, float pB) { return Math.Min(pA, pB); }
		public static int Min(int pA, int pB) { return Math.Min(pA, pB); }
		public static float Clamp(float pV, float pMin, float pMax) { return pV < pMin ? pMin : (pV > pMax ? pMax : pV); }
		public static int Clamp(int pV, int pMin, int pMax) { return pV < pMin ? pMin : (pV > pMax ? pMax : pV); }
	}

	public static class Random
	{
		private static System.Random _generator = new System.Random();
		/// <summary>
		/// NextDouble stays below 1, so value never reaches 1 and Range(float) never returns pMax,
		/// unlike Unity, where both ends are inclusive.
		/// </summary>
		public static float value { get { return (float)_generator.NextDouble(); } }
		/// <summary>A float in [min, max]; an int in [min, max).</summary>
		public static float Range(float pMin, float pMax) { return pMin + (float)_generator.NextDouble() * (pMax - pMin); }
		public static int Range(int pMin, int pMax) { return pMax <= pMin ? pMin : _generator.Next(pMin, pMax); }
	}
}
