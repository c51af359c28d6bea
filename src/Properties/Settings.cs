/*
 * Per-user settings shared through Default: the scale MapProcessor applies to input maps, and the
 * mountain and forest tint colours. Each falls back to its declared default until a user value is
 * saved.
 */
using System.Configuration;
using System.Drawing;

namespace DFMapper.Properties
{
    internal sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized wraps the one shared instance so its indexer can be used from several
        /// threads.
        /// </summary>
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0.5")]
        public float ImageScale
        {
            get { return (float)this["ImageScale"]; }
            set { this["ImageScale"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("Tan")]
        public Color MountainColor
        {
            get { return (Color)this["MountainColor"]; }
            set { this["MountainColor"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("ForestGreen")]
        public Color ForestColor
        {
            get { return (Color)this["ForestColor"]; }
            set { this["ForestColor"] = value; }
        }
    }
}
