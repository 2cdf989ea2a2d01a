// Stand-in for Unity (UnityEngine.UI): the graphics of the UI, Graphic, Image, RawImage and Text.
// Nothing is laid out, meshed or drawn: they keep their values (colour, sprite, fill, text, font...), which the
// stand-in's screen print (StandIn/Phone.cs) reads.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] protected Material m_Material;
		[SerializeField] Color m_Color = Color.white;
		static Texture2D whiteTexture;

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public virtual Material material { get { return m_Material; } set { m_Material = value; } }
		// As in Unity, a white texture when there is no art of its own.
		public virtual Texture mainTexture { get { return whiteTexture ?? (whiteTexture = new Texture2D(1, 1) { name = "UnityWhite" }); } }
		public RectTransform rectTransform { get { return transform as RectTransform; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public virtual void SetVerticesDirty() { }
	}

	public class Image : Graphic
	{
		[SerializeField] Sprite m_Sprite;
		[NonSerialized] Sprite m_OverrideSprite;
		[SerializeField] float m_FillAmount = 1f;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
		public Sprite overrideSprite { get { return m_OverrideSprite ?? m_Sprite; } set { m_OverrideSprite = value; } }
		public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
		public override Texture mainTexture
		{
			get
			{
				Sprite s = overrideSprite;
				return s != null && s.texture != null ? s.texture : base.mainTexture;
			}
		}
		// The size of the sprite's area.
		public virtual void SetNativeSize()
		{
			Sprite s = overrideSprite;
			if (s != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(s.rect.width, s.rect.height);
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField] Texture m_Texture;

		public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
		public override Texture mainTexture { get { return m_Texture != null ? m_Texture : base.mainTexture; } }
	}

	[Serializable]
	public class FontData
	{
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] TextAnchor m_Alignment;

		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public TextAnchor alignment { get { return m_Alignment; } set { m_Alignment = value; } }
	}

	public class Text : Graphic
	{
		[SerializeField] FontData m_FontData = new FontData();
		[TextArea(3, 10)] [SerializeField] protected string m_Text = "";

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_FontData.font; } set { m_FontData.font = value; } }
		public int fontSize { get { return m_FontData.fontSize; } set { m_FontData.fontSize = value; } }
		public FontStyle fontStyle { get { return m_FontData.fontStyle; } set { m_FontData.fontStyle = value; } }
		public TextAnchor alignment { get { return m_FontData.alignment; } set { m_FontData.alignment = value; } }
	}

	// Unity rebuilds the texts of a font when its atlas changes; nothing is rebuilt here.
	public static class FontUpdateTracker
	{
		public static void UntrackText(Text t) { }
	}

	public struct UIVertex
	{
		public Vector3 position;
		public Color32 color;
		public Vector2 uv1;
	}

	// The vertices of a graphic's mesh, for mesh modifiers (the stand-in builds no meshes: it stays empty).
	public class VertexHelper
	{
		readonly List<UIVertex> vertices = new List<UIVertex>();
		public int currentVertCount { get { return vertices.Count; } }
		public void PopulateUIVertex(ref UIVertex vertex, int i) { vertex = vertices[i]; }
		public void SetUIVertex(UIVertex vertex, int i) { vertices[i] = vertex; }
	}

	public interface IMeshModifier
	{
		void ModifyMesh(Mesh mesh);
		void ModifyMesh(VertexHelper verts);
	}
}
