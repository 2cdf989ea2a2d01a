// Stand-in for Unity (UnityEngine, UnityEngine.Rendering): nothing is drawn. Cameras, renderers, materials,
// meshes, textures, sprites and the render settings keep the values set on them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		static readonly List<Camera> enabledCameras = new List<Camera>();
		internal static void Reset() { enabledCameras.Clear(); }

		// The first enabled camera tagged "MainCamera".
		public static Camera main { get { return enabledCameras.FirstOrDefault(c => c && c.tag == "MainCamera"); } }
		public static Camera[] allCameras { get { return enabledCameras.Where(c => c).ToArray(); } }
		public static int allCamerasCount { get { return allCameras.Length; } }

		void OnEnable() { enabledCameras.Add(this); }
		void OnDisable() { enabledCameras.Remove(this); }

		public float fieldOfView { get; set; } = 60f;
		/// <summary>
		/// This stub always answers the origin, whatever the point and camera; Unity projects the
		/// world point into screen pixels.
		/// </summary>
		public Vector3 WorldToScreenPoint(Vector3 position) { return Vector3.zero; }
		/// <summary>
		/// The screen position is ignored: the ray starts at the camera's position and points along
		/// its forward axis. Unity casts it through the given screen point.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 position) { return new Ray(transform.position, transform.forward); }
	}

	public class Renderer : Component
	{
		[SerializeField] Material[] materials_ = new Material[0];
		public bool enabled { get; set; } = true;
		public Material material
		{
			get { if (materials_.Length == 0) materials_ = new[] { new Material((Shader)null) }; return materials_[0]; }
			set { if (materials_.Length == 0) materials_ = new[] { value }; else materials_[0] = value; }
		}
		/// <summary>
		/// Here this is the same object as material. In Unity, reading material gives the renderer
		/// its own copy, while sharedMaterial stays the asset shared by every renderer that uses
		/// it.
		/// </summary>
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return materials_; } set { materials_ = value ?? new Material[0]; } }
		/// <summary>
		/// A zero-size box at the object's position. Unity gives the world-space box around what
		/// the renderer draws.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public int sortingOrder { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer
	{
		[SerializeField] List<float> blendShapeWeights = new List<float>();
		public Mesh sharedMesh { get; set; }
		public float GetBlendShapeWeight(int index) { return index >= 0 && index < blendShapeWeights.Count ? blendShapeWeights[index] : 0f; }
		public void SetBlendShapeWeight(int index, float value)
		{
			while (blendShapeWeights.Count <= index) blendShapeWeights.Add(0f);
			blendShapeWeights[index] = value;
		}
	}

	public class MeshFilter : Component
	{
		public Mesh mesh { get; set; }
		/// <summary>
		/// mesh and sharedMesh are one value here. In Unity, reading mesh gives the filter its own
		/// copy of the shared mesh.
		/// </summary>
		public Mesh sharedMesh { get { return mesh; } set { mesh = value; } }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader in this stub. Unity returns null when no shader of that name
		/// exists.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
		public static void EnableKeyword(string keyword) { }
		public static void DisableKeyword(string keyword) { }
		public static void SetGlobalFloat(string name, float value) { }
		public static void SetGlobalVector(string name, Vector4 value) { }
	}

	public class Material : Object
	{
		[NonSerialized] Dictionary<string, object> values = new Dictionary<string, object>();
		Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Shader shader { get; set; }
		public Color color { get; set; } = Color.white;

		T Get<T>(string name) { return values.TryGetValue(name, out object v) && v is T t ? t : default(T); }
		public void SetFloat(string name, float value) { values[name] = value; }
		public float GetFloat(string name) { return Get<float>(name); }
		public void SetColor(string name, Color value) { values[name] = value; }
		public Color GetColor(string name) { return Get<Color>(name); }
		public void SetVector(string name, Vector4 value) { values[name] = value; }
		public Vector4 GetVector(string name) { return Get<Vector4>(name); }
		public void SetMatrix(string name, Matrix4x4 value) { values[name] = value; }
		public void SetTexture(string name, Texture value) { values[name] = value; }
		public void EnableKeyword(string keyword) { }
		public void DisableKeyword(string keyword) { }
	}

	// A mesh's blend shapes are the names a view gives it (Mesh {"blendShapes": ["Front", ...]}).
	public class Mesh : Object
	{
		[SerializeField] List<string> blendShapes = new List<string>();
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }
		public int blendShapeCount { get { return blendShapes.Count; } }
		public int GetBlendShapeIndex(string blendShapeName) { return blendShapes.IndexOf(blendShapeName); }
		public string GetBlendShapeName(int shapeIndex) { return blendShapes[shapeIndex]; }
		public void RecalculateNormals() { }
	}

	public class Texture : Object
	{
		public int width { get; set; } = 1;
		public int height { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		Color32[] pixels;
		Texture2D() { }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		Color32[] Pixels() { return pixels != null && pixels.Length == width * height ? pixels : pixels = new Color32[width * height]; }
		public Color32[] GetPixels32() { return (Color32[])Pixels().Clone(); }
		public void SetPixels32(Color32[] colors) { Pixels(); pixels = (Color32[])colors.Clone(); }
		public bool Resize(int width, int height) { this.width = width; this.height = height; pixels = null; return true; }
		public void Apply() { }
	}

	public class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { texture = texture, rect = rect, pivot = pivot }; }
	}

	public class Font : Object
	{
		public int fontSize { get; set; } = 14;
	}

	public enum FontStyle { Normal = 0, Bold = 1, Italic = 2, BoldAndItalic = 3 }
	public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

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
