// Stand-in for UnityEngine's rendering objects (renderers, materials, shaders, textures, sprites, meshes, lights): they hold their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader here; Unity gives null for a shader it can't find.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Vector2 pivot { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture?.name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();
		public Shader shader;
		public Material(Shader shader) { this.shader = shader; name = shader?.name; }
		public Material(Material m) { shader = m.shader; name = m.name; props = new Dictionary<string, object>(m.props); }
		Material() { } // a material asset loaded from Resources
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }
		public void SetColor(string n, Color c) => props[n] = c;
		public Color GetColor(string n) => props.TryGetValue(n, out object v) ? (Color)v : Color.white;
		public void SetFloat(string n, float f) => props[n] = f;
		public void SetTexture(string n, Texture t) => props[n] = t;
		public Texture GetTexture(string n) => props.TryGetValue(n, out object v) ? (Texture)v : null;
	}

	public class Mesh : Object { }

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		// Reading mesh gives this filter its own copy, named as Unity names it.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && !sharedMesh.name.EndsWith(" Instance")) sharedMesh = new Mesh { name = sharedMesh.name + " Instance" };
				return sharedMesh;
			}
			set => sharedMesh = value;
		}
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public Material[] sharedMaterials = { new Material((Shader)null) };
		[System.NonSerialized] bool own;
		// Reading material(s) gives this renderer its own copies, as Unity does.
		public Material[] materials
		{
			get
			{
				if (!own) { sharedMaterials = System.Array.ConvertAll(sharedMaterials, m => m == null ? null : new Material(m)); own = true; }
				return sharedMaterials;
			}
			set { sharedMaterials = value; own = true; }
		}
		public Material sharedMaterial { get => sharedMaterials.Length > 0 ? sharedMaterials[0] : null; set => sharedMaterials = new[] { value }; }
		public Material material { get => materials.Length > 0 ? materials[0] : null; set { sharedMaterial = value; own = true; } }
		/// <summary>
		/// This is a zero-size box at the object's position; Unity's bounds cover the drawn
		/// geometry.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero }; // a new line has two points, as in Unity
		public void SetVertexCount(int n)
		{
			while (points.Count > n) points.RemoveAt(points.Count - 1);
			while (points.Count < n) points.Add(Vector3.zero);
		}
		public void SetPosition(int i, Vector3 p) => points[i] = p;
	}

	public class TextMesh : Component
	{
		public string text;
	}

	public class Light : Behaviour { }

	public static class RenderSettings
	{
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f), fogColor = Color.gray;
		public static float fogStartDistance, fogEndDistance = 300;
	}

	public static class QualitySettings
	{
		public static int vSyncCount = 1;
		static int level;
		/// <summary>
		/// Only the index is stored; Unity also applies that level's settings, such as vSyncCount.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
	}
}
