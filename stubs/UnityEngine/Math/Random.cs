// Stand-in for UnityEngine.Random: a seedable pseudo-random generator.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();
		static int _seed;
		public static int seed { get => _seed; set { _seed = value; rng = new System.Random(value); } }
		/// <summary>
		/// Always below 1 here; Unity's value can also be exactly 1.
		/// </summary>
		public static float value => (float)rng.NextDouble();
		public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
		public static float Range(float min, float max) => min + (max - min) * (float)rng.NextDouble();
		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)); while (v.sqrMagnitude > 1);
				return v;
			}
		}
	}
}
