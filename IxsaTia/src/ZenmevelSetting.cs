/*
 * Defines game settings loaded from XML and moves their values between GameSettings.Current and
 * per-row temp fields used by an options window. NodeProcessor reads the type, then the default,
 * min and max keys in the form that type needs. It indexes each row in LookupByName and adds
 * non-hidden types to VisibleRows. CopyCurrentValuesToTemp fills every row's temp fields before
 * editing, and CopyTempValuesToCurrent writes them back, validating and rounding as it goes.
 * Resolution dropdowns store an index into ZenmevelUI.SupportedResolutions and also set the
 * matching width and height settings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelSetting : ZenmevelDynamicTableRow
	{
        public ZenmevelSettingType Type;
        public Boolean DefaultBoolValue;
        public Int32 DefaultIntValue;
        /// <summary>
        /// A MaxIntValue of 0 or less means no upper bound when text-box input is applied.
        /// </summary>
        public Int32 MinIntValue;
        public Int32 MaxIntValue;
        public Single DefaultFloatValue;
        public Single MinFloatValue;
        public Single MaxFloatValue;
        /// <summary>
        /// Used only when a FloatSlider value is written back.
        /// </summary>
        public ZenmevelSettingRoundingType RoundingType;
        public FInt DefaultFIntValue;
        public String DefaultStringValue;
        public FInt MinFIntValue;
        public FInt MaxFIntValue;
        public GameVersion DefaultShouldOverrideUserValueIfOlderThanVersion;

        public String Description = String.Empty;
        public String DropdownSubType = String.Empty;

        #region TempValues that are used in the options window for controlling the settings

        /// <summary>
        /// Temp fields hold edits until CopyTempValueToCurrent runs; an IntTextbox keeps its value
        /// as text in TempValue_String so invalid input can be rejected when applied.
        /// </summary>
        public Int32 TempValue_Int;
        public Boolean TempValue_Bool;
        public String TempValue_String = String.Empty;
        public Single TempValue_Float;
        public FInt TempValue_FInt;
        #endregion

        public String Category;
        public Boolean Deprecated = false;

        public ZenmevelSetting()
        {}

        public void CopyCurrentValueToTemp()
        {
            switch (Type)
            {
                case ZenmevelSettingType.BoolToggle:
                case ZenmevelSettingType.BoolHidden:
                    this.TempValue_Bool = GameSettings.Current.GetBoolBySetting(this);
                    break;
                case ZenmevelSettingType.IntTextbox:
                    // Text boxes are edited as strings, so the int is converted here and parsed
                    // back when applied.
                    this.TempValue_String = GameSettings.Current.GetIntBySetting(this).ToString();
                    break;
                case ZenmevelSettingType.FloatSlider:
                case ZenmevelSettingType.FloatHidden:
                    this.TempValue_Float = GameSettings.Current.GetFloatBySetting(this);
                    break;
                case ZenmevelSettingType.IntHidden:
                case ZenmevelSettingType.IntSlider:
                    this.TempValue_Int = GameSettings.Current.GetIntBySetting(this);
                    break;
                case ZenmevelSettingType.FIntHidden:
                    this.TempValue_FInt = GameSettings.Current.GetFIntBySetting(this);
                    break;
                case ZenmevelSettingType.IntDropdown:
                    //special case -- resolution is a specific type of int that is really a point
                    if ( DropdownSubType == "Resolution" )
                    {
                        // The dropdown index is found by matching the current fullscreen width and
                        // height against SupportedResolutions; if nothing matches, index 0 is
                        // used.
                        Int32 CurrentResolutionWidth = GameSettings.Current.GetInt(ZenmevelIntSetting_Universal.FullscreenWidth);
                        Int32 CurrentResolutionHeight = GameSettings.Current.GetInt(ZenmevelIntSetting_Universal.FullscreenHeight);
                        Int32 TempResInt = 0;
                        for (Int32 i = 0; i < ZenmevelUI.SupportedResolutions.Count; i++ )
                        {
                            ZenmevelPoint ThisResolution = ZenmevelUI.SupportedResolutions[i];
                            if ( ThisResolution.X == CurrentResolutionWidth && ThisResolution.Y == CurrentResolutionHeight )
                            {
                                TempResInt = i;
                                break;
                            }
                        }
                        this.TempValue_Int = TempResInt;
                    }
                    else if ( DropdownSubType == "CameraMain_ZoomType" )
                    {
                        this.TempValue_Int = GameSettings.Current.GetIntBySetting(this);
                    }
                    else if ( DropdownSubType == "CameraGalaxy_ZoomType" )
                    {
                        this.TempValue_Int = GameSettings.Current.GetIntBySetting(this);
                    }
                    else
                    {
                        this.TempValue_Int = GameSettings.Current.GetIntBySetting(this);
                    }
                    break;
                // String settings copy nothing; TempValue_String serves only IntTextbox.
                case ZenmevelSettingType.StringHidden:
                    break;
            }


        }
        /// <summary>
        /// Only types with a case below are written back; BoolHidden, FloatHidden, FIntHidden,
        /// StringHidden and IntHidden leave the stored value as it was.
        /// </summary>
        public void CopyTempValueToCurrent()
        {
            switch (Type)
            {
                case ZenmevelSettingType.BoolToggle:
                    GameSettings.Current.SetBoolBySetting(this, this.TempValue_Bool);
                    break;
                case ZenmevelSettingType.IntTextbox:
                    // Text that fails to parse, is below MinIntValue, or is above a positive
                    // MaxIntValue is ignored without a message. With Min 1 and Max 100, "150" is
                    // dropped and "50" is stored; with Max 0, "5000" is stored.
                    if (Int32.TryParse(this.TempValue_String, out Int32 BackOut))
                    {
                        if (BackOut >= this.MinIntValue)
                            if (MaxIntValue <= 0 || BackOut <= this.MaxIntValue)
                                GameSettings.Current.SetIntBySetting(this, BackOut);
                    }
                    break;
                case ZenmevelSettingType.FloatSlider:
                    switch (RoundingType)
                    {
                        // Rounds to one decimal: 0.46 becomes 4.6, rounds to 5, then gives 0.5.
                        // Mathf.Round sends exact halves to the even integer, so 0.25 gives 2.5,
                        // then 2, then 0.2.
                        case ZenmevelSettingRoundingType.Tenths:
                            TempValue_Float *= 10;
                            TempValue_Float = Mathf.Round(TempValue_Float);
                            TempValue_Float /= 10;
                            break;
                    }
                    GameSettings.Current.SetFloatBySetting(this, this.TempValue_Float);
                    break;
                case ZenmevelSettingType.IntSlider:
                    GameSettings.Current.SetIntBySetting(this, this.TempValue_Int);
                    break;
                case ZenmevelSettingType.IntDropdown:
                    //special case -- resolution is a specific type of int that is really a point
                    if ( DropdownSubType == "Resolution" )
                    {
                        // The index is stored first, and width and height are set only when it
                        // falls inside SupportedResolutions, so an out-of-range index changes
                        // nothing else.
                        GameSettings.Current.SetIntBySetting(this, this.TempValue_Int);
                        if (this.TempValue_Int >= 0 && this.TempValue_Int < ZenmevelUI.SupportedResolutions.Count)
                        {
                            ZenmevelPoint Resolution = ZenmevelUI.SupportedResolutions[this.TempValue_Int];
                            GameSettings.Current.SetInt(ZenmevelIntSetting_Universal.FullscreenWidth, Resolution.X);
                            GameSettings.Current.SetInt(ZenmevelIntSetting_Universal.FullscreenHeight, Resolution.Y);
                        }
                    }
                    else if ( DropdownSubType == "CameraMain_ZoomType" )
                    {
                        GameSettings.Current.SetIntBySetting(this, this.TempValue_Int);
                    }
                    else if ( DropdownSubType == "CameraGalaxy_ZoomType" )
                    {
                        GameSettings.Current.SetIntBySetting(this, this.TempValue_Int);
                    }
                    else
                    {
                        GameSettings.Current.SetIntBySetting(this, this.TempValue_Int);
                    }
                    break;
                case ZenmevelSettingType.IntHidden:
                    break;
            }
        }
	}
	public class ZenmevelSettingTable : ZenmevelDynamicTable<ZenmevelSetting>
	{
		public static readonly ZenmevelSettingTable Instance = new ZenmevelSettingTable();

        /// <summary>
        /// Set by DoPostInitializationLogic once the table has loaded; nothing here resets it.
        /// </summary>
        public Boolean SettingsValuesHaveBeenInitialized;
        public List<ZenmevelSetting> VisibleRows = new List<ZenmevelSetting>();
        public ZenmevelSparseLookup<String, ZenmevelSetting> LookupByName = new ZenmevelSparseLookup<String, ZenmevelSetting>();
        public ZenmevelSettingTable()
            : base("Setting", ZenmevelDynamicTableType.XMLDirectory, true, false)
        { }
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, ZenmevelSetting TypeDataObject)
        {
            // Type is read first because it decides which value keys follow.
            Data.FillEnum<ZenmevelSettingType>("type", ref TypeDataObject.Type, true);
            switch (TypeDataObject.Type)
            {
                case ZenmevelSettingType.BoolToggle:
                case ZenmevelSettingType.BoolHidden:
                    Data.Fill("default", ref TypeDataObject.DefaultBoolValue, false);
                    break;
                case ZenmevelSettingType.IntTextbox:
                case ZenmevelSettingType.IntHidden:
                case ZenmevelSettingType.IntDropdown:
                case ZenmevelSettingType.IntSlider:
                    // Int, float and FInt types share the default, min and max keys, and each
                    // reads them into the fields for its own kind.
                    Data.Fill("default", ref TypeDataObject.DefaultIntValue, false);
                    Data.Fill("min", ref TypeDataObject.MinIntValue, false);
                    Data.Fill("max", ref TypeDataObject.MaxIntValue, false);
                    break;
                case ZenmevelSettingType.FloatSlider:
                case ZenmevelSettingType.FloatHidden:
                    Data.Fill("default", ref TypeDataObject.DefaultFloatValue, false);
                    Data.Fill("min", ref TypeDataObject.MinFloatValue, false);
                    Data.Fill("max", ref TypeDataObject.MaxFloatValue, false);
                    break;
                case ZenmevelSettingType.FIntHidden:
                    Data.Fill("default", ref TypeDataObject.DefaultFIntValue, false);
                    Data.Fill("min", ref TypeDataObject.MinFIntValue, false);
                    Data.Fill("max", ref TypeDataObject.MaxFIntValue, false);
                    break;
                case ZenmevelSettingType.StringHidden:
                    Data.Fill("default", ref TypeDataObject.DefaultStringValue, false);
                    break;
            }
            Data.Fill<GameVersion>("default_should_override_user_value_if_older_than_version", GameVersionTable.Instance, ref TypeDataObject.DefaultShouldOverrideUserValueIfOlderThanVersion, false, null);

            Data.Fill("description", ref TypeDataObject.Description, false);
            Data.Fill("dropdown_sub_type", ref TypeDataObject.DropdownSubType, false);

            Data.FillEnum<ZenmevelSettingRoundingType>("rounding_type", ref TypeDataObject.RoundingType, false);
            Data.Fill("category", ref TypeDataObject.Category, false);

            Data.Fill("deprecated", ref TypeDataObject.Deprecated, false);


            // A later row with the same InternalName replaces an earlier one in this lookup.
            LookupByName[TypeDataObject.InternalName] = TypeDataObject;

            switch ( TypeDataObject.Type )
            {
                case ZenmevelSettingType.BoolHidden:
                case ZenmevelSettingType.IntHidden:
                case ZenmevelSettingType.FloatHidden:
                case ZenmevelSettingType.FIntHidden:
                case ZenmevelSettingType.StringHidden:
                    break;
                default:
                    // Hidden types never enter VisibleRows, and the Contains check keeps a row
                    // that is processed twice from being listed twice.
                    if (!VisibleRows.Contains(TypeDataObject))
                        VisibleRows.Add(TypeDataObject);
                    break;
            }
            return DelReturn.Continue;
        }
        public override void DoPostInitializationLogic()
        {
            this.SettingsValuesHaveBeenInitialized = true;
        }
        /// <summary>
        /// Runs over every row, hidden ones included, so each row's temp values match the current
        /// settings before the options window edits them.
        /// </summary>
        public void CopyCurrentValuesToTemp()
        {
            for (Int32 i = 0; i < this.Rows.Count; i++)
            {
                ZenmevelSetting Setting = this.Rows[i];
                Setting.CopyCurrentValueToTemp();
            }

        }
        /// <summary>
        /// Applies every row in table order; the per-type rules in CopyTempValueToCurrent decide
        /// which values are actually written.
        /// </summary>
        public void CopyTempValuesToCurrent()
        {
            for (Int32 i = 0; i < this.Rows.Count; i++)
            {
                ZenmevelSetting Setting = this.Rows[i];
                Setting.CopyTempValueToCurrent();
            }
        }
    }
}
