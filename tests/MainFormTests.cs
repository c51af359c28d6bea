/*
 * Checks MainForm end to end. Three 32x16 two-colour maps are written to a fresh temporary folder,
 * opened through the form's internal methods, rendered twice and saved. The test expects a 16x8
 * image, equal pixels from both renders, and a saved PNG that reads back the same. Parallel test
 * runs are off for the assembly, so the ImageScale change in MapProcessorTests cannot reach a test
 * running at the same time.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DFMapper.Tests
{
    public static class Maps
    {
        // A bitmap whose left half is one colour and right half another.
        public static Bitmap halves(int width, int height, Color left, Color right)
        {
            Bitmap map = new Bitmap(width, height);
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    // With an odd width the middle column goes right: width 5 gives width / 2 = 2,
                    // so only columns 0 and 1 are left.
                    map.SetPixel(x, y, x < width / 2 ? left : right);
                }
            }
            return map;
        }

        public static int[] pixels(Bitmap map)
        {
            int[] result = new int[map.Width * map.Height];
            for (int i = 0; i < result.Length; i++)
            {
                // Pixels are read row by row: on a 16-pixel-wide map, index 17 reads (1, 1).
                // ToArgb makes the arrays comparable by value.
                result[i] = map.GetPixel(i % map.Width, i / map.Width).ToArgb();
            }
            return result;
        }
    }

    public class MainFormTests
    {
        [Fact]
        public void rendersAndSavesTheOpenedMaps()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string biome = Path.Combine(dir, "biome.png"), rain = Path.Combine(dir, "rain.png");
            string veg = Path.Combine(dir, "veg.png"), map = Path.Combine(dir, "map.png");
            Maps.halves(32, 16, Color.Blue, Color.Olive).Save(biome);
            Maps.halves(32, 16, Color.White, Color.Gray).Save(rain);
            Maps.halves(32, 16, Color.Black, Color.Green).Save(veg);
            using (MainForm form = new MainForm())
            {
                form.Show();
                Assert.False(form.renderItem.Enabled);
                form.openBiome(biome);
                form.openRainfall(rain);
                form.openVegetation(veg);
                form.render();
                // Pixels are copied to ints before the second render, which disposes the processor
                // whose image this is.
                int[] first = Maps.pixels((Bitmap)form.picture.Image);
                form.render();
                Bitmap shown = (Bitmap)form.picture.Image;
                Assert.Equal(new Size(16, 8), shown.Size);
                Assert.Equal(first, Maps.pixels(shown));
                form.save(map);
                using (Bitmap saved = new Bitmap(map))
                {
                    Assert.Equal(first, Maps.pixels(saved));
                }
            }
            Directory.Delete(dir, true);
        }
    }
}
