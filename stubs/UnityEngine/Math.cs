// Stand-in for Unity's math types (Vector2, Vector3, Quaternion, Color, Mathf, Random): only what the game calls.
// A Quaternion keeps Euler angles, and rotations step straight toward their target.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;
		
		public static Vector2 zero = new Vector2(0, 0);
		
		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}
		
		public static Vector2 operator +(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x + b.x, a.y + b.y);
		}
		
		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}
		
		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}
		
		public override string ToString()
		{
			return "(" + x.ToString("F1") + ", " + y.ToString("F1") + ")";
		}
	}
	
	public struct Vector3
	{
		public float x;
		public float y;
		public float z;
		
		public static Vector3 zero = new Vector3(0, 0, 0);
		public static Vector3 one = new Vector3(1, 1, 1);
		public static Vector3 back = new Vector3(0, 0, -1);
		
		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}
		
		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}
		
		public float magnitude
		{
			get { return (float)System.Math.Sqrt(sqrMagnitude); }
		}
		
		public Vector3 normalized
		{
			get { return magnitude > 0 ? this / magnitude : zero; }
		}
		
		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}
		
		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}
		
		public static Vector3 operator *(Vector3 a, float f)
		{
			return new Vector3(a.x * f, a.y * f, a.z * f);
		}
		
		public static Vector3 operator *(float f, Vector3 a)
		{
			return a * f;
		}
		
		public static Vector3 operator /(Vector3 a, float f)
		{
			return a * (1f / f);
		}
		
		public static Vector3 Max(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Max(a.x, b.x), Mathf.Max(a.y, b.y), Mathf.Max(a.z, b.z));
		}
		
		public static Vector3 Min(Vector3 a, Vector3 b)
		{
			return new Vector3(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y), Mathf.Min(a.z, b.z));
		}
		
		/// <summary>
		/// Steps straight from current toward target by at most maxRadiansDelta.
		/// </summary>
		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			// Unlike Unity, which turns the direction by an angle and changes its length by at
			// most maxMagnitudeDelta, this stub moves the point in a straight line and ignores
			// maxMagnitudeDelta; a gap of 0.5 with a step of 1 lands on target.
			Vector3 diff = target - current;
			return diff.magnitude <= maxRadiansDelta ? target : current + diff.normalized * maxRadiansDelta;
		}
	}
	
	public struct Quaternion
	{
		public Vector3 eulerAngles;
		
		public static Quaternion identity = new Quaternion();
		
		public static Quaternion Euler(Vector3 euler)
		{
			Quaternion q = new Quaternion();
			q.eulerAngles = euler;
			return q;
		}
		
		public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
		{
			// Unity clamps t to 0..1 and turns along the shorter arc, but this stub blends each
			// Euler angle linearly with no clamp, so 350 to 10 degrees at t 0.5 gives 180, not 0.
			return Euler(a.eulerAngles + (b.eulerAngles - a.eulerAngles) * t);
		}
	}
	
	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;
		
		public Color(float r, float g, float b, float a)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}
	
	public static class Mathf
	{
		public const float Deg2Rad = (float)System.Math.PI / 180f;
		
		public static int Max(int a, int b)
		{
			return System.Math.Max(a, b);
		}
		
		public static float Max(float a, float b)
		{
			return System.Math.Max(a, b);
		}
		
		public static int Min(int a, int b)
		{
			return System.Math.Min(a, b);
		}
		
		public static float Min(float a, float b)
		{
			return System.Math.Min(a, b);
		}
		
		public static float Abs(float f)
		{
			return System.Math.Abs(f);
		}
		
		public static int Clamp(int value, int min, int max)
		{
			return System.Math.Min(System.Math.Max(value, min), max);
		}
		
		public static float Pow(float f, float p)
		{
			return (float)System.Math.Pow(f, p);
		}
	}
	
	public static class Random
	{
		static System.Random random = new System.Random();
		
		/// <summary>
		/// A whole number from min up to, but not including, max.
		/// </summary>
		public static int Range(int min, int max)
		{
			return random.Next(min, max);
		}
	}
}
