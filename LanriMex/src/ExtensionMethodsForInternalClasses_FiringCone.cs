/*
 * Maps each FiringCone value to a cached FiringConeData whose angular width is read from the enum
 * member's own name. Initialize must run before GetData, which indexes the static five-slot Lookup
 * and returns null for any slot left unfilled.
 */
using System;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    public static class FiringConeExtensionMethods
    {
        public static FiringConeData GetData( this FiringCone Type ) {
            return FiringConeData.Lookup[(int)Type];
        }
    }

    public class FiringConeData
    {
        public static FiringConeData[] Lookup = new FiringConeData[5];

        public readonly FiringCone Type;
        public readonly int AngularWidthDegrees;

        public FiringConeData( FiringCone Type ) {
            this.Type = Type;
            String name = this.Type.ToString();
            // Only names that begin with an underscore are parsed, so "_30" yields 30; any other
            // name, or a failed parse, leaves the width at 0.
            if ( ZenmevelStrings.StartsWith( name, "_" ) )
                int.TryParse( name.Substring( 1 ), out this.AngularWidthDegrees );
        }

        public static void Initialize() {
            for ( int i = (int)FiringCone.Unlimited; i < 5; i++ )
                FiringConeData.Lookup[i] = new FiringConeData( (FiringCone)i );
        }

        public void PreloadAllImages() {
        }

    }
}
