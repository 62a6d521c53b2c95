/*
 * Holds the map generation settings: a requested planet count, an AI ownership layout and ten
 * custom integers. It can write them out, read them back, copy them, clamp the planet count to a
 * map type's range and describe them as text. The custom integers are written with a length
 * prefix, so reading copes with a different count.
 */
using System;
using System.Text;
using IxsaTia;

namespace LanriMex
{
    public class MapConfiguration
    {
        public int NumberOfPlanetsRaw;
        public AIOwnershipLayout AILayout;
        /// <summary>
        /// The length is always ten here. Serialization writes the length, so a reader can skip
        /// extra values or leave missing ones at zero.
        /// </summary>
        public readonly int[] CustomInts = new int[10];

        private MapConfiguration()
        {
        }

        /// <summary>
        /// The defaults are 80 planets and SmallClusters, with all custom integers left at zero.
        /// </summary>
        public static MapConfiguration Create()
        {
            MapConfiguration result = new MapConfiguration();
            result.NumberOfPlanetsRaw = 80;
            result.AILayout = AIOwnershipLayout.SmallClusters;
            return result;
        }

        public void SerializeTo(ZenmevelSerializationBuffer Buffer)
        {
            Buffer.AddItem( this.NumberOfPlanetsRaw );
            Buffer.AddItem( (int)this.AILayout );
            Buffer.AddItem( this.CustomInts.Length );
            for ( int i = 0; i < this.CustomInts.Length; i++ )
                Buffer.AddItem( this.CustomInts[i] );
        }

        public static MapConfiguration DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
        {
            MapConfiguration result = new MapConfiguration();
            result.NumberOfPlanetsRaw = Buffer.ReadInt32();
            result.AILayout = (AIOwnershipLayout)Buffer.ReadInt32();
            // Data from game versions older than the one checked has no custom integer section,
            // and all ten stay zero. When present, every stored value is read to keep the buffer
            // aligned, but values past the tenth are dropped.
            if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 859 ) )
            {
                int count = Buffer.ReadInt32();
                for ( int i = 0; i < count; i++ )
                {
                    int dummy = Buffer.ReadInt32();
                    if ( i < result.CustomInts.Length )
                        result.CustomInts[i] = dummy;
                }
            }
            return result;
        }

        public MapConfiguration GetCopy()
        {
            MapConfiguration result = new MapConfiguration();
            result.NumberOfPlanetsRaw = this.NumberOfPlanetsRaw;
            result.AILayout = this.AILayout;
            // Copies element by element into the new object's own array, so the copy and the
            // original never share CustomInts.
            for ( int i = 0; i < this.CustomInts.Length; i++ )
                result.CustomInts[i] = this.CustomInts[i];
            return result;
        }

        /// <summary>
        /// The maximum is applied before the minimum, so the minimum wins if a map type's minimum
        /// exceeds its maximum. For example, with a range of 10 to 120, a request of 200 stores 120
        /// and a request of 4 stores 10.
        /// </summary>
        public void SetClampedNumberOfPlanetsForMapType( MapTypeData mapType, int DesiredNumberOfPlanets )
        {
            if ( DesiredNumberOfPlanets > mapType.GetMaxPlanets() )
                DesiredNumberOfPlanets = mapType.GetMaxPlanets();
            if ( DesiredNumberOfPlanets < mapType.GetMinPlanets() )
                DesiredNumberOfPlanets = mapType.GetMinPlanets();
            this.NumberOfPlanetsRaw = DesiredNumberOfPlanets;
        }

        /// <summary>
        /// Besides returning the clamped count, this writes it back into NumberOfPlanetsRaw, so
        /// reading the count also changes the stored value.
        /// </summary>
        public int GetClampedNumberOfPlanetsForMapType( MapTypeData mapType )
        {
            int result = this.NumberOfPlanetsRaw;
            if ( result > mapType.GetMaxPlanets() )
                result = mapType.GetMaxPlanets();
            if ( result < mapType.GetMinPlanets() )
                result = mapType.GetMinPlanets();
            this.NumberOfPlanetsRaw = result;
            return result;
        }

        public void WriteDetailsToStringBuilder(StringBuilder builder)
        {
            builder.Append( "NumberOfPlanets: " ).Append( this.NumberOfPlanetsRaw ).Append( "\n" );
            builder.Append( "AILayout: " ).Append( this.AILayout.ToString() ).Append( "\n" );
            builder.Append("CustomInts: ");
            for ( int i = 0; i < this.CustomInts.Length; i++ )
            {
                if ( i > 0 )
                    builder.Append( ", " );
                builder.Append( this.CustomInts[i] );
            }
            builder.Append( "\n" );
        }
    }
}
