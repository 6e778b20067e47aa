// Stand-in for the Unity engine: values, math, random, the log, and placeholder art and sound.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct Vector3
	{
		public	float	x, y, z;

		public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

		public static Vector3	zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3	one { get { return new Vector3(1, 1, 1); } }
		public static Vector3	right { get { return new Vector3(1, 0, 0); } }
		public static Vector3	forward { get { return new Vector3(0, 0, 1); } }

		public float	this[int i] { get { return i == 0 ? x : i == 1 ? y : z; } }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
	}

	public struct Quaternion
	{
		public	float	x, y, z, w;

		public static Quaternion	identity { get { return new Quaternion { w = 1 }; } }
	}

	public struct Color
	{
		public	float	r, g, b, a;

		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color		red { get { return new Color(1, 0, 0); } }
		public static Color		green { get { return new Color(0, 1, 0); } }
	}

	public static class Mathf
	{
		public static float		Clamp01(float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }
		public static float		Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
		public static float		InverseLerp(float a, float b, float value) { return a == b ? 0 : Clamp01((value - a) / (b - a)); }
	}

	public static class Random
	{
		private	static	System.Random	_random = new System.Random();

		public static float		Range(float min, float max) { return min + (float)_random.NextDouble() * (max - min); }

		/// <summary>The max is excluded.</summary>
		public static int		Range(int min, int max) { return _random.Next(min, max); }
	}

	public static class Debug
	{
		public static void	Log(object message) { Console.WriteLine(message); }
	}

	/// <summary>A named placeholder: no picture.</summary>
	public class Sprite : Object
	{
	}

	/// <summary>A named placeholder: no sound.</summary>
	public class AudioClip : Object
	{
	}

	public class SpriteRenderer : Component
	{
		public	Sprite	sprite { get; set; }
	}

	/// <summary>Keeps the bools it is given; plays nothing.</summary>
	public class Animator : Component
	{
		[NonSerialized]
		private	Dictionary<string, bool>	_bools = new Dictionary<string, bool>();

		public void		SetBool(string name, bool value) { _bools[name] = value; }
		public bool		GetBool(string name) { bool value; return _bools.TryGetValue(name, out value) && value; }
	}

	/// <summary>Keeps the clip it plays; no sound is made.</summary>
	public class AudioSource : Component
	{
		public	AudioClip	clip { get; set; }
		public	bool		loop { get; set; }
		public	bool		isPlaying { get; private set; }

		public void		Play() { isPlaying = true; }
	}
}
