// Stand-in for the Unity engine's math types (Vector3, Quaternion, Mathf, AnimationCurve), with
// Unity's conventions: y up, z forward, Euler angles applied z, then x, then y.
using System;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float magnitude => Mathf.Sqrt(Dot(this, this));
		/// <summary>A vector too short to have a direction normalizes to zero, as in Unity.</summary>
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;
		public void Normalize() => this = normalized;

		public static float Magnitude(Vector3 v) => v.magnitude;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) =>
			new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion Euler(float x, float y, float z) =>
			AngleAxis(y, Vector3.up) * AngleAxis(x, new Vector3(1, 0, 0)) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			float half = angle * Mathf.Deg2Rad / 2;
			Vector3 v = axis.normalized * (float)Math.Sin(half);
			return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
		}

		/// <summary>Points z along forward with no roll, so that y stays as near world up as it can.</summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			return Euler(-Mathf.Asin(f.y) * Mathf.Rad2Deg, (float)Math.Atan2(f.x, f.z) * Mathf.Rad2Deg, 0);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		/// <summary>Interpolates by the shorter way and normalizes the result.</summary>
		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float s = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			var q = new Quaternion(a.x + (s * b.x - a.x) * t, a.y + (s * b.y - a.y) * t,
				a.z + (s * b.z - a.z) * t, a.w + (s * b.w - a.w) * t);
			float n = Mathf.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / n, q.y / n, q.z / n, q.w / n);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
			a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			var u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}
	}

	public static class Mathf
	{
		public const float Rad2Deg = 180f / (float)Math.PI;
		public const float Deg2Rad = (float)Math.PI / 180f;

		public static float Abs(float f) => Math.Abs(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Asin(float f) => (float)Math.Asin(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Log(float f, float p) => (float)Math.Log(f, p);
		public static float Max(float a, float b) => Math.Max(a, b);
		public static float Min(float a, float b) => Math.Min(a, b);
		public static float Clamp01(float f) => Math.Clamp(f, 0, 1);
	}

	public class AnimationCurve
	{
		private readonly float startTime, startValue, endTime, endValue;

		/// <summary>
		/// The only constructor is private and holds just two keys, so curves here come only from
		/// EaseInOut, unlike Unity, whose AnimationCurve has public constructors taking any number
		/// of keyframes.
		/// </summary>
		private AnimationCurve(float t0, float v0, float t1, float v1)
		{
			startTime = t0; startValue = v0; endTime = t1; endValue = v1;
		}

		/// <summary>Two keys with flat tangents: a smoothstep between them, held flat outside.</summary>
		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
			new AnimationCurve(timeStart, valueStart, timeEnd, valueEnd);

		public float Evaluate(float time)
		{
			float u = Mathf.Clamp01((time - startTime) / (endTime - startTime));
			return startValue + (endValue - startValue) * u * u * (3 - 2 * u);
		}
	}
}
