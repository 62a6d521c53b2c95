/*
 * Pairs a squad ID with a direct reference. GetSquad returns the reference only while it still
 * carries the same ID and is neither removed, pending removal nor without a faction. Unlike
 * LazyLoadSquadWrapper, it never looks squads up by ID, so a wrapper built during deserialization
 * returns null until it is replaced.
 */
using IxsaTia;

namespace LanriMex
{
    public struct SquadWrapper
    {
        public int PrimaryKeyID;
        public GameEntity_Squad Ref;

        public GameEntity_Squad GetSquad()
        {
            // A null reference, or a squad whose ID no longer matches the stored one, gives null.
            if ( this.Ref == null || this.Ref.PrimaryKeyID != this.PrimaryKeyID )
                return null;
            if ( this.Ref.HasBeenRemovedFromSim || this.Ref.ToBeRemovedAtEndOfThisFrame || this.Ref.PlanetFaction == null )
                return null;
            return this.Ref;
        }

        public static SquadWrapper Create( GameEntity_Squad Original )
        {
            SquadWrapper result = new SquadWrapper();
            if ( Original == null )
                result.PrimaryKeyID = 0;
            else
                result.PrimaryKeyID = Original.PrimaryKeyID;
            result.Ref = Original;
            return result;
        }

        /// <summary>
        /// Stores only the ID. GetSquad returns null for this wrapper until it is rebuilt with
        /// SquadWrapper.Create, as SpeedGroup.ProcessPostALLDeserialization does.
        /// </summary>
        internal static SquadWrapper CreateDuringDeserialization( int IDMissingOriginal )
        {
            SquadWrapper result = new SquadWrapper();
            result.PrimaryKeyID = IDMissingOriginal;
            result.Ref = null;
            return result;
        }
    }
}
