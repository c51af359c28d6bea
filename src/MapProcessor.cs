/*
 * Builds a styled map picture from a biome bitmap, with optional rainfall and vegetation bitmaps,
 * all first resized by the ImageScale setting. The stage methods all rewrite the shared Image
 * field, so biome() must run first because it is what assigns Image; vegetation, rainfall,
 * background, gradientOverlay and contrast then work on its result. The two private helpers change
 * the bitmap they are given in place and return that same object. Pure white pixels act as a mask
 * through most stages and are left untouched until background() fills them with the ocean floor
 * texture.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using AForge.Imaging.Filters;
using AForge.Imaging;
using DFMapper.Properties;


namespace DFMapper
{
    public class MapProcessor : IDisposable
    {
        public Bitmap Image;
        public Bitmap biomeImage;
        public Bitmap rainfallImage;
        public Bitmap vegImage;
        /// <summary>
        /// Read once per instance, so a later change to the setting does not affect bitmaps this
        /// instance has already scaled.
        /// </summary>
        float scale = Settings.Default.ImageScale;

        public MapProcessor(Bitmap biome)
        {
            this.biomeImage = biome;
            FiltersSequence scaleFilter = new FiltersSequence();
            // The cast truncates: a width of 257 at scale 2.5 gives 642. Apply returns a new
            // bitmap, and biomeImage is pointed at it.
            scaleFilter.Add(new ResizeBilinear((int) (biome.Width * scale), (int)(biome.Height * scale)));
            biomeImage = scaleFilter.Apply(biomeImage);
        }
        public MapProcessor(Bitmap biome, Bitmap rain, Bitmap veg)
        {
            this.biomeImage = biome;
            this.rainfallImage = rain;
            this.vegImage = veg;
            FiltersSequence scaleFilter = new FiltersSequence();
            // Rain and vegetation are resized to the biome's scaled size rather than their own,
            // which keeps all three pixel-aligned for the later per-pixel overlays.
            scaleFilter.Add(new ResizeBilinear((int)(biome.Width * scale), (int)(biome.Height * scale)));
            biomeImage = scaleFilter.Apply(biomeImage);
            rainfallImage = scaleFilter.Apply(rainfallImage);
            vegImage = scaleFilter.Apply(vegImage);
        }

        public void biome()
        {
            
            // Image and biomeImage now name the same bitmap, and the in-place helpers below keep
            // it that way.
            this.Image = biomeImage;
            //nomalize Hue
            for (int x = 0; x < Image.Width; x++)
            {
                for (int y = 0; y < Image.Height; y++)
                {
                    // Pixels whose hue is exactly 240 (pure blue) become white, which marks them
                    // to be skipped by the later tint, overlay and background steps.
                    if (Image.GetPixel(x, y).GetHue() == 240)
                    {
                        Image.SetPixel(x, y, Color.White);
                        continue;
                    }
                    Color orig = Image.GetPixel(x, y);
                    // Saturation 0 turns every other pixel into a grey at its original lightness.
                    HSL hslColor = new HSL((int)orig.GetHue(), 0, orig.GetBrightness());
                    Image.SetPixel(x, y, hslColor.ToRGB().Color);
                }
            }
            //tint mountain ranges
            Color mountains = Settings.Default.MountainColor;
            // With skip 255 the white pixels stay white. A grey red of 100 tinted toward a
            // mountain red of 200 gives 0.3*100 + 0.7*200 = 170.
            Image = tintTexture(Image, mountains, 0.7f, 255);
            Bitmap mountainTexture = (Bitmap)System.Drawing.Image.FromFile("mountains.jpg");

           Image =  overlayTexture(Image, mountainTexture, 0.25f, 255);
            mountainTexture.Dispose();
        }
        public void vegetation()
        {
            Bitmap forestTexture = (Bitmap)System.Drawing.Image.FromFile("forest.jpg");
            Color forests = Settings.Default.ForestColor;
            // Skip 0 leaves black vegetation pixels black, so they still work as the mask in the
            // final overlay below.
            vegImage = tintTexture(vegImage, forests, 0.6f, 0);
           vegImage = overlayTexture(vegImage, forestTexture, 0.25f);
            forestTexture.Dispose();
                  // At opacity 1 with skipOnOverlay, each pixel where vegImage is not black is
                  // copied straight onto Image. This needs biome() to have run and vegImage to be
                  // at least as large as Image.
                  Image =  overlayTexture(Image, vegImage, 1, 0, true);

        }
        public void rainfall()
        {
            // Mixes in 15% of the rainfall bitmap, but only where the map pixel is not pure white.
            Image = overlayTexture(Image, rainfallImage, 0.15f, 255);
        }
        public void background()
        {
            Bitmap oceanBase = (Bitmap)System.Drawing.Image.FromFile("oceanfloor.png"); 
            FiltersSequence scaleFilter = new FiltersSequence();
            scaleFilter.Add(new ResizeBilinear(Image.Width, Image.Height));
            // The loaded file bitmap is kept so it can be disposed once its resized copy exists.
            Bitmap oceanFile = oceanBase;
            oceanBase = scaleFilter.Apply(oceanFile);
            oceanFile.Dispose();
            for (int x = 0; x < oceanBase.Width; x++)
            {
                for (int y = 0; y < oceanBase.Height; y++)
                {
                    // White map pixels keep the ocean floor texture. Every other pixel is copied
                    // from the map, and the result replaces Image.
                    if (Image.GetPixel(x, y).R == 255 &&
                    Image.GetPixel(x, y).G == 255 &&
                    Image.GetPixel(x, y).B == 255)
                    {
                        continue;
                    }
                    oceanBase.SetPixel(x, y, Image.GetPixel(x, y));
                }
            }
            Image = oceanBase;
        }
        public void gradientOverlay()
        {
            Bitmap gradient = (Bitmap)System.Drawing.Image.FromFile("colorgradient.png");
            FiltersSequence scaleFilter = new FiltersSequence();
            scaleFilter.Add(new ResizeBilinear(Image.Width, Image.Height));
            Bitmap gradientFile = gradient;
            gradient = scaleFilter.Apply(gradientFile);
            gradientFile.Dispose();

            for (int y = 0; y < Image.Height; y++)
            {
                // Only column 6 of the resized gradient is sampled, so each row gets one tint
                // color. The image must therefore be at least 7 pixels wide.
                Color gPixel = gradient.GetPixel(6, y);
                for (int x = 0; x < Image.Width; x++)
                {
                    Color iPixel = Image.GetPixel(x, y);
                    // 90% image, 10% gradient: an image red of 200 and a gradient red of 50 give
                    // 185.
                    float newR = (0.9f) * (iPixel.R / 255f) + (0.1f) * (gPixel.R / 255f);
                    float newG = (0.9f) * (iPixel.G / 255f) + (0.1f) * (gPixel.G / 255f);
                    float newB = (0.9f) * (iPixel.B / 255f) + (0.1f) * (gPixel.B / 255f);
                    Image.SetPixel(x,y,Color.FromArgb((byte)(255*newR), (byte)(255*newG), (byte)(255*newB)));
                }
            }
            gradient.Dispose();
        }
        public void contrast()
        {
            ContrastCorrection contrast = new ContrastCorrection(20);
            contrast.ApplyInPlace(Image);
        }

        /// <summary>
        /// Blends every pixel toward color, except pixels whose R, G and B all equal skip. The
        /// blend is a convex mix, so each channel stays within 0 to 255 before the byte cast.
        /// </summary>
        private Bitmap tintTexture(Bitmap original, Color color, float opacity, int skip = 255)
        {
            for (int x = 0; x < original.Width; x++)
            {
                for (int y = 0; y < original.Height; y++)
                {
                    if (original.GetPixel(x, y).R == skip &&
                    original.GetPixel(x, y).G == skip &&
                    original.GetPixel(x, y).B == skip)
                    {
                        continue;
                    }
                    Color oPixel = original.GetPixel(x, y);
                    float newR = (1 - opacity) * (oPixel.R / 255f) + (opacity) * (color.R / 255f);
                    float newG = (1 - opacity) * (oPixel.G / 255f) + (opacity) * (color.G / 255f);
                    float newB = (1 - opacity) * (oPixel.B / 255f) + (opacity) * (color.B / 255f);
                    original.SetPixel(x, y, Color.FromArgb((byte)(255 * newR), (byte)(255 * newG), (byte)(255 * newB)));
                }
            }
            return original;
        }
        /// <summary>
        /// skipOnOverlay chooses whether the skip test reads the overlay pixel or the original
        /// pixel.
        /// </summary>
        private Bitmap overlayTexture(Bitmap original, Bitmap overlay, float opacity, int skip = 0, bool skipOnOverlay = false)
        {
            for (int x = 0; x < original.Width; x++)
            {
                for (int y = 0; y < original.Height; y++)
                {
                    Color oPixel;
                    if(skipOnOverlay)
                    {
                        oPixel = overlay.GetPixel(x, y);
                    }
                    else
                    {
                        oPixel = original.GetPixel(x,y);
                    }
                    if (oPixel.R == skip &&
                    oPixel.G == skip &&
                    oPixel.B == skip)
                    {
                        continue;
                    }
                    // Any opacity other than 1 mixes in that share of the overlay. For example,
                    // opacity 0.25 with an original red of 200 and an overlay red of 100 gives
                    // 0.75*200 + 0.25*100 = 175.
                    if(opacity != 1)
                    {
                        Color origPixel = original.GetPixel(x, y);
                        // The modulo tiles an overlay that is smaller than the original, such as a
                        // texture file.
                        Color overlayPixel = overlay.GetPixel(x%overlay.Width, y%overlay.Height);
                        float newR = (1 - opacity) * (origPixel.R / 255f) + (opacity) * (overlayPixel.R / 255f);
                        float newG = (1 - opacity) * (origPixel.G / 255f) + (opacity) * (overlayPixel.G / 255f);
                        float newB = (1 - opacity) * (origPixel.B / 255f) + (opacity) * (overlayPixel.B / 255f);
                        original.SetPixel(x, y, Color.FromArgb((byte)(255 * newR), (byte)(255 * newG), (byte)(255 * newB)));
                        continue;
                    }
                    // The opacity-1 path does no tiling, so here the overlay must cover the whole
                    // original.
                    original.SetPixel(x, y, overlay.GetPixel(x,y));
                }
            }
            return original;
        }

        internal void setRainfallImage(Bitmap rainfallImage)
        {
            this.rainfallImage = rainfallImage;
            FiltersSequence scaleFilter = new FiltersSequence();
            // Unlike the three-bitmap constructor, this scales the bitmap by its own size, so it
            // only lines up with the map if it started at the biome's size.
            scaleFilter.Add(new ResizeBilinear((int)(rainfallImage.Width * scale), (int)(rainfallImage.Height * scale)));
            this.rainfallImage = scaleFilter.Apply(rainfallImage);
        }

        internal void setVegImage(Bitmap vegImage)
        {
            this.vegImage = vegImage;
            FiltersSequence scaleFilter = new FiltersSequence();
            scaleFilter.Add(new ResizeBilinear((int)(vegImage.Width * scale), (int)(vegImage.Height*scale)));
            this.vegImage = scaleFilter.Apply(vegImage);
        }

        /// <summary>
        /// Disposes each bitmap field that is not null. Finalization is suppressed because
        /// everything is released here.
        /// </summary>
        public void Dispose()
        {
            if (this.Image != null)
            {
                this.Image.Dispose();
            }

            if (this.biomeImage != null)
            {
                this.biomeImage.Dispose();
            }

            if (this.rainfallImage != null)
            {
                this.rainfallImage.Dispose();
            }

            if (this.vegImage != null)
            {
                this.vegImage.Dispose();
            }

            GC.SuppressFinalize(this);
        }
    }
}
