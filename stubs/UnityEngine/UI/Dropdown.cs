// Stand-in for Unity (UnityEngine.UI): Dropdown, a list of options and the index chosen (no list is shown).
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			[SerializeField] string m_Text;
			public OptionData(string text) { m_Text = text; }
			public string text { get { return m_Text; } set { m_Text = value; } }
		}

		[SerializeField] List<OptionData> m_Options = new List<OptionData>();
		[SerializeField] int m_Value;

		protected Dropdown() { }

		public List<OptionData> options { get { return m_Options; } set { m_Options = value; } }

		public int value
		{
			get { return m_Value; }
			set { m_Value = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1)); }
		}

		public void AddOptions(List<string> options) { foreach (string s in options) m_Options.Add(new OptionData(s)); }
	}
}
