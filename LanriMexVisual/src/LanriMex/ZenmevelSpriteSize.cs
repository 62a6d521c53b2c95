/*
 * Holds the sprite references for one size variant, told apart by a suffix string, and fills them
 * from an XML element through ExternalVisualConstants.ReadSprite. Construct it with the suffix and
 * a flag, then call FillWithSuffix once the XML root is available. When the flag is set it also
 * reads mark levels, two-state icon arrays, selection sprites, count badges and control-group
 * digits; health-bar sprites are read either way. The count arrays pair a threshold number with
 * its sprite so the number and the image stay together.
 */
using System.IO;
using IxsaTia;
using IxsaTia.Sprites;
using UnityEngine;

namespace LanriMex
{
    //this should hold information loaded from external data files that has mostly to do with visuals
    public class ZenmevelSpriteSize
    {
        public ZenmevelSprite Sprite_Selected;
        public ZenmevelSprite Sprite_SelectedPlanet;
        /// <summary>
        /// Eight entries, filled by the loop in FillWithSuffix with suffix arguments "0" through
        /// "7" followed by the size suffix.
        /// </summary>
        public ZenmevelSprite[] SpriteMarkLevels = new ZenmevelSprite[8];
        public ZenmevelSprite[] Sprite_Attack = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Guard = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Problem = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Off = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_FreeRoamingDefender = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_GroupMove = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Build = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Nuclear = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Dead = new ZenmevelSprite[2];
        public ZenmevelSprite[] Sprite_Contains = new ZenmevelSprite[2];
        public string suffix;
        public ZenmevelSprite SpriteHealthBars_NoShield;
        public ZenmevelSprite[] SpriteHealthBars_Base = new ZenmevelSprite[11];
        public ZenmevelSprite[] SpriteHealthBars_Shield = new ZenmevelSprite[11];
        public ZenmevelSprite[] SpriteHealthBars_Stealth = new ZenmevelSprite[12];
        /// <summary>
        /// Each entry pairs a count with its sprite; the four arrays together cover 1–10, 10–100,
        /// 150–500 and 600–900 plus 999.
        /// </summary>
        public RefPair<int, ZenmevelSprite>[] SpriteCount_Ones = new RefPair<int, ZenmevelSprite>[10];
        public RefPair<int, ZenmevelSprite>[] SpriteCount_Tens = new RefPair<int, ZenmevelSprite>[10];
        public RefPair<int, ZenmevelSprite>[] SpriteCount_Fifties = new RefPair<int, ZenmevelSprite>[8];
        public RefPair<int, ZenmevelSprite>[] SpriteCount_Hundreds = new RefPair<int, ZenmevelSprite>[5];
        public ZenmevelSprite[] SpriteControlGroupNumbers = new ZenmevelSprite[11];
        /// <summary>
        /// Decides whether FillWithSuffix reads everything or only the health-bar sprites.
        /// </summary>
        public bool LoadMarkLevels = false;

        /// <summary>
        /// Only stores the values; no sprites are loaded until FillWithSuffix is called.
        /// </summary>
        public ZenmevelSpriteSize( string suffix, bool LoadMarkLevels )
        {
            this.suffix = suffix;
            this.LoadMarkLevels = LoadMarkLevels;
        }

