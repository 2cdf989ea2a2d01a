/*
 * Converts Unity colours to and from the six-sector HSV model, so a caller can change one
 * component, such as brightness, and convert back with alpha carried through unchanged.
 */
namespace Crashers
{
    using UnityEngine;

    /// <summary>
    /// A colour by hue, saturation and brightness (each 0..1) and alpha; the car lights set their brightness this way.
    /// </summary>
    public struct HSBColor
    {
        public float h;
        public float s;
        public float b;
        public float a;

        public HSBColor(float h, float s, float b, float a)
        {
            this.h = h;
            this.s = s;
            this.b = b;
            this.a = a;
        }

        public static HSBColor FromColor(Color color)
        {
            float max = Mathf.Max(color.r, Mathf.Max(color.g, color.b));
            float min = Mathf.Min(color.r, Mathf.Min(color.g, color.b));
            float delta = max - min;

            float hue = 0f;
            if (delta > 0f)
            {
                // Hue is first measured in sixths from whichever channel is largest, red winning
                // ties; e.g. (1,0,0.5) gives (0-0.5)/1 = -0.5.
                if (max == color.r)
                {
                    hue = (color.g - color.b) / delta;
                }
                else if (max == color.g)
                {
                    hue = 2f + (color.b - color.r) / delta;
                }
                else
                {
                    hue = 4f + (color.r - color.g) / delta;
                }
                hue /= 6f;
                // Negative hues wrap into 0..1: the -0.5 above becomes -0.0833 after the division,
                // then 0.9167.
                if (hue < 0f)
                {
                    hue += 1f;
                }
            }

            // Saturation is delta over max, set to 0 for black so there is no division by zero.
            return new HSBColor(hue, max > 0f ? delta / max : 0f, max, color.a);
        }

        public Color ToColor()
        {
            float brightness = Mathf.Clamp01(b);
            float saturation = Mathf.Clamp01(s);
            // Zero saturation is grey, whatever the hue.
            if (saturation <= 0f)
            {
                return new Color(brightness, brightness, brightness, a);
            }

            // Hue is wrapped into 0..1 and split into a sector 0-5 and a fraction; 0.9167 gives
            // sector 5.5, index 5 and fraction 0.5, so the default case returns (1, 0, 0.5).
            float sector = (h - Mathf.Floor(h)) * 6f;
            int index = (int)Mathf.Floor(sector);
            float fraction = sector - index;
            float p = brightness * (1f - saturation);
            float q = brightness * (1f - saturation * fraction);
            float t = brightness * (1f - saturation * (1f - fraction));

            switch (index)
            {
                case 0: return new Color(brightness, t, p, a);
                case 1: return new Color(q, brightness, p, a);
                case 2: return new Color(p, brightness, t, a);
                case 3: return new Color(p, q, brightness, a);
                case 4: return new Color(t, p, brightness, a);
                default: return new Color(brightness, p, q, a);
            }
        }
    }
}
