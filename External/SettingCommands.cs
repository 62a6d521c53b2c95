using System.Globalization;
using IxsaTia;
using IxsaTia.UnitermData;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the options window, which is not part of the game yet.
    /// </summary>
    public class SettingCommands
    {
        /// <summary>
        /// Typed with a name alone, reads the setting. Typed with a value, sets it as the options
        /// window does (current values to the temp copies, the one temp copy changed, temp copies
        /// back to current), applies the display settings and saves the settings file. Hidden
        /// settings have no temp copy that goes back, so they are set directly.
        /// </summary>
        [Command( "setting", "Reads or sets a setting, and saves the settings", "name [value]" )]
        public static string Setting( string Name, string Value = "" )
        {
            ZenmevelSetting setting = ZenmevelSettingTable.Instance.LookupByName[Name];
            if ( setting == null )
                return "No setting named " + Name;
            GameSettings settings = GameSettings.Current;
            if ( Value.Length > 0 )
            {
                ZenmevelSettingTable.Instance.CopyCurrentValuesToTemp();
                switch ( setting.Type )
                {
                    case ZenmevelSettingType.BoolToggle:
                        setting.TempValue_Bool = bool.Parse( Value );
                        break;
                    case ZenmevelSettingType.IntTextbox:
                        setting.TempValue_String = Value;
                        break;
                    case ZenmevelSettingType.IntSlider:
                    case ZenmevelSettingType.IntDropdown:
                        setting.TempValue_Int = int.Parse( Value, CultureInfo.InvariantCulture );
                        break;
                    case ZenmevelSettingType.FloatSlider:
                        setting.TempValue_Float = float.Parse( Value, CultureInfo.InvariantCulture );
                        break;
                    case ZenmevelSettingType.BoolHidden:
                        settings.SetBoolBySetting( setting, bool.Parse( Value ) );
                        break;
                    case ZenmevelSettingType.IntHidden:
                        settings.SetIntBySetting( setting, int.Parse( Value, CultureInfo.InvariantCulture ) );
                        break;
                    case ZenmevelSettingType.FloatHidden:
                        settings.SetFloatBySetting( setting, float.Parse( Value, CultureInfo.InvariantCulture ) );
                        break;
                    case ZenmevelSettingType.FIntHidden:
                        settings.SetFIntBySetting( setting, FInt.CreateFromDoubleNonSim( double.Parse( Value, CultureInfo.InvariantCulture ) ) );
                        break;
                    case ZenmevelSettingType.StringHidden:
                        settings.SetStringBySetting( setting, Value );
                        break;
                }
                ZenmevelSettingTable.Instance.CopyTempValuesToCurrent();
                settings.DoGraphicsSettingsNeedARefresh = true;
                settings.RefreshGraphicsSettings();
                GameSettings.SaveToDisk();
            }
            switch ( setting.Type )
            {
                case ZenmevelSettingType.BoolToggle:
                case ZenmevelSettingType.BoolHidden:
                    return Name + " = " + settings.GetBoolBySetting( setting );
                case ZenmevelSettingType.FloatSlider:
                case ZenmevelSettingType.FloatHidden:
                    return Name + " = " + settings.GetFloatBySetting( setting ).ToString( CultureInfo.InvariantCulture );
                case ZenmevelSettingType.FIntHidden:
                    return Name + " = " + settings.GetFIntBySetting( setting );
                case ZenmevelSettingType.StringHidden:
                    return Name + " = " + settings.GetStringBySetting( setting );
                default:
                    return Name + " = " + settings.GetIntBySetting( setting );
            }
        }
    }
}
