/*
 * Loads up to three map images, runs them through MapProcessor, and shows and saves the result.
 * Menu clicks reach openMap, whose file dialog passes the chosen path to openBiome, openRainfall
 * or openVegetation; each of these keeps its bitmap in a field. render needs the biome map, adds
 * the other two only when they are loaded, and replaces the previous processor. save writes that
 * processor's image. Render is enabled once a biome map is loaded, and Save once a render has run.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace DFMapper
{
    public class MainForm : Form
    {
        internal PictureBox picture = new PictureBox();
        internal ToolStripItem renderItem;
        internal ToolStripItem saveItem;
        private Bitmap biomeMap;
        private Bitmap rainfallMap;
        private Bitmap vegMap;
        /// <summary>
        /// Processor of the latest render; its Image is both the picture shown and what save
        /// writes.
        /// </summary>
        private MapProcessor processor;

        public MainForm()
        {
            Text = "DFMapper";
            ClientSize = new Size(800, 600);
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("Biome map...", null, (s, e) => openMap(openBiome));
            menu.Items.Add("Rainfall map...", null, (s, e) => openMap(openRainfall));
            menu.Items.Add("Vegetation map...", null, (s, e) => openMap(openVegetation));
            renderItem = menu.Items.Add("Render", null, (s, e) => render());
            saveItem = menu.Items.Add("Save...", null, (s, e) => saveMap());
            renderItem.Enabled = false;
            saveItem.Enabled = false;
            picture.Dock = DockStyle.Fill;
            picture.SizeMode = PictureBoxSizeMode.Zoom;
            // The filled picture box is added before the menu, so WinForms docks the menu first
            // and the picture takes only the area below it.
            Controls.Add(picture);
            Controls.Add(menu);
            MainMenuStrip = menu;
        }

        private void openMap(Action<string> open)
        {
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = "Maps (*.bmp, *.png, *.jpg)|*.bmp;*.png;*.jpg";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    open(dialog.FileName);
                }
            }
        }

        private void saveMap()
        {
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = "PNG (*.png)|*.png";
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    save(dialog.FileName);
                }
            }
        }

        internal void openBiome(string path)
        {
            biomeMap = new Bitmap(path);
            renderItem.Enabled = true;
        }

        internal void openRainfall(string path)
        {
            rainfallMap = new Bitmap(path);
        }

        internal void openVegetation(string path)
        {
            vegMap = new Bitmap(path);
        }

        internal void render()
        {
            // The shown image belongs to the old processor, so it is detached before that
            // processor is disposed.
            picture.Image = null;
            if (processor != null)
            {
                processor.Dispose();
            }
            processor = new MapProcessor(biomeMap);
            if (rainfallMap != null)
            {
                processor.setRainfallImage(rainfallMap);
            }
            if (vegMap != null)
            {
                processor.setVegImage(vegMap);
            }
            processor.biome();
            if (vegMap != null)
            {
                processor.vegetation();
            }
            // Rainfall runs before background because rainfall leaves white pixels alone and
            // background then swaps white for the ocean floor, so water gets no rainfall tint.
            if (rainfallMap != null)
            {
                processor.rainfall();
            }
            processor.background();
            processor.gradientOverlay();
            processor.contrast();
            picture.Image = processor.Image;
            saveItem.Enabled = true;
        }

        internal void save(string path)
        {
            // PNG is written whatever extension the chosen path has.
            processor.Image.Save(path, ImageFormat.Png);
        }
    }
}
