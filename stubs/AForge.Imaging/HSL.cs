// Stand-in for the AForge.Imaging package: the HSL colour and its conversion to RGB.
using System;
using System.Drawing;

namespace AForge.Imaging
{
    /// <summary>
    /// Only a Color is held here, whereas AForge's RGB also has Red, Green, Blue and Alpha fields.
    /// </summary>
    public class RGB
    {
        public Color Color;

        public RGB(Color color)
        {
            Color = color;
        }
    }

    public class HSL
    {
        private int hue;
        private float saturation;
        private float luminance;

        public HSL(int hue, float saturation, float luminance)
        {
            this.hue = hue;
            this.saturation = saturation;
            this.luminance = luminance;
        }

        public RGB ToRGB()
        {
            float q = luminance < 0.5f ? luminance * (1 + saturation) : luminance + saturation - luminance * saturation;
            float p = 2 * luminance - q;
            float h = hue / 360f;
            return new RGB(Color.FromArgb(channel(p, q, h + 1 / 3f), channel(p, q, h), channel(p, q, h - 1 / 3f)));
        }

        private static int channel(float p, float q, float t)
        {
            t = t < 0 ? t + 1 : (t > 1 ? t - 1 : t);
            float v = t < 1 / 6f ? p + (q - p) * 6 * t : t < 0.5f ? q : t < 2 / 3f ? p + (q - p) * (2 / 3f - t) * 6 : p;
            return (int)Math.Round(v * 255);
        }
    }
}
