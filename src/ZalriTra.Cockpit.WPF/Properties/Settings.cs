/*
 * Holds the persisted user settings as typed properties over ApplicationSettingsBase's
 * string-keyed indexer. Each key is the property's own name through nameof, so renaming a property
 * also renames its key, and a value stored under the old name is no longer read. Every property is
 * user-scoped. When nothing is stored yet, its DefaultSettingValue text (such as "100" or "False")
 * is converted to the property's type on first read.
 */
using System.Configuration;

namespace ZalriTra.Cockpit.WPF.Properties
{
    /// <summary>
    /// The user's window layout and update choice, kept between runs in the user's user.config;
    /// the defaults match the fallback layout of MainWindow.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        /// <summary>
        /// Synchronized marks the instance so that its indexer locks on each access, and it returns
        /// that same object, which is why the cast back to Settings succeeds.
        /// </summary>
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Top
        {
            // The cast unboxes the stored object, which holds a double because the setting's type
            // is taken from this property's declared type.
            get => (double)this[nameof(Top)];
            set => this[nameof(Top)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public double Left
        {
            get => (double)this[nameof(Left)];
            set => this[nameof(Left)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("600")]
        public double Height
        {
            get => (double)this[nameof(Height)];
            set => this[nameof(Height)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("900")]
        public double Width
        {
            get => (double)this[nameof(Width)];
            set => this[nameof(Width)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("200")]
        public double LeftPaneWidth
        {
            get => (double)this[nameof(LeftPaneWidth)];
            set => this[nameof(LeftPaneWidth)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool Maximized
        {
            get => (bool)this[nameof(Maximized)];
            set => this[nameof(Maximized)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AutomaticUpdate
        {
            get => (bool)this[nameof(AutomaticUpdate)];
            set => this[nameof(AutomaticUpdate)] = value;
        }

        [UserScopedSetting]
        [DefaultSettingValue("https://updates.example/products/orario-cockpit/manual")]
        public string CockpitManualUrl
        {
            get => (string)this[nameof(CockpitManualUrl)];
            set => this[nameof(CockpitManualUrl)] = value;
        }
    }
}
