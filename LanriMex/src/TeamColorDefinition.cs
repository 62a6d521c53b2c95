/*
 * Defines team colors. NodeProcessor reads each row's hex string and derives the base,
 * highlighted, hovered and brighter colors, plus their hex strings in both gamma and linear space.
 * Colors with brightness under 0.4 count as dark, and their highlight and hover variants are made
 * brighter; lighter colors are made darker instead. A row with a special_status also fills one of
 * the static shortcuts such as Black or DefaultBody, and each row is recorded in LookupByName,
 * which TeamColorPrefabsTable uses to find colors by name. The material getters clone a supplied
 * material the first time they are called and cache the clone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public class TeamColorDefinition : IxsaTia.ZenmevelDynamicTableRow
    {
        public string ColorHex = string.Empty;
        public string ColorHexBrighter = string.Empty;
        public string ColorHexHighlighted = string.Empty;
        public string ColorHexLinear = string.Empty;
        public string ColorHexLinearBrighter = string.Empty;
        public string ColorHexLinearHighlighted = string.Empty;
        public Color TeamColor;
        public Color TeamColorHighlighted;
        public Color TeamColorHovered;
        public Color TeamColorHighlightedHovered;
        public Color TeamColorBrighter;
        public bool IsDarkColor = false;
        private Material galaxyMapPlanetCenterColor = null;
        private Material galaxyMapPlanetBorderColor = null;

        /// <summary>
        /// True returns the gamma-space hex; false returns the linear one, which for a new row
        /// stays empty in unit-test mode because NodeProcessor skips that step there.
        /// </summary>
        public string GetColorHexBrighter(bool GetNonLinearForTooltips )
        {
            if (GetNonLinearForTooltips)
                return ColorHexBrighter;

            return ColorHexLinearBrighter;
        }

        public Material GetGalaxyMapPlanetCenterColor( Material MaterialICanCopy )
        {
            // Unity's bool check also treats a destroyed material as missing, so it gets rebuilt;
            // while the cached one is alive, MaterialICanCopy is ignored.
            if ( galaxyMapPlanetCenterColor)
            {
                return galaxyMapPlanetCenterColor;
            }
            else
            {
                galaxyMapPlanetCenterColor = Material.Instantiate( MaterialICanCopy );
                galaxyMapPlanetCenterColor.color = TeamColor;
                // Sets _Diffuse as well as the main color, so a shader that reads either property
                // gets the team color.
                galaxyMapPlanetCenterColor.SetColor("_Diffuse", TeamColor);
                galaxyMapPlanetCenterColor.name = "Center_" + this.InternalName;
                return galaxyMapPlanetCenterColor;
            }
        }

        public Material GetGalaxyMapPlanetBorderColor( Material MaterialICanCopy )
        {
            // Same caching as the center material, but with its own field and a Border_ name
            // prefix.
            if ( galaxyMapPlanetBorderColor)
                return galaxyMapPlanetBorderColor;
            else
            {
                galaxyMapPlanetBorderColor = Material.Instantiate( MaterialICanCopy );
                galaxyMapPlanetBorderColor.color = TeamColor;
                galaxyMapPlanetBorderColor.SetColor("_Diffuse", TeamColor);
                galaxyMapPlanetBorderColor.name = "Border_" + InternalName;
                return galaxyMapPlanetBorderColor;
            }
        }
    }

    public class TeamColorDefinitionTable : IxsaTia.ZenmevelDynamicTable<TeamColorDefinition>
    {
        //the public way to access this table is like so: TeamColorDefinitionTable.Instance.GetRowByName( "crystalite" );
        public static readonly TeamColorDefinitionTable Instance = new TeamColorDefinitionTable();

        public static TeamColorDefinition Black;
        public static TeamColorDefinition White;
        public static TeamColorDefinition Hovered;
        public static TeamColorDefinition HoveredSelected;
        public static TeamColorDefinition DefaultTrim;
        public static TeamColorDefinition DefaultBody;

        //; first 2 numbers red
        //             second 2 numbers green
        //             third 2 numbers blue

        public TeamColorDefinitionTable() : base("TeamColorDefinition", ZenmevelDynamicTableType.Default, true, false)
        {
        }
        
        /// <summary>
        /// Static and keyed by InternalName; a later row with the same name replaces the earlier
        /// entry.
        /// </summary>
        public static Dictionary<string, TeamColorDefinition> LookupByName = new Dictionary<string, TeamColorDefinition>();

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, TeamColorDefinition TypeDataObject )
        {
            Data.Fill("color_hex", ref TypeDataObject.ColorHex, !ZenmevelXML.ReadingPartialRecord );
            Data.GetString("comment");
            string specialStatus = string.Empty;
            Data.Fill("special_status", ref specialStatus, false);
            // Empty or unknown status strings match no case, and a second row with the same status
            // replaces the first in its static field.
            switch (specialStatus)
            {
                case "black":
                    Black = TypeDataObject;
                    break;
                case "white":
                    White = TypeDataObject;
                    break;
                case "hovered":
                    Hovered = TypeDataObject;
                    break;
                case "hoveredselected":
                    HoveredSelected = TypeDataObject;
                    break;
                case "defaulttrim":
                    DefaultTrim = TypeDataObject;
                    break;
                case "defaultbody":
                    DefaultBody = TypeDataObject;
                    break;
            }

            string toTest = TypeDataObject.ColorHex.ToLower();
            // With fewer than six characters TeamColor is not parsed and keeps its earlier value
            // (all zeros for a new row), yet every derived color below is still computed from it.
            if (toTest.Length < 6)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Hex color less than 6 characters long for team color '" + TypeDataObject.InternalName + "'", Verbosity.DoNotShow);
            else
                TypeDataObject.TeamColor = ColorMath.HexToColor(toTest);
            // Example: a brightness of 0.3 counts as dark, so highlighted, highlighted-hovered and
            // hovered are adjusted by 0.4, 0.3 and 0.1; a brightness of 0.5 takes -0.3, -0.2 and
            // -0.1 instead.
            TypeDataObject.IsDarkColor = ColorMath.GetBrightness0To1(TypeDataObject.TeamColor) < 0.4f;
            if ( TypeDataObject.IsDarkColor )
            {
                TypeDataObject.TeamColorHighlighted = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, 0.4f);
                TypeDataObject.TeamColorHighlightedHovered = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, 0.3f);
                TypeDataObject.TeamColorHovered = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, 0.1f);
                TypeDataObject.ColorHexHighlighted = TypeDataObject.TeamColorHighlighted.GetHexCode();
                // The brighter variant is adjusted by 0.6 for dark colors and by 0.4 for all
                // others.
                TypeDataObject.TeamColorBrighter = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, 0.6f);
            }
            else
            {
                TypeDataObject.TeamColorHighlighted = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, -0.3f);
                TypeDataObject.TeamColorHighlightedHovered = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, -0.2f);
                TypeDataObject.TeamColorHovered = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, -0.1f);
                TypeDataObject.ColorHexHighlighted = TypeDataObject.TeamColorHighlighted.GetHexCode();
                TypeDataObject.TeamColorBrighter = ColorMath.AdjustBrightness0To1(TypeDataObject.TeamColor, 0.4f);
            }
            TypeDataObject.ColorHexBrighter = TypeDataObject.TeamColorBrighter.GetHexCode();
            // Color.linear is skipped in unit-test mode, so the three linear hex strings keep
            // their earlier values there.
            if ( !Engine_Universal.InUnitTestMode )
            {
                TypeDataObject.ColorHexLinear = TypeDataObject.TeamColor.linear.GetHexCode();
                TypeDataObject.ColorHexLinearHighlighted = TypeDataObject.TeamColorHighlighted.linear.GetHexCode();
                TypeDataObject.ColorHexLinearBrighter = TypeDataObject.TeamColorBrighter.linear.GetHexCode();
            }
            // Registration comes last, so the lookup receives the row only after all its colors
            // are filled.
            LookupByName[TypeDataObject.InternalName] = TypeDataObject;

            return DelReturn.Continue;
        }
    }
}
