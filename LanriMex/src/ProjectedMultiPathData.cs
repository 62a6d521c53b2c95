/*
 * Keeps a symmetric true/false connection table between planets, indexed by PlanetIndex. It is
 * sized to the first galaxy's planet count when constructed. AddConnection ignores, and
 * GetAreConnected reports false for, any index at or beyond that size.
 */
using IxsaTia;

namespace LanriMex
{
    public class ProjectedMultiPathData
    {
        /// <summary>
        /// This is a 2-planet multidimensional array used to store connected planets.
        /// </summary>
        private readonly bool[][] internalArray;

        /// <summary>
        /// Simple constructor that initializes this instance.
        /// </summary>
        public ProjectedMultiPathData()
        {
            // The size is fixed here, so planets with an index at or beyond this count are never
            // recorded as connected.
            int planetCount = World_AIW2.Instance.Galaxies[0].Planets.Count;

            this.internalArray = new bool[planetCount][];
            for ( int i = 0; i < planetCount; i++ )
            {
                this.internalArray[i] = new bool[planetCount];
            }
        }
        
        //----------------------------------------------------------------------------
        public void AddConnection( Planet Left, Planet Right )
        {
            if ( Left.PlanetIndex >= this.internalArray.Length )
                return;
            if ( Right.PlanetIndex >= this.internalArray.Length )
                return;

            // Both directions are set, so GetAreConnected gives the same answer whichever order
            // the two planets are passed in.
            this.internalArray[Left.PlanetIndex][Right.PlanetIndex] = true;
            this.internalArray[Right.PlanetIndex][Left.PlanetIndex] = true;
        }
        //----------------------------------------------------------------------------
        public bool GetAreConnected( Planet Left, Planet Right )
        {
            if ( Left.PlanetIndex >= this.internalArray.Length )
                return false;
            if ( Right.PlanetIndex >= this.internalArray.Length )
                return false;
            return this.internalArray[Left.PlanetIndex][Right.PlanetIndex];

        }
    }
}
