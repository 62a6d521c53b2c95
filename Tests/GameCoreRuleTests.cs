using System;
using System.IO;
using IxsaTia;
using LanriMex;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Rules of the game core that need no running world: the mark-level table loaded from XML and
    /// its colour tags, damage modifier matching and multipliers, and the faction relationship flags.
    /// </summary>
    public class GameCoreRuleTests
    {
        // Ordinal 3 is missing, -1 is left out of the lookup, and 4 comes before 2 in the file.
        private const string MarkLevelXml =
            "<root>" +
            "<mark_level name=\"None\" ordinal=\"0\"/>" +
            "<mark_level name=\"Hidden\" ordinal=\"-1\"/>" +
            "<mark_level name=\"Mark1\" ordinal=\"1\" color_hex=\"FF0000\" map_display=\"I\"/>" +
            "<mark_level name=\"Mark4\" ordinal=\"4\" color_hex=\"00FF00\" map_display=\"IV\"/>" +
            "<mark_level name=\"Mark2\" ordinal=\"2\" color_hex=\"0000FF\" map_display=\"II\"/>" +
            "</root>";

        private static Balance_MarkLevelTable LoadMarkLevels()
        {
            string gameData = Path.Combine( Path.GetTempPath(), "core_" + Path.GetRandomFileName() ) + "/";
            Directory.CreateDirectory( gameData + "Configuration/Balance_MarkLevel" );
            File.WriteAllText( gameData + "Configuration/Balance_MarkLevel/rows.xml", MarkLevelXml );
            Engine_Universal.CurrentGameDataDirectory = gameData;
            Engine_Universal.CurrentPlayerDataDirectory = gameData + "PlayerData/";
            // The bounds are static and only ever widen, so each load starts from a fresh process's values.
            Balance_MarkLevelTable.MinOrdinal = 999;
            Balance_MarkLevelTable.MaxOrdinal = 0;
            Balance_MarkLevelTable.OrdinalListLength = 0;
            Balance_MarkLevelTable table = new Balance_MarkLevelTable();
            table.Initialize( XmlLoadType.LoadBaseOnly );
            return table;
        }

        private static DamageModifier Modifier( string Attributes )
        {
            return new DamageModifier( ZenmevelXMLElement.GetFor( ZenmevelXML.ZenmevelParseRootElement( "<incoming_damage_modifier " + Attributes + "/>" ) ), false );
        }

        // The world takes squads from the type's pool and sets these fields; the rest stay at their pooled defaults.
        private static GameEntity_Squad Squad( int Mark, int HullPoints )
        {
            GameEntityTypeData type = new GameEntityTypeData();
            GameEntity_Squad squad = (GameEntity_Squad)Activator.CreateInstance( typeof( GameEntity_Squad ), true );
            squad.TypeData = type;
            squad.CurrentMarkLevel = Mark;
            squad.DataForMark = new GameEntityTypeData.MarkLevelStats( type, Mark );
            squad.DataForMark.HullPoints = HullPoints;
            return squad;
        }

        [Fact]
        public void MarkLevelsTrackOrdinalBoundsIndexByOrdinalAndWriteColourTags()
        {
            Balance_MarkLevelTable table = LoadMarkLevels();

            Assert.Equal( -1, Balance_MarkLevelTable.MinOrdinal );
            Assert.Equal( 4, Balance_MarkLevelTable.MaxOrdinal );
            Assert.Equal( 5, Balance_MarkLevelTable.OrdinalListLength );
            Balance_MarkLevel[] byOrdinal = Balance_MarkLevelTable.RowsByOrdinal;
            Assert.Equal( new[] { "None", "Mark1", "Mark2", null, "Mark4" },
                Array.ConvertAll( byOrdinal, Row => Row == null ? null : Row.InternalName ) );

            Balance_MarkLevel markOne = table.GetRowByName( "Mark1" );
            Assert.Equal( "<color=#FF0000>I</color>", markOne.MapDisplayWithColor );

            // A level without a colour writes neither tag.
            ZenmevelDoubleCharacterBuffer buffer = new ZenmevelDoubleCharacterBuffer();
            byOrdinal[0].WriteStartColorHexTo( buffer );
            buffer.Add( "x" );
            byOrdinal[0].WriteEndColorHexTo( buffer );
            markOne.WriteStartColorHexTo( buffer );
            buffer.Add( "y" );
            markOne.WriteEndColorHexTo( buffer );
            Assert.Equal( "x<color=#FF0000>y</color>", buffer.GetStringAndResetForNextUpdate() );
        }

        [Theory]
        [InlineData( "MaxHull", "AtLeast", "600", true )] // the examined squad's 600 is read, not the holder's 100
        [InlineData( "MaxHull", "LessThan", "600.5", false )] // whole-number kinds truncate the threshold to 600
        [InlineData( "MaxHull", "MultiplesOf", "300", true )] // a threshold only: one multiple, not two
        [InlineData( "MaxPersonalShield", "AtLeast", "1", false )] // a bubble has no personal shield
        [InlineData( "Albedo", "GreaterThan", "0.5", true )] // fractional kinds compare 0.6 with 0.5
        [InlineData( "Engine_gx", "AtMost", "5", false )] // an immobile type never meets an engine test
        [InlineData( "CurrentHullPercentage", "AtMost", "83", true )] // 503 of 600 is 83.8 percent, truncated to 83
        [InlineData( "CurrentSpeedIfMoving", "AtLeast", "1", false )] // not having moved last frame counts as speed 0
        public void ModifierAppliesOnlyWhenTheExaminedSquadMeetsItsCriterion( string BasedOn, string Comparison, string ComparedTo, bool Applies )
        {
            LoadMarkLevels();
            DamageModifier modifier = Modifier( "based_on=\"" + BasedOn + "\" comparison_type=\"" + Comparison
                + "\" compared_to=\"" + ComparedTo + "\" multiplier=\"2\"" );
            GameEntity_Squad holder = Squad( 1, 100 );
            GameEntity_Squad examined = Squad( 1, 600 );
            examined.HullPointsLost = 97;
            examined.DataForMark.ShieldPoints = 300;
            examined.DataForMark.ShieldRadius = 50;
            examined.DataForMark.Albedo = FInt.FromParts( 0, 600 );
            examined.TypeData.Engine_gx = 5;
            examined.CalculatedSpeed = 500;

            Assert.Equal( Applies ? 20 : 10, modifier.ApplyIfMeetCriterias( holder, examined, 10 ) );
        }

        [Fact]
        public void MultiplierGrowsPerMarkAboveOneAndTheIntFormTruncates()
        {
            LoadMarkLevels();
            DamageModifier modifier = Modifier( "based_on=\"MaxHull\" comparison_type=\"AtLeast\" compared_to=\"600\" multiplier=\"1.5\" added_multiplier_per_mark=\"0.25\"" );
            GameEntity_Squad examined = Squad( 1, 600 );

            // The examined squad's hull of 600 meets the criterion, a holder's 100 would not. Marks 0
            // and 1 share the base 1.5; mark 4 adds 0.25 three times.
            Assert.Equal( 15000L, modifier.ApplyIfMeetCriterias( Squad( 0, 100 ), examined, (FInt)10 ).RawValue );
            Assert.Equal( 22500L, modifier.ApplyIfMeetCriterias( Squad( 4, 100 ), examined, (FInt)10 ).RawValue );
            // 10 times 1.75 is 17.5, truncated to 17.
            Assert.Equal( 17, modifier.ApplyIfMeetCriterias( Squad( 2, 100 ), examined, 10 ) );
            // Without a holder there is no mark to read, so the damage passes untouched.
            Assert.Equal( 10, modifier.ApplyIfMeetCriterias( null, examined, 10 ) );
        }

        [Fact]
        public void RelationshipFlagsNeedEveryBitAndDebugStringListsTheLowSevenBits()
        {
            FactionRelationship both = FactionRelationship.FactionsIAmFriendlyTowards.Add( FactionRelationship.FactionsIAmHostileTowards );

            Assert.True( both.Has( FactionRelationship.FactionsIAmHostileTowards ) );
            Assert.False( FactionRelationship.FactionsIAmFriendlyTowards.Has( both ) );
            // Removing a flag twice leaves it removed and the other flag alone.
            Assert.Equal( FactionRelationship.FactionsIAmHostileTowards,
                both.Remove( FactionRelationship.FactionsIAmFriendlyTowards ).Remove( FactionRelationship.FactionsIAmFriendlyTowards ) );

            Assert.Equal( "FactionsIAmFriendlyTowards,FactionsIAmHostileTowards", both.GetDebugString() );
            // Bit 64 is the last one listed; 128 and above never are.
            Assert.Equal( "FactionsIAmFriendlyTowards,64", ( (FactionRelationship)( 1 | 64 | 128 ) ).GetDebugString() );
        }
    }
}
