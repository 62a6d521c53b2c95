using IxsaTia;
using System.Collections.Generic;
using UnityEngine;

namespace LanriMex
{
	/// <summary>
	/// <para>Represents a saved version of a ship that did not get all the way through the loading process this time.</para>
	/// <para>Our Version is ~3x the memory footprint of a GameEntity_Squad, but this will be less and will probably decrease more as time goes on in developing AIW2.
	/// But what we save is basically a serialized version of a GameEntity_Squad, so it is about the same complexity of information storage.</para>
	/// </summary>
	public class TransportedShip
	{
		/// <summary>
		/// <para>This is the world second when the ship arrived at its transport station, and is used for counting down how much damage regen it
		/// should have.</para>
		/// </summary>
		public int GameSecondPutIntoTransport;
		public int HullPointsLost;
		/// <summary>
		/// <para>Shield regen is derived from Game Second Put Into Transport, and added to this, with the result only pushed into the live structure
		/// from this, and merged together each time a minimum time interval transfer is complete.</para>
		/// </summary>
		public int ShieldPointsLost;
		public int CloakingPointsLost;
		public int CurrentEngineStunSeconds;
		public List<int> System_TimeUntilNextShot = new List<int>();
		public int CurrentWeaponAddedReloadSeconds;
		public int ExtraShipsInStack;
		public bool WasOutOfCloakingPoints;
		public readonly ZenmevelSparseLookup<DeathEffectType, int> DeathEffectDamageLastDoneByFactionIndex
			= new ZenmevelSparseLookup<DeathEffectType, int>();
		public readonly ZenmevelSparseLookup<DeathEffectType, int> DeathEffectCausingDamageReceivedToEntity
			= new ZenmevelSparseLookup<DeathEffectType, int>();
		#region serialize
		private TransportedShip()
		{
		}

		public void SerializeTo( ZenmevelSerializationBuffer Buffer )
		{
			// Field order here must match DeserializeFrom exactly, including the two version-gated
			// fields that follow.
			Buffer.AddItem( this.GameSecondPutIntoTransport );
			Buffer.AddItem( this.HullPointsLost );
			Buffer.AddItem( this.ShieldPointsLost );
			Buffer.AddItem( this.CloakingPointsLost );
			Buffer.AddItem( this.CurrentEngineStunSeconds );
			Buffer.AddItem( this.CurrentWeaponAddedReloadSeconds );
			Buffer.AddItem( this.ExtraShipsInStack );
			Buffer.AddItem( this.WasOutOfCloakingPoints );

			Buffer.AddItem( System_TimeUntilNextShot.Count );
			for ( int i = 0; i < System_TimeUntilNextShot.Count; i++ )
				Buffer.AddItem( System_TimeUntilNextShot[i] );

			Buffer.AddItem( DeathEffectDamageLastDoneByFactionIndex.GetPairCount() );
			for ( int i = 0; i < DeathEffectDamageLastDoneByFactionIndex.GetPairCount(); i++ )
			{
				// Death effect keys are written by internal name rather than index.
				DeathEffectTypeTable.Instance.SerializeByInternalName( DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Key, Buffer );
				Buffer.AddItem( DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Value );
			}

			Buffer.AddItem( DeathEffectCausingDamageReceivedToEntity.GetPairCount() );
			for ( int i = 0; i < DeathEffectCausingDamageReceivedToEntity.GetPairCount(); i++ )
			{
				DeathEffectTypeTable.Instance.SerializeByInternalName( DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Key, Buffer );
				Buffer.AddItem( DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Value );
			}
		}

