// Stand-in for the AForge.Imaging package: the filters that DFMapper uses.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace AForge.Imaging.Filters
{
    public interface IFilter
    {
        Bitmap Apply(Bitmap image);
    }

    public class FiltersSequence : List<IFilter>
    {
        /// <summary>
        /// An empty sequence returns the input bitmap itself here, whereas AForge throws for a
        /// sequence with no filters.
        /// </summary>
        public Bitmap Apply(Bitmap image)
        {
            Bitmap result = image;
            foreach (IFilter filter in this)
            {
                result = filter.Apply(result);
            }
            return result;
        }
    }

    public class ResizeBilinear : IFilter
    {
        private int newWidth;
        private int newHeight;

        public ResizeBilinear(int newWidth, int newHeight)
        {
            this.newWidth = newWidth;
            this.newHeight = newHeight;
        }

        public Bitmap Apply(Bitmap image)
        {
            // Output is always 32-bit ARGB here, whereas AForge keeps the source pixel format.
            Bitmap result = new Bitmap(newWidth, newHeight, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(result))
            using (ImageAttributes attributes = new ImageAttributes())
            {
                g.InterpolationMode = InterpolationMode.Bilinear;
                attributes.SetWrapMode(WrapMode.TileFlipXY);
                g.DrawImage(image, new Rectangle(0, 0, newWidth, newHeight), 0, 0, image.Width, image.Height, GraphicsUnit.Pixel, attributes);
            }
            return result;
        }
    }

    public class ContrastCorrection
    {
        private int factor;

        public ContrastCorrection(int factor)
        {
            this.factor = factor;
        }

        public void ApplyInPlace(Bitmap image)
        {
            for (int x = 0; x < image.Width; x++)
            {
                for (int y = 0; y < image.Height; y++)
                {
                    Color c = image.GetPixel(x, y);
                    image.SetPixel(x, y, Color.FromArgb(c.A, stretch(c.R), stretch(c.G), stretch(c.B)));
                }
            }
        }

        private int stretch(int v)
        {
            return Math.Max(0, Math.Min(255, (int)Math.Round(128 + (v - 128) * (1 + factor / 100f))));
        }
    }
}
