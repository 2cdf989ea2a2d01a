using System;

namespace Happy.EffectSystem
{
	/// <summary>
	/// Shows a field or property of an effect in the effect editor, with its label, on a layer of properties (e.g.
	/// Effect.LifeTimeLayer).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
	public class EffectPropertyVisibleInEditorAttribute : Attribute
	{
		public const int DefaultLayer = 0;

		public readonly string Label;
		public readonly int Layer;

		public EffectPropertyVisibleInEditorAttribute() : this(null, DefaultLayer)
		{
		}

		public EffectPropertyVisibleInEditorAttribute(int layer) : this(null, layer)
		{
		}

		public EffectPropertyVisibleInEditorAttribute(string label) : this(label, DefaultLayer)
		{
		}

		public EffectPropertyVisibleInEditorAttribute(string label, int layer)
		{
			Label = label;
			Layer = layer;
		}
	}
}