		public static TransportedShip DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
		{
			TransportedShip toReturn = new TransportedShip();

			toReturn.GameSecondPutIntoTransport = Buffer.ReadInt32();
			toReturn.HullPointsLost = Buffer.ReadInt32();
			toReturn.ShieldPointsLost = Buffer.ReadInt32();
			toReturn.CloakingPointsLost = Buffer.ReadInt32();
			toReturn.CurrentEngineStunSeconds = Buffer.ReadInt32();
			toReturn.CurrentWeaponAddedReloadSeconds = Buffer.ReadInt32();
			// Saves from older versions lack these fields, which then keep their defaults of 0 and
			// false.
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 883 ) ) //ok, bumped this earlier and accidentally second in public I guess.
				toReturn.ExtraShipsInStack = Buffer.ReadInt32();
			if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 890 ) )
				toReturn.WasOutOfCloakingPoints = Buffer.ReadBool();

			int systEntries = Buffer.ReadInt32();
			for ( int i = 0; i < systEntries; i++ )
				toReturn.System_TimeUntilNextShot.Add( Buffer.ReadInt32() );

			systEntries = Buffer.ReadInt32();
			for ( int i = 0; i < systEntries; i++ )
				toReturn.DeathEffectDamageLastDoneByFactionIndex[DeathEffectTypeTable.Instance.DeserializeByInternalName( Buffer, "TransportedShipDeser" )] = Buffer.ReadInt32();

			systEntries = Buffer.ReadInt32();
			for ( int i = 0; i < systEntries; i++ )
				toReturn.DeathEffectCausingDamageReceivedToEntity[DeathEffectTypeTable.Instance.DeserializeByInternalName( Buffer, "TransportedShipDeser" )] = Buffer.ReadInt32();

			return toReturn;
		}
		#endregion
		#region create new
		/// <summary>
		/// Only the entry time is set; all damage, stun and cooldown fields stay at zero.
		/// </summary>
		public static TransportedShip CreateFromFleetDirectly( Fleet.Membership TransportShipMembership )
		{
			TransportedShip toReturn = new TransportedShip();

			toReturn.GameSecondPutIntoTransport = World_AIW2.Instance.GameSecond;

			return toReturn;
		}

		public static TransportedShip CreateFromGameEntity_Squad( GameEntity_Squad CreateFrom )
		{
			TransportedShip toReturn = new TransportedShip();
			toReturn.GameSecondPutIntoTransport = World_AIW2.Instance.GameSecond;
			toReturn.HullPointsLost = CreateFrom.HullPointsLost;
			toReturn.ShieldPointsLost = CreateFrom.ShieldPointsLost;
			toReturn.CloakingPointsLost = CreateFrom.CloakingPointsLost;
			toReturn.CurrentEngineStunSeconds = CreateFrom.CurrentEngineStunSeconds;
			toReturn.CurrentWeaponAddedReloadSeconds = CreateFrom.CurrentWeaponAddedReloadSeconds;
			toReturn.ExtraShipsInStack = CreateFrom.ExtraStackedSquadsInThis;

			// Recorded so that, after enough time in transport, cloaking can be fully restored on
			// release.
			toReturn.WasOutOfCloakingPoints = CreateFrom.GetCurrentCloakingPoints() <= 0;

			for ( int i = 0; i < CreateFrom.Systems.Count; i++ )
				toReturn.System_TimeUntilNextShot.Add( CreateFrom.Systems[i].TimeUntilNextShot.GetNearestIntPreferringHigher() );


			for ( int i = 0; i < CreateFrom.DeathEffectDamageLastDoneByFactionIndex.GetPairCount(); i++ )
				toReturn.DeathEffectDamageLastDoneByFactionIndex[CreateFrom.DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Key]
					= CreateFrom.DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Value;
			for ( int i = 0; i < CreateFrom.DeathEffectCausingDamageReceivedToEntity.GetPairCount(); i++ )
				toReturn.DeathEffectCausingDamageReceivedToEntity[CreateFrom.DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Key]
					= CreateFrom.DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Value;

			return toReturn;
		}
		#endregion
		#region apply
		public GameEntity_Squad CreateGameEntity_SquadFromMe( GameEntity_Squad TransportShip,
			Fleet.Membership TransportShipMembership, ZenmevelSimContext Context )
		{
			GameEntity_Squad toReturn = GameEntity_Squad.CreateNew( TransportShip.PlanetFaction, TransportShipMembership.TypeData,
				TransportShipMembership.EffectiveMark, TransportShipMembership.Fleet, TransportShipMembership.UniqueTypeDataDifferentiatorForDuplicates,
				TransportShip.WorldLocation, Context );
			// Seconds spent in transport, used to age shields, stun, reload and weapon cooldowns.
			int num = World_AIW2.Instance.GameSecond - GameSecondPutIntoTransport;

			toReturn.GameSecondEnteredThisPlanet = TransportShip.GameSecondEnteredThisPlanet;

			toReturn.HullPointsLost = HullPointsLost; //that won't regen in transit
			// Shields regen over the whole stay; e.g. 500 lost with 10 regen per second over 30
			// seconds leaves 200 lost, never below 0.
			toReturn.ShieldPointsLost = Mathf.Max( 0, ShieldPointsLost - ( toReturn.DataForMark.ShieldRegenPerSecond * num ) ); //this is stored in raw form, but doesn't really need to be, we can calculate it
			// Cloak loss carries over unless the ship was fully out of cloak and waited at least
			// the recloak delay, in which case it comes out with none lost.
			if ( num < ExternalConstants.Instance.SecondsToWaitBeforeRecloaking || !WasOutOfCloakingPoints )
				toReturn.CloakingPointsLost = CloakingPointsLost; //this would otherwise keep cloaking ships powerless, which is silly imo. its just a restriction in 'standard' places, not a hard-and-fast rule
			toReturn.CurrentEngineStunSeconds = Mathf.Max( 0, CurrentEngineStunSeconds - num );
			toReturn.CurrentWeaponAddedReloadSeconds = Mathf.Max( 0, CurrentWeaponAddedReloadSeconds - num );
			toReturn.ExtraStackedSquadsInThis = ExtraShipsInStack;


			// Bounded by both counts, so a saved list that is longer or shorter than the current
			// systems is cut to the overlap.
			for ( int i = 0; i < toReturn.Systems.Count && i < System_TimeUntilNextShot.Count; i++ )
			{ //each weapon sets its own delay at this point, but will delay the whole unit
				toReturn.Systems[i].TimeUntilNextShot = (FInt)Mathf.Max( 0, System_TimeUntilNextShot[i] - num );
				// The transport's firing delay is a minimum, so even a fully aged cooldown still
				// waits that long after release.
				if ( toReturn.Systems[i].TimeUntilNextShot < TransportShip.TypeData.FiringDelayForTransportedShips )
					toReturn.Systems[i].TimeUntilNextShot = TransportShip.TypeData.FiringDelayForTransportedShips;
			}

			for ( int i = 0; i < DeathEffectDamageLastDoneByFactionIndex.GetPairCount(); i++ )
				toReturn.DeathEffectDamageLastDoneByFactionIndex[DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Key]
					= DeathEffectDamageLastDoneByFactionIndex.GetPairByIndex( i ).Value;
			for ( int i = 0; i < DeathEffectCausingDamageReceivedToEntity.GetPairCount(); i++ )
				toReturn.DeathEffectCausingDamageReceivedToEntity[DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Key]
					= DeathEffectCausingDamageReceivedToEntity.GetPairByIndex( i ).Value;

			return toReturn;
		}
		#endregion
	}
}
