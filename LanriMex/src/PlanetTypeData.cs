/*
 * Maps each PlanetType to a PlanetTypeData holding its two placement radii and whether it gets AI
 * reinforcement logic, through a static Lookup table filled by Initialize. GetData reads that
 * table, so it returns null for every type until Initialize has run. Each PlanetTypeData also
 * carries its own planet-name drawing batch: StartNewNameDrawingBatch loads a list of names, and
 * GetNextNameInBatch then hands out names, avoiding repeats where it can.
 */
using System;
using System.Collections.Generic;
using IxsaTia;

namespace LanriMex
{
    //don't modify; generated from core database
    public static class PlanetTypeExtensionMethods
    {
        public static PlanetTypeData GetData( this PlanetType Type )
        {
            return PlanetTypeData.Lookup[(int)Type];
        }
    }

    //don't modify; generated from core database
    public class PlanetTypeData
    {
        //members
        public PlanetType Type;
        public int InterStellarRadius;
        public int IntraStellarRadius;
        public bool GetsAIReinforcementLogic;

        //constructor
        public PlanetTypeData(PlanetType Type)
        {
            this.Type = Type;
            // None and Length keep the zero defaults. A PlanetType value with no case here throws,
            // so every new enum value needs its own case.
            switch ( this.Type )
            {
                case PlanetType.None:
                case PlanetType.Length:
                    break;
                case PlanetType.Star:
                    this.InterStellarRadius = 400;
                    this.IntraStellarRadius = 32;
                    break;
                case PlanetType.Normal:
                    this.InterStellarRadius = 32;
                    this.IntraStellarRadius = 32;
                    this.GetsAIReinforcementLogic = true;
                    break;
                case PlanetType.Nomad:
                    this.InterStellarRadius = 32;
                    this.IntraStellarRadius = 32;
                    break;
                    
                default:
                    throw new Exception( "PlanetTypeData.ctor: no switch case defined for PlanetType '" + this.Type.ToString() + "'!" );
            }
        }

        //lookup
        public static PlanetTypeData[] Lookup = new PlanetTypeData[ 4 ];

        //do initialize
        public static void Initialize()
        {
            // Builds one entry for every value from None up to, but not including, Length. Lookup
            // holds four slots, so each of these values must cast to an index below four.
            for ( PlanetType i = PlanetType.None; i < PlanetType.Length; i++ )
            {
                Lookup[(int)i] = new PlanetTypeData(i);
            }
        }

        /// <summary>
        /// Null until a batch is started, which makes GetNextNameInBatch fall back to a fixed name.
        /// The dictionary records which names have already been handed out in the current batch.
        /// </summary>
        List<string> WorkingPossibleNames = null;
        Dictionary<string, bool> WorkingPossibleNamesUsed = new Dictionary<string, bool>();

        public void StartNewNameDrawingBatch( PlanetNameTypeData PlanetNameType )
        {
            // With no name type given, this falls back first to the table's default row and then
            // to its first row. If neither exists, it returns and leaves the previous batch's
            // names and used-name record untouched.
            if ( PlanetNameType == null )
            {
                if ( PlanetNameTypeDataTable.Instance.DefaultRow != null )
                    PlanetNameType = PlanetNameTypeDataTable.Instance.DefaultRow;
                if( PlanetNameType == null && PlanetNameTypeDataTable.Instance.Rows.Count > 0 )
                    PlanetNameType = PlanetNameTypeDataTable.Instance.Rows[0];
                if ( PlanetNameType == null )
                    return;//won't work
            }

            this.WorkingPossibleNames = PlanetNameType.GetPossibleNames();
            this.WorkingPossibleNamesUsed.Clear();
        }

        /// <summary>
        /// An empty or unstarted batch always returns the same fallback name. The first call in a
        /// batch returns a fixed name and marks it as used. Later calls pick a random start using
        /// the sim's random stream and return the first unused name within the next 100 entries.
        /// </summary>
        public string GetNextNameInBatch( ZenmevelSimContext Context )
        {
            if ( this.WorkingPossibleNames == null || this.WorkingPossibleNames.Count <= 0 )
                return "Malkovich";

            if ( this.WorkingPossibleNamesUsed.Count == 0 )
            {
                this.WorkingPossibleNamesUsed["Murdoch"] = true;
                return "Murdoch";//always make the first planet this name for consistency; this helps I think
            }

            int startIndex = Context.RandomToUse.Next( 0, this.WorkingPossibleNames.Count );
            // The scan stops at the end of the list rather than wrapping around. For example, with
            // 50 names and a start of 45, only indices 45 to 49 are tried.
            int viableEndIndex = startIndex + 100;
            if ( viableEndIndex >= this.WorkingPossibleNames.Count )
                viableEndIndex = this.WorkingPossibleNames.Count; //we don't want to wrap around, since that would cause duplicate names

            for ( int i = startIndex; i < viableEndIndex; i++ )
            {
                string name = this.WorkingPossibleNames[i];
                if ( !this.WorkingPossibleNamesUsed.ContainsKey( name ) )
                {
                    this.WorkingPossibleNamesUsed[name] = true;
                    return name;
                }
            }
            
            //if we get here, all names from the start-index to the end of the set have been used; we'll just let them collide then
            return this.WorkingPossibleNames[startIndex];
        }
    }
}
