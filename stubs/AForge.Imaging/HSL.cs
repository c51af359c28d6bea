// Stand-in for the AForge.Imaging package: the HSL colour and its conversion to RGB.
using System;
using System.Drawing;

namespace AForge.Imaging
{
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
        public int Hue;
        public float Saturation;
        public float Luminance;

        public HSL(int hue, float saturation, float luminance)
        {
            Hue = hue;
            Saturation = saturation;
            Luminance = luminance;
        }

        public RGB ToRGB()
        {
            float q = Luminance < 0.5f ? Luminance * (1 + Saturation) : Luminance + Saturation - Luminance * Saturation;
            float p = 2 * Luminance - q;
            float h = Hue / 360f;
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
