// Stand-in for Unity (UnityEngine, UnityEngine.Rendering): nothing is drawn. Cameras, renderers, materials,
// meshes, textures, sprites, lights and the render settings keep the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> enabledCameras = new List<Camera>();
		internal static void Reset() { enabledCameras.Clear(); }

		public static Camera main { get { return enabledCameras.FirstOrDefault(c => c && c.CompareTag("MainCamera")); } }
		public static Camera[] allCameras { get { return enabledCameras.Where(c => c).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		void OnEnable() { enabledCameras.Add(this); }
		void OnDisable() { enabledCameras.Remove(this); }

		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float depth { get; set; }
		public float aspect { get; set; } = 16f / 9f;
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		public Vector3 WorldToScreenPoint(Vector3 position) { return Vector3.zero; }
		public Vector3 WorldToViewportPoint(Vector3 position) { return Vector3.zero; }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return transform.position; }
		public Vector3 ViewportToWorldPoint(Vector3 position) { return transform.position; }
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
		public void Render() { }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] materials_ = new Material[0];
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public Material material
		{
			get { if (materials_.Length == 0) materials_ = new[] { new Material((Shader)null) }; return materials_[0]; }
			set { if (materials_.Length == 0) materials_ = new[] { value }; else materials_[0] = value; }
		}
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return materials_; } set { materials_ = value ?? new Material[0]; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool receiveShadows { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] List<float> blendShapeWeights = new List<float>();
		public Mesh sharedMesh { get; set; }
		public Transform[] bones { get; set; } = new Transform[0];
		public float GetBlendShapeWeight(int index) { return index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f; }
		public void SetBlendShapeWeight(int index, float value)
		{
			while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
			blendShapeWeights[index] = value;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		[SerializeField] List<Vector3> points = new List<Vector3>();
		public int positionCount { get { return points.Count; } set { while (points.Count < value) points.Add(Vector3.zero); if (points.Count > value) points.RemoveRange(value, points.Count - value); } }
		public void SetPosition(int index, Vector3 position) { if (index >= points.Count) positionCount = index + 1; points[index] = position; }
		public Vector3 GetPosition(int index) { return points[index]; }
		public void SetVertexCount(int count) { positionCount = count; }
		public bool useWorldSpace { get; set; } = true;
		public float startWidth { get; set; } = 1f;
		public float endWidth { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public Color endColor { get; set; } = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time { get; set; } = 5f;
		public bool emitting { get; set; } = true;
		public void Clear() { }
	}

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static int PropertyToID(string name) { return Animator.StringToHash(name); }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalVector(string name, Vector4 value) { }
		public static void SetGlobalColor(string name, Color value) { }
		public static void SetGlobalTexture(string name, Texture value) { }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; color = source.color; values = new Dictionary<string, object>(source.values); }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; }

		T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T t ? t : default(T); }
		public bool HasProperty(string name) { return true; }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetInt(string name, int value) { values[name] = value; }
		public int GetInt(string name) { return Get<int>(name); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(name); }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(name); }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Bounds bounds { get; set; }
		public int vertexCount { get { return vertices.Length; } }
		public int blendShapeCount { get; set; }
		public int GetBlendShapeIndex(string blendShapeName) { return -1; }
		public void RecalculateNormals() { }
		public void RecalculateBounds() { }
		public void Clear() { }
	}

	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }

	public class Texture : Object
	{
		public int width { get; set; } = 1;
		public int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { }
		Color32[] pixels;
		Color32[] Pixels() { return pixels != null && pixels.Length == width * height ? pixels : pixels = new Color32[width * height]; }
		public void SetPixel(int x, int y, Color color) { Pixels()[y * width + x] = color; }
		public Color GetPixel(int x, int y) { return Pixels()[y * width + x]; }
		public Color32[] GetPixels32() { return (Color32[])Pixels().Clone(); }
		public void SetPixels32(Color32[] colors) { Pixels(); pixels = (Color32[])colors.Clone(); }
		public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = null; return true; }
		public void Apply() { }
		public bool LoadImage(byte[] data) { return true; }
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	public class RenderTexture : Texture
	{
		RenderTexture() { }
		public RenderTexture(int width, int height, int depth) { this.width = width; this.height = height; }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; set; }
		public Bounds bounds { get; set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}

	public class Font : Object
	{
		public int fontSize { get; set; } = 14;
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }
	public enum HorizontalWrapMode { Wrap = 0, Overflow = 1 }
	public enum VerticalWrapMode { Truncate = 0, Overflow = 1 }

	// The immediate-mode GUI: OnGUI is never sent (nothing is drawn), so buttons are never pressed.
	public class GUIStyleState
	{
		public Color textColor { get; set; }
	}

	public class GUIStyle
	{
		public TextAnchor alignment { get; set; }
		public int fontSize { get; set; }
		public FontStyle fontStyle { get; set; }
		public GUIStyleState normal { get; set; } = new GUIStyleState();
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text) { return false; }
	}

	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Directional;
		public Color color { get; set; } = Color.white;
		public float intensity { get; set; } = 1f;
		public float range { get; set; } = 10f;
	}

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public static class RenderSettings
	{
		public static bool fog { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
		public static FogMode fogMode { get; set; } = FogMode.ExponentialSquared;
		public static Color ambientLight { get; set; }
		public static Rendering.AmbientMode ambientMode { get; set; }
		public static Material skybox { get; set; }

		internal static void Reset()
		{
			fog = false; fogColor = default(Color); fogDensity = fogStartDistance = fogEndDistance = 0f;
			fogMode = FogMode.ExponentialSquared; ambientLight = default(Color); ambientMode = default(Rendering.AmbientMode); skybox = null;
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}

	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum AmbientMode { Skybox = 0, Trilight = 1, Flat = 3, Custom = 4 }
}
