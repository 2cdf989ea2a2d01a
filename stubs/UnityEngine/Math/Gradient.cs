// Stand-in for Unity (UnityEngine): Gradient with GradientColorKey and GradientAlphaKey: colour and alpha keys blended
// linearly over 0..1 (white by default).
using System;

namespace UnityEngine
{
	[Serializable]
	public class Gradient
	{
		/// <summary>
		/// These are the gradient's own arrays, so changing one element changes the gradient. In
		/// Unity, colorKeys and alphaKeys return copies that must be assigned back.
		/// </summary>
		public GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
		public GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };

		public Color Evaluate(float time)
		{
			Color c = Color.white;
			int count = colorKeys == null ? 0 : colorKeys.Length;
			if (count > 0)
			{
				int i = 0;
				while (i < count && colorKeys[i].time < time) i++;
				if (i == 0) c = colorKeys[0].color;
				else if (i == count) c = colorKeys[count - 1].color;
				else
				{
					GradientColorKey k0 = colorKeys[i - 1], k1 = colorKeys[i];
					float t = k1.time > k0.time ? (time - k0.time) / (k1.time - k0.time) : 1f;
					c = new Color(
						Mathf.Lerp(k0.color.r, k1.color.r, t),
						Mathf.Lerp(k0.color.g, k1.color.g, t),
						Mathf.Lerp(k0.color.b, k1.color.b, t));
				}
			}
			c.a = 1f;
			count = alphaKeys == null ? 0 : alphaKeys.Length;
			if (count > 0)
			{
				int i = 0;
				while (i < count && alphaKeys[i].time < time) i++;
				if (i == 0) c.a = alphaKeys[0].alpha;
				else if (i == count) c.a = alphaKeys[count - 1].alpha;
				else
				{
					GradientAlphaKey k0 = alphaKeys[i - 1], k1 = alphaKeys[i];
					float t = k1.time > k0.time ? (time - k0.time) / (k1.time - k0.time) : 1f;
					c.a = Mathf.Lerp(k0.alpha, k1.alpha, t);
				}
			}
			return c;
		}
	}

	public struct GradientColorKey
	{
		public Color color;
		public float time;

		public GradientColorKey(Color col, float time)
		{
			color = col;
			this.time = time;
		}
	}

	public struct GradientAlphaKey
	{
		public float alpha;
		public float time;

		public GradientAlphaKey(float alpha, float time)
		{
			this.alpha = alpha;
			this.time = time;
		}
	}
}
