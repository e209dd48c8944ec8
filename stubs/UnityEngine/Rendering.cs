// Stand-in for Unity's engine: rendering (Camera, Renderer, Material, Mesh, Texture, RenderTexture, GL, Graphics, Gizmos) that keeps its state and draws nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		Dictionary<string, object> _props = new Dictionary<string, object>();
		/// <summary>Stand-in constructor for the host (Unity makes materials from a shader).</summary>
		public Material() { }
		public Material(Material source) { name = source.name; foreach (var kv in source._props) _props[kv.Key] = kv.Value; }
		/// <summary>
		/// This stub always reports one pass, whereas Unity reports the number of passes in the
		/// material's shader.
		/// </summary>
		public int passCount { get { return 1; } }
		/// <summary>
		/// This stub only knows names that were set through a setter or copied from a source
		/// material. Unity also answers true for every property its shader declares.
		/// </summary>
		public bool HasProperty(string propertyName) { return _props.ContainsKey(propertyName); }
		T Get<T>(string n, T def) { return _props.TryGetValue(n, out var v) && v is T t ? t : def; }
		public Color GetColor(string n) { return Get(n, Color.clear); }
		public void SetColor(string n, Color c) { _props[n] = c; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetVector(string n, Vector4 v) { _props[n] = v; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTexture(string n, Texture t) { _props[n] = t; }
		/// <summary>
		/// This stub does nothing and always returns true, whereas Unity activates that shader pass
		/// for the next draw.
		/// </summary>
		public bool SetPass(int pass) { return true; }
		internal override void OnInstantiated() { _props = new Dictionary<string, object>(_props); }
	}

	public class Renderer : Component
	{
		internal bool _enabled = true;
		[SerializeField] Material[] _shared = new Material[0];
		bool _instanced;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get { return _shared.Length > 0 ? _shared[0] : null; } set { _shared = new[] { value }; _instanced = false; } }
		public Material[] sharedMaterials { get { return (Material[])_shared.Clone(); } set { _shared = (Material[])value.Clone(); _instanced = false; } }
		/// <summary>As in Unity, the first access copies the shared materials into this renderer's own instances.</summary>
		public Material material { get { MakeInstances(); return sharedMaterial; } }
		void MakeInstances()
		{
			if (_instanced) return; _instanced = true;
			for (int i = 0; i < _shared.Length; i++) if (_shared[i] != null) _shared[i] = new Material(_shared[i]) { name = _shared[i].name + " (Instance)" };
		}
	}
	public class MeshRenderer : Renderer { }

	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	/// <summary>Keeps its geometry; as in Unity the array properties hand out and take copies.</summary>
	public class Mesh : Object
	{
		Vector3[] _vertices = new Vector3[0], _normals = new Vector3[0]; Vector4[] _tangents = new Vector4[0];
		Vector2[] _uv = new Vector2[0]; Color[] _colors = new Color[0]; int[] _triangles = new int[0];
		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])(value ?? new Vector3[0]).Clone(); } }
		public Vector4[] tangents { get { return (Vector4[])_tangents.Clone(); } set { _tangents = (Vector4[])(value ?? new Vector4[0]).Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])(value ?? new Vector2[0]).Clone(); } }
		public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])(value ?? new Color[0]).Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])(value ?? new int[0]).Clone(); RecalculateBounds(); } }
		public Bounds bounds { get; set; }
		public void RecalculateBounds()
		{
			if (_vertices.Length == 0) { bounds = new Bounds(); return; }
			var b = new Bounds(_vertices[0], Vector3.zero); foreach (var v in _vertices) b.Encapsulate(v); bounds = b;
		}
		internal Mesh Copy(string newName) { return new Mesh { name = newName, _vertices = _vertices, _normals = _normals, _tangents = _tangents, _uv = _uv, _colors = _colors, _triangles = _triangles, bounds = bounds }; }
		/// <summary>Joins the meshes into this one, each moved by its matrix (one sub-mesh either way).</summary>
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes) { CombineMeshes(combine, mergeSubMeshes, true); }
		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes, bool useMatrices)
		{
			var v = new List<Vector3>(); var n = new List<Vector3>(); var tg = new List<Vector4>(); var uv = new List<Vector2>(); var col = new List<Color>(); var tri = new List<int>();
			foreach (var ci in combine)
			{
				var m = ci.mesh; if (m == null) continue;
				var mat = useMatrices ? ci.transform : Matrix4x4.identity; int b = v.Count;
				foreach (var p in m._vertices) v.Add(mat.MultiplyPoint3x4(p));
				if (m._normals.Length == m._vertices.Length) foreach (var p in m._normals) n.Add(mat.MultiplyVector(p).normalized);
				if (m._tangents.Length == m._vertices.Length) foreach (var p in m._tangents) { var d = mat.MultiplyVector(p).normalized; tg.Add(new Vector4(d.x, d.y, d.z, p.w)); }
				if (m._uv.Length == m._vertices.Length) uv.AddRange(m._uv);
				if (m._colors.Length == m._vertices.Length) col.AddRange(m._colors);
				foreach (var i in m._triangles) tri.Add(i + b);
			}
			_vertices = v.ToArray(); _normals = n.Count == v.Count ? n.ToArray() : new Vector3[0]; _tangents = tg.Count == v.Count ? tg.ToArray() : new Vector4[0];
			_uv = uv.Count == v.Count ? uv.ToArray() : new Vector2[0]; _colors = col.Count == v.Count ? col.ToArray() : new Color[0]; _triangles = tri.ToArray();
			RecalculateBounds();
		}
	}

	public class MeshFilter : Component
	{
		Mesh _shared; bool _instanced;
		public Mesh sharedMesh { get { return _shared; } set { _shared = value; _instanced = false; } }
		/// <summary>As in Unity, the first access copies the shared mesh into this filter's own instance.</summary>
		public Mesh mesh
		{
			get
			{
				if (!_instanced && _shared != null) { _instanced = true; _shared = _shared.Copy(_shared.name + " Instance"); }
				return _shared;
			}
			set { _shared = value; _instanced = true; }
		}
	}

	public enum RenderTextureFormat { Default = 7 }
	public enum RenderTextureReadWrite { Default = 0 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] _pixels;
		public Texture2D(int width, int height) { base.width = width; base.height = height; _pixels = new Color[Math.Max(0, width * height)]; }
		/// <summary>
		/// In this stub, out-of-range coordinates are always clamped to the edge pixel. Unity
		/// clamps or repeats them according to the texture's wrap mode.
		/// </summary>
		public Color GetPixel(int x, int y) { if (_pixels.Length == 0) return Color.clear; x = Mathf.Clamp(x, 0, width - 1); y = Mathf.Clamp(y, 0, height - 1); return _pixels[y * width + x]; }
		public void SetPixels(Color[] colors) { _pixels = (Color[])colors.Clone(); }
		/// <summary>
		/// This stub returns the single nearest pixel, whereas Unity blends the four surrounding
		/// pixels.
		/// </summary>
		public Color GetPixelBilinear(float u, float v) { return GetPixel(Mathf.FloorToInt(u * width), Mathf.FloorToInt(v * height)); }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default, RenderTextureReadWrite.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite) { base.width = width; base.height = height; }
		public void MarkRestoreExpected() { }
		public bool Create() { return true; }
	}

	public class Camera : Behaviour
	{
		/// <summary>
		/// In this stub, field of view, orthographic size and rect are fixed at these values and
		/// have no setters, unlike Unity's Camera, where they can be assigned.
		/// </summary>
		public float fieldOfView { get; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; } = 5f;
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width); } }
		public int pixelHeight { get { return targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height); } }
		public Rect pixelRect { get { return new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight); } }
		public float aspect { get { return pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight; } }

		// View space: camera looks along +z of its transform (Unity's view matrix flips z; the result is the same).
		Vector3 ToViewport(Vector3 world)
		{
			var v = transform.InverseTransformDirection(world - transform.position);
			float hh = orthographic ? orthographicSize : v.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), hw = hh * aspect;
			if (hh == 0) return new Vector3(0.5f, 0.5f, v.z);
			return new Vector3(0.5f + v.x / hw * 0.5f, 0.5f + v.y / hh * 0.5f, v.z);
		}
		Vector3 FromViewport(Vector3 p)
		{
			float hh = orthographic ? orthographicSize : p.z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad), hw = hh * aspect;
			var v = new Vector3((p.x - 0.5f) * 2f * hw, (p.y - 0.5f) * 2f * hh, p.z);
			return transform.position + transform.TransformDirection(v);
		}
		public Vector3 WorldToViewportPoint(Vector3 position) { return ToViewport(position); }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return FromViewport(position); }
		public Vector3 WorldToScreenPoint(Vector3 position) { var p = ToViewport(position); var r = pixelRect; return new Vector3(r.x + p.x * r.width, r.y + p.y * r.height, p.z); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { var r = pixelRect; return FromViewport(new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z)); }
	}

	public static class GL
	{
		public const int QUADS = 7;
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest) { }
		public static void Blit(Texture source, RenderTexture dest, Material mat) { }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
	}
}
