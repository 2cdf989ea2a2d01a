using System;

namespace Happy.Utils
{
	/// <summary>
	/// Shows a parameterless method as a button, with the label, in the component's inspector (by default only while
	/// the game runs).
	/// </summary>
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
	public class ExposeMethodInEditorAttribute : Attribute
	{
		public readonly string Label;
		public readonly bool OnlyInPlayMode;

		public ExposeMethodInEditorAttribute(string label, bool onlyInPlayMode = true)
		{
			Label = label;
			OnlyInPlayMode = onlyInPlayMode;
		}
	}
}
