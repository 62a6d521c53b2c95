/*
 * Declares the balance data tables. Each is a singleton ZenmevelDynamicTable whose NodeProcessor
 * copies named XML attributes into a row, either directly or by handing the element to the row's
 * own NodeProcessor. The mark level table also builds a colored display string for each row and
 * tracks the ordinal range of all processed nodes in static fields. After initialization it turns
 * the rows into an array indexed by ordinal. The direct speed table also indexes its rows by speed
 * in a static dictionary as they are read.
 */
using IxsaTia;

namespace LanriMex
{
    public class Balance_MarkLevelTable : ZenmevelDynamicTable<Balance_MarkLevel>
    {
        public static readonly Balance_MarkLevelTable Instance = new Balance_MarkLevelTable();

        /// <summary>
        /// Starts high so that the first row read lowers it. Like MaxOrdinal it is static, so it
        /// spans every node processed and is not reset here.
        /// </summary>
        public static int MinOrdinal = 999;
        public static int MaxOrdinal = 0;
        public static int OrdinalListLength = 0;
        /// <summary>
        /// Filled by DoPostInitializationLogic; a slot with no row of that ordinal stays null.
        /// </summary>
        public static Balance_MarkLevel[] RowsByOrdinal;
        // Generated at table post init

        public Balance_MarkLevelTable() : base( "Balance_MarkLevel", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_MarkLevel TypeDataObject )
        {
            Data.Fill( "ordinal", ref TypeDataObject.Ordinal );
            Data.Fill( "abbreviation", ref TypeDataObject.Abbreviation );
            Data.Fill( "color_hex", ref TypeDataObject.ColorHex );
            Data.Fill( "map_display", ref TypeDataObject.MapDisplay );
            // The trailing argument is the negation of ZenmevelXML.ReadingPartialRecord: true for
            // full records and false for partial ones. The ordinal, abbreviation, color_hex,
            // map_display and planet_dire_guardian_count attributes are filled without it.
            Data.Fill( "attack_multiplier", ref TypeDataObject.AttackMultiplier, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "squad_cap_multiplier", ref TypeDataObject.SquadCapMultiplier, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "hull_points_multiplier", ref TypeDataObject.HullPointsMultiplier, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "planet_dire_guardian_count", ref TypeDataObject.PlanetDireGuardianCount );
            Data.Fill( "ai_planet_defense_multiplier", ref TypeDataObject.AIPlanetDefenseMultiplier, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "assist_range_multiplier", ref TypeDataObject.AssistRangeMultiplier, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "shield_radius_multiplier", ref TypeDataObject.ShieldRadiusMultiplier, !ZenmevelXML.ReadingPartialRecord );
            
            // Builds rich-text color tags from the hex string; for example, ColorHex "ff8800" and
            // MapDisplay "II" give "<color=#ff8800>II</color>".
            TypeDataObject.ColorHexStart = "<color=#" + TypeDataObject.ColorHex + ">";
            TypeDataObject.MapDisplayWithColor = TypeDataObject.ColorHexStart + TypeDataObject.MapDisplay + "</color>";

            if ( TypeDataObject.Ordinal < MinOrdinal )
                MinOrdinal = TypeDataObject.Ordinal;
            // Only a new maximum moves the length. For example, ordinals 0, 3, 1 leave MaxOrdinal
            // at 3 and OrdinalListLength at 4. A negative ordinal can lower MinOrdinal but never
            // touches these two.
            if ( TypeDataObject.Ordinal > MaxOrdinal )
            {
                MaxOrdinal = TypeDataObject.Ordinal;
                OrdinalListLength = MaxOrdinal + 1; // + 1 for array starting at 0
            }
            return DelReturn.Continue;
        }

        public override void DoPostInitializationLogic()
        {
            // The array is sized from MaxOrdinal, so every non-negative ordinal read by
            // NodeProcessor has a slot, and MaxOrdinal starting at 0 gives at least one slot. When
            // two rows share an ordinal, the one later in Rows ends up in the slot.
            RowsByOrdinal = new Balance_MarkLevel[ Balance_MarkLevelTable.MaxOrdinal + 1 ];
            for ( int i = 0; i < Rows.Count; i++ )
            {
                Balance_MarkLevel level = Rows[ i ];
                // A negative ordinal has no slot and is left out of the array, though the row
                // stays in Rows.
                if ( level.Ordinal < 0 )//this skips it
                    continue;
                RowsByOrdinal[ level.Ordinal ] = level;
            }
        }
    }

    /// <summary>
    /// The three priority row types share the same single importance_metric field and reader, and
    /// differ only in which table loads them.
    /// </summary>
    public class Balance_PriorityAsAITarget : ZenmevelDynamicTableRow
    {
        #region Variables
        public int ImportanceMetric;
        #endregion

        /// <summary>
        /// Called by Balance_PriorityAsAITargetTable for each node; it reads only
        /// importance_metric.
        /// </summary>
        public void NodeProcessor( ZenmevelXMLElement Data )
        {
            Data.Fill( "importance_metric", ref ImportanceMetric, !ZenmevelXML.ReadingPartialRecord );
        }
    }

