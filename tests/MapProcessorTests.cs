/*
 * Tests each MapProcessor step on a map with water on the left and land on the right. Chosen
 * pixels are compared with colours rebuilt from the textures, the Settings colours and the blend
 * fraction each step is expected to use. mix gives that blend per channel, and near allows one
 * step per channel and requires full opacity. The last test checks scaling by ImageScale in the
 * three-map constructor and in setVegImage.
 */
using System.Drawing;
using DFMapper.Properties;
using Xunit;

namespace DFMapper.Tests
{
    // Maps of 32x16 with uniform halves, scaled by the default ImageScale 0.5 to 16x8;
    // pixel (2, 4) lies in the left half and (13, 4) in the right one.
    public class MapProcessorTests
    {
        static readonly Color land = Color.FromArgb(200, 100, 50);
        static readonly Color veg = Color.FromArgb(60, 200, 60);

        static MapProcessor waterAndLand()
        {
            return new MapProcessor(Maps.halves(32, 16, Color.Blue, land));
        }

        /// <summary>
        /// Only the top-left pixel is read. The name resolves against the working directory, so the
        /// texture files must be there when the tests run.
        /// </summary>
        static Color texture(string name)
        {
            using (Bitmap map = new Bitmap(name))
            {
                return map.GetPixel(0, 0);
            }
        }

        static Color mix(Color a, Color b, float amount)
        {
            // Truncating blend: 200 and 100 mixed at 0.25 give 255 * (0.75 * 200 / 255 + 0.25 *
            // 100 / 255), about 175, but float error may leave 174 after the cast.
            return Color.FromArgb((int)(255 * ((1 - amount) * a.R / 255f + amount * b.R / 255f)),
                (int)(255 * ((1 - amount) * a.G / 255f + amount * b.G / 255f)),
                (int)(255 * ((1 - amount) * a.B / 255f + amount * b.B / 255f)));
        }

        static void near(Color expected, Color actual)
        {
            Assert.True(System.Math.Abs(expected.R - actual.R) <= 1 && System.Math.Abs(expected.G - actual.G) <= 1 &&
                System.Math.Abs(expected.B - actual.B) <= 1 && actual.A == 255, expected + " is not " + actual);
        }

        static void assertForest(MapProcessor processor)
        {
            Assert.Equal(Color.White.ToArgb(), processor.Image.GetPixel(2, 4).ToArgb());
            // The land pixel expected after vegetation is the vegetation colour moved 60% toward
            // ForestColor, then 25% toward the forest texture.
            near(mix(mix(veg, Settings.Default.ForestColor, 0.6f), texture("forest.jpg"), 0.25f), processor.Image.GetPixel(13, 4));
        }

        [Fact]
        public void biomeWhitensWaterAndTintsTheGreyOfLand()
        {
            using (MapProcessor processor = waterAndLand())
            {
                processor.biome();
                Assert.Equal(new Size(16, 8), processor.Image.Size);
                Assert.Equal(Color.White.ToArgb(), processor.Image.GetPixel(2, 4).ToArgb());
                // 125 equals (200 + 50) / 2, the mean of land's largest and smallest channels, so
                // the expected grey keeps land's lightness before the 70% mountain tint and the
                // 25% texture blend.
                Color grey = Color.FromArgb(125, 125, 125);
                near(mix(mix(grey, Settings.Default.MountainColor, 0.7f), texture("mountains.jpg"), 0.25f), processor.Image.GetPixel(13, 4));
            }
        }

        [Fact]
        public void vegetationReplacesTheMapWhereTheVegetationMapIsNotBlack()
        {
            using (MapProcessor processor = waterAndLand())
            {
                // Black marks no vegetation, so the water half must stay the white that biome gave
                // it.
                processor.setVegImage(Maps.halves(32, 16, Color.Black, veg));
                processor.biome();
                processor.vegetation();
                assertForest(processor);
            }
        }

        [Fact]
        public void rainfallMixesInAllButWhite()
        {
            using (MapProcessor processor = waterAndLand())
            {
                // Both halves are grey, so only the white water pixel shows that white is skipped;
                // land moves 15% toward Color.Gray (128, 128, 128).
                processor.setRainfallImage(Maps.halves(32, 16, Color.Gray, Color.Gray));
                processor.biome();
                Color before = processor.Image.GetPixel(13, 4);
                processor.rainfall();
                Assert.Equal(Color.White.ToArgb(), processor.Image.GetPixel(2, 4).ToArgb());
                near(mix(before, Color.Gray, 0.15f), processor.Image.GetPixel(13, 4));
            }
        }

        [Fact]
        public void backgroundPutsTheOceanFloorUnderWhite()
        {
            using (MapProcessor processor = waterAndLand())
            {
                processor.biome();
                Color before = processor.Image.GetPixel(13, 4);
                processor.background();
                // Water, already white after biome, becomes the ocean floor texture, while land
                // must keep its exact colour.
                Assert.Equal(texture("oceanfloor.png").ToArgb(), processor.Image.GetPixel(2, 4).ToArgb());
                Assert.Equal(before.ToArgb(), processor.Image.GetPixel(13, 4).ToArgb());
            }
        }

        [Fact]
        public void gradientOverlayMixesInTenPercentOfTheGradient()
        {
            using (MapProcessor processor = waterAndLand())
            {
                processor.biome();
                processor.background();
                Color before = processor.Image.GetPixel(13, 4);
                processor.gradientOverlay();
                near(mix(before, texture("colorgradient.png"), 0.1f), processor.Image.GetPixel(13, 4));
            }
        }

        [Fact]
        public void contrastMovesLightAndDarkApart()
        {
            using (MapProcessor processor = waterAndLand())
            {
                processor.biome();
                processor.background();
                // After background the water pixel holds the ocean floor; contrast is expected to
                // darken it and lighten the land pixel.
                Color dark = processor.Image.GetPixel(2, 4);
                Color light = processor.Image.GetPixel(13, 4);
                processor.contrast();
                Assert.True(processor.Image.GetPixel(2, 4).GetBrightness() < dark.GetBrightness());
                Assert.True(processor.Image.GetPixel(13, 4).GetBrightness() > light.GetBrightness());
            }
        }

        [Fact]
        public void threeMapConstructorScalesByTheSetting()
        {
            float scale = Settings.Default.ImageScale;
            // Settings.Default is shared, so the scale is put back in finally even when an
            // assertion fails.
            Settings.Default.ImageScale = 0.25f;
            try
            {
                Bitmap vegMap = Maps.halves(64, 32, Color.Black, veg);
                using (MapProcessor processor = new MapProcessor(Maps.halves(64, 32, Color.Blue, land), Maps.halves(64, 32, Color.Gray, Color.Gray), vegMap))
                {
                    // A scale of 0.25 turns the 64x32 maps into 16x8, the same pixel grid that
                    // assertForest reads.
                    Size size = new Size(16, 8);
                    Assert.Equal(new[] { size, size, size }, new[] { processor.biomeImage.Size, processor.rainfallImage.Size, processor.vegImage.Size });
                    processor.setVegImage(vegMap);
                    Assert.Equal(size, processor.vegImage.Size);
                    processor.biome();
                    processor.vegetation();
                    assertForest(processor);
                }
            }
            finally
            {
                Settings.Default.ImageScale = scale;
            }
        }
    }
}
