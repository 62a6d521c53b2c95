/*
 * Holds a squad's ID and, optionally, a reference to it. The reference is looked up by ID on the
 * first GetSquad, and a failed lookup is remembered as permanently null. Because this is a struct,
 * the cached reference and the null flag are written only to the copy that GetSquad is called on.
 * A copy taken from a list element or passed by value does not update the original.
 */
using System;
using IxsaTia;

namespace LanriMex
{
    public struct LazyLoadSquadWrapper
    {
        public int PrimaryKeyID;
        private GameEntity_Squad Ref;
        public bool IsPermaNull;

        public void SetInternalRef( GameEntity_Squad NewRef )
        {
            if ( NewRef == null )
            {
                this.PrimaryKeyID = 0;
                this.IsPermaNull = true;
                this.Ref = null;
            }
            else
            {
                this.PrimaryKeyID = NewRef.PrimaryKeyID;
                this.IsPermaNull = false;
                this.Ref = NewRef;
            }
        }

        /// <summary>
        /// Returns null if the wrapper is marked permanently null, if the lookup fails, if the
        /// squad's ID no longer matches the stored one, or if the squad is removed, pending
        /// removal, not yet fully claimed, without a faction, or in a natural object faction. Any
        /// exception thrown while checking these also produces null.
        /// </summary>
        public GameEntity_Squad GetSquad()
        {
            if ( this.IsPermaNull )
            {
                return null;
            }

            if ( this.Ref == null )
            {
                this.Ref = World_AIW2.Instance.GetEntityByID_Squad( this.PrimaryKeyID );
                if ( this.Ref == null )
                {
                    // A failed lookup is cached, so later calls return null at once instead of
                    // searching again.
                    this.IsPermaNull = true;
                    return null;
                }
                this.IsPermaNull = false;
            }

            if ( this.Ref.PrimaryKeyID != this.PrimaryKeyID )
                return null;

            try
            {
                if ( this.Ref.HasBeenRemovedFromSim || this.Ref.ToBeRemovedAtEndOfThisFrame || this.Ref.HasNotYetBeenFullyClaimed || this.Ref.PlanetFaction == null || this.Ref.PlanetFaction.Faction.Type == FactionType.NaturalObject )
                    return null;
            }
            catch
            {
                return null;
            }

            return this.Ref;
        }

        /// <summary>
        /// A null squad gives ID 0 and the permanently null flag. Otherwise the reference is cached
        /// straight away and no lookup is needed.
        /// </summary>
        public static LazyLoadSquadWrapper Create( GameEntity_Squad Original )
        {
            LazyLoadSquadWrapper result = new LazyLoadSquadWrapper();
            if ( Original == null )
            {
                result.PrimaryKeyID = 0;
                result.IsPermaNull = true;
            }
            else
            {
                result.PrimaryKeyID = Original.PrimaryKeyID;
                result.IsPermaNull = false;
            }
            result.Ref = Original;
            return result;
        }

        public static LazyLoadSquadWrapper Create( int PrimaryKeyID )
        {
            LazyLoadSquadWrapper result = new LazyLoadSquadWrapper();
            result.PrimaryKeyID = PrimaryKeyID;
            result.Ref = null;
            // Any ID of zero or below is treated as no squad, and GetSquad never looks it up.
            result.IsPermaNull = ( PrimaryKeyID <= 0 );
            return result;
        }
    }
}
