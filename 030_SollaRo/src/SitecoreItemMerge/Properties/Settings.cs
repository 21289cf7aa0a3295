using System.Configuration;

namespace SollaRo.SitecoreItemMerge.Properties
{
    /// <summary>
    /// User settings of the merge tool: where the field editor dialog was last placed.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        private static Settings defaultInstance = (Settings)Synchronized(new Settings());

        public static Settings Default
        {
            get { return defaultInstance; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int FieldEditorTop
        {
            get { return (int)this["FieldEditorTop"]; }
            set { this["FieldEditorTop"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("100")]
        public int FieldEditorLeft
        {
            get { return (int)this["FieldEditorLeft"]; }
            set { this["FieldEditorLeft"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("900")]
        public int FieldEditorWidth
        {
            get { return (int)this["FieldEditorWidth"]; }
            set { this["FieldEditorWidth"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("350")]
        public int FieldEditorHeight
        {
            get { return (int)this["FieldEditorHeight"]; }
            set { this["FieldEditorHeight"] = value; }
        }
    }
}