        /// <summary>
        /// The suffix used throughout is the field set by the constructor, because this method
        /// takes no suffix parameter.
        /// </summary>
        public void FillWithSuffix( ExternalVisualConstants constants, ZenmevelXMLElement root )
        {
            if ( this.LoadMarkLevels )
            {
                for ( int i = 0; i < this.SpriteMarkLevels.Length; i++ )
                    constants.ReadSprite( "sprite", root, ref this.SpriteMarkLevels[i], !ZenmevelXML.ReadingPartialRecord, i + suffix );
                // Index 0 of each two-entry array uses an empty suffix and index 1 uses
                // "_Selected"; the switch sets goalSuffix for both indexes, so the size suffix is
                // not applied to these icons.
                for ( int i = 0; i < 2; i++ )
                {
                    string goalSuffix = suffix;
                    switch ( i )
                    {
                        case 0:
                            goalSuffix = "";
                            break;
                        case 1:
                            goalSuffix = "_Selected";
                            break;
                        default:
                            break;
                    }
                    constants.ReadSprite( "sprite_atk", root, ref this.Sprite_Attack[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_frd", root, ref this.Sprite_FreeRoamingDefender[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_grp", root, ref this.Sprite_GroupMove[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_guard", root, ref this.Sprite_Guard[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_problem", root, ref this.Sprite_Problem[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_off", root, ref this.Sprite_Off[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_build", root, ref this.Sprite_Build[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_nuclear", root, ref this.Sprite_Nuclear[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_dead", root, ref this.Sprite_Dead[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                    constants.ReadSprite( "sprite_contains", root, ref this.Sprite_Contains[i], !ZenmevelXML.ReadingPartialRecord, goalSuffix );
                }
                constants.ReadSprite( "sprite_selected", root, ref this.Sprite_Selected, !ZenmevelXML.ReadingPartialRecord, "" );
                constants.ReadSprite( "sprite_selectedplanet", root, ref this.Sprite_SelectedPlanet, !ZenmevelXML.ReadingPartialRecord, "" );

                // Entries get counts 1 through 10 with plain suffixes "1" to "10", without the "+"
                // the larger ranges use.
                for ( int i = 0; i < this.SpriteCount_Ones.Length; i++ )
                {
                    // A new null local for each entry, so the stored pair holds null if the read
                    // leaves it unset rather than the previous entry's sprite.
                    ZenmevelSprite sprite = null;
                    int number = i + 1;
                    constants.ReadSprite( "sprite_count", root, ref sprite, !ZenmevelXML.ReadingPartialRecord, number.ToString() );
                    this.SpriteCount_Ones[i] = RefPair<int, ZenmevelSprite>.Create( number, sprite );
                }
                // For i = 0 the count is 10 with suffix "10+", and for i = 9 it is 100 with
                // "100+".
                for ( int i = 0; i < this.SpriteCount_Tens.Length; i++ )
                {
                    ZenmevelSprite sprite = null;
                    int number = ( i + 1 ) * 10; //this is 20, 30, etc
                    constants.ReadSprite( "sprite_count", root, ref sprite, !ZenmevelXML.ReadingPartialRecord, number.ToString() + "+" );
                    this.SpriteCount_Tens[i] = RefPair<int, ZenmevelSprite>.Create( number, sprite );
                }
                // Eight steps of 50 starting at 150: i = 0 gives "150+", i = 7 gives 150 + 350 =
                // 500, "500+".
                for ( int i = 0; i < this.SpriteCount_Fifties.Length; i++ )
                {
                    ZenmevelSprite sprite = null;
                    int number = 150 + i * 50; //this is 200, 250, etc
                    constants.ReadSprite( "sprite_count", root, ref sprite, !ZenmevelXML.ReadingPartialRecord, number.ToString() + "+" );
                    this.SpriteCount_Fifties[i] = RefPair<int, ZenmevelSprite>.Create( number, sprite );
                }
                // For i = 0..3 this gives 600, 700, 800 and 900; the fifth entry, i = 4, would be
                // 1000 but is replaced below.
                for ( int i = 0; i < this.SpriteCount_Hundreds.Length; i++ )
                {
                    ZenmevelSprite sprite = null;
                    int number = 600 + i * 100; //this is 700, 800, etc
                    if ( i == this.SpriteCount_Hundreds.Length - 1 )
                        number = 999; //this is the last one, and should be 999+
                    constants.ReadSprite( "sprite_count", root, ref sprite, !ZenmevelXML.ReadingPartialRecord, number.ToString() + "+" );
                    this.SpriteCount_Hundreds[i] = RefPair<int, ZenmevelSprite>.Create( number, sprite );
                }

                // Eleven entries read with suffixes "0" to "10", so each array index equals the
                // digit in its suffix.
                for ( int i = 0; i < this.SpriteControlGroupNumbers.Length; i++ )
                {
                    ZenmevelSprite sprite = null;
                    constants.ReadSprite( "sprite_control_group", root, ref sprite, !ZenmevelXML.ReadingPartialRecord, i.ToString() );
                    this.SpriteControlGroupNumbers[i] = sprite;
                }
            }

            // These health-bar reads run whether or not LoadMarkLevels is set, and all of them use
            // the size suffix.
            constants.ReadSprite( "sprite_no_shield", root, ref this.SpriteHealthBars_NoShield, !ZenmevelXML.ReadingPartialRecord, this.suffix );
            // Starts at 1, so index 0 of the base array is never written here and stays null; i =
            // 10 reads with suffix "10" followed by the size suffix.
            for ( int i = 1; i < this.SpriteHealthBars_Base.Length; i++ )
                constants.ReadSprite( "sprite_health_base", root, ref this.SpriteHealthBars_Base[i], !ZenmevelXML.ReadingPartialRecord, i + this.suffix );
            // Unlike the base and stealth arrays, this starts at 0, so all eleven shield entries
            // are read.
            for ( int i = 0; i < this.SpriteHealthBars_Shield.Length; i++ )
                constants.ReadSprite( "sprite_health_shield", root, ref this.SpriteHealthBars_Shield[i], !ZenmevelXML.ReadingPartialRecord, i + this.suffix );
            // Also starts at 1: index 0 stays null, and indexes 1 through 11 are read.
            for ( int i = 1; i < this.SpriteHealthBars_Stealth.Length; i++ )
                constants.ReadSprite( "sprite_health_stealth", root, ref this.SpriteHealthBars_Stealth[i], !ZenmevelXML.ReadingPartialRecord, i + this.suffix );
        }
    }
}