    public class Balance_PriorityAsAITargetTable : ZenmevelDynamicTable<Balance_PriorityAsAITarget>
    {
        public static readonly Balance_PriorityAsAITargetTable Instance = new Balance_PriorityAsAITargetTable();
        public Balance_PriorityAsAITargetTable() : base( "Balance_PriorityAsTarget", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_PriorityAsAITarget TypeDataObject )
        {
            // Each priority table forwards the whole element to its row, so the attribute list
            // lives on the row class.
            TypeDataObject.NodeProcessor( Data );
            return DelReturn.Continue;
        }
    }

    public class Balance_PriorityAsFRDTarget : ZenmevelDynamicTableRow
    {
        #region Variables
        public int ImportanceMetric;
        #endregion

        public void NodeProcessor( ZenmevelXMLElement Data )
        {
            Data.Fill( "importance_metric", ref ImportanceMetric, !ZenmevelXML.ReadingPartialRecord );
        }
    }

    public class Balance_PriorityAsFRDTargetTable : ZenmevelDynamicTable<Balance_PriorityAsFRDTarget>
    {
        public static readonly Balance_PriorityAsFRDTargetTable Instance = new Balance_PriorityAsFRDTargetTable();
        public Balance_PriorityAsFRDTargetTable() : base( "Balance_PriorityAsFRDTarget", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_PriorityAsFRDTarget TypeDataObject )
        {
            TypeDataObject.NodeProcessor( Data );
            return DelReturn.Continue;
        }
    }

    public class Balance_PriorityToProtect : ZenmevelDynamicTableRow
    {
        #region Variables
        public int ImportanceMetric;
        #endregion

        public void NodeProcessor( ZenmevelXMLElement Data )
        {
            Data.Fill( "importance_metric", ref ImportanceMetric, !ZenmevelXML.ReadingPartialRecord );
        }
    }

    public class Balance_PriorityToProtectTable : ZenmevelDynamicTable<Balance_PriorityToProtect>
    {
        public static readonly Balance_PriorityToProtectTable Instance = new Balance_PriorityToProtectTable();
        public Balance_PriorityToProtectTable() : base( "Balance_PriorityToProtect", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_PriorityToProtect TypeDataObject )
        {
            TypeDataObject.NodeProcessor( Data );
            return DelReturn.Continue;
        }
    }

    public class Balance_Range : ZenmevelDynamicTableRow
    {
        #region Variables
        public int Range;
        public bool IsMelee;
        #endregion
    }

    public class Balance_RangeTable : ZenmevelDynamicTable<Balance_Range>
    {
        public static readonly Balance_RangeTable Instance = new Balance_RangeTable();
        public Balance_RangeTable() : base( "Balance_Range", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_Range TypeDataObject )
        {
            // range and is_melee are filled without the partial-record flag that most other fields
            // here use.
            Data.Fill( "range", ref TypeDataObject.Range );
            Data.Fill( "is_melee", ref TypeDataObject.IsMelee );
            return DelReturn.Continue;
        }
    }

    public class Balance_RateOfFire : ZenmevelDynamicTableRow
    {
        #region Variables
        public int SecondsPerSalvo;
        #endregion
    }

    public class Balance_RateOfFireTable : ZenmevelDynamicTable<Balance_RateOfFire>
    {
        public static readonly Balance_RateOfFireTable Instance = new Balance_RateOfFireTable();
        public Balance_RateOfFireTable() : base( "Balance_RateOfFire", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_RateOfFire TypeDataObject )
        {
            Data.Fill( "seconds_per_salvo", ref TypeDataObject.SecondsPerSalvo, !ZenmevelXML.ReadingPartialRecord );
            return DelReturn.Continue;
        }
    }

    public class Balance_ShotSpeed : ZenmevelDynamicTableRow
    {
        #region Variables
        public int ShotSpeed;
        #endregion
    }

    public class Balance_ShotSpeedTable : ZenmevelDynamicTable<Balance_ShotSpeed>
    {
        public static readonly Balance_ShotSpeedTable Instance = new Balance_ShotSpeedTable();
        public Balance_ShotSpeedTable() : base( "Balance_ShotSpeed", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_ShotSpeed TypeDataObject )
        {
            Data.Fill( "shot_speed", ref TypeDataObject.ShotSpeed, !ZenmevelXML.ReadingPartialRecord );
            return DelReturn.Continue;
        }
    }

    public class Balance_SpeedDirect : ZenmevelDynamicTableRow
    {
        #region Variables
        public int Speed;
        #endregion
    }


    public class Balance_SpeedDirectTable : ZenmevelDynamicTable<Balance_SpeedDirect>
    {
        public static readonly Balance_SpeedDirectTable Instance = new Balance_SpeedDirectTable();
        public Balance_SpeedDirectTable() : base( "Balance_SpeedDirect", ZenmevelDynamicTableType.ZenmevelAIW2Resource, true, false ) { }
        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, Balance_SpeedDirect TypeDataObject )
        {
            Data.Fill( "speed", ref TypeDataObject.Speed );
            // Rows are keyed by their speed value, and a later row with the same speed replaces
            // the earlier entry. Entries are only added or overwritten here, never removed.
            Lookup[ TypeDataObject.Speed ] = TypeDataObject;
            return DelReturn.Continue;
        }
        /// <summary>
        /// Static and shared across the table. It is filled as a side effect of node processing, so
        /// it holds entries only after rows have been read.
        /// </summary>
        public static System.Collections.Generic.Dictionary<int, Balance_SpeedDirect> Lookup = new System.Collections.Generic.Dictionary<int, Balance_SpeedDirect>();
    }
}
