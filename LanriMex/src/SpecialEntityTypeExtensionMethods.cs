/*
 * Maps SpecialEntityType values onto overlapping category flags with switch fall-through. Each
 * method lists its members and returns false for any value not listed, so a new enum member
 * belongs to no category until it is added to the relevant switches. The sets nest: every
 * transport is also a fleet leader and is crippled instead of dying, and every king, command
 * station and fleet leader is also a large ship. Drones appear in no other set.
 */
namespace LanriMex
{
	public static class SpecialEntityTypeExtensionMethods
	{
		/// <summary>
		/// <para>Returns true if this type is one who counts as a king during game loss counting</para>
		/// </summary>
		public static bool GetIsKingUnit( this SpecialEntityType Type )
		{
			// HumanHomeCommand is the only human type here; on the AI side both the station and
			// the mobile king count.
			switch ( Type )
			{
				case SpecialEntityType.AIKingCommandStation: //includes star king
				case SpecialEntityType.AIKingMobile:
				case SpecialEntityType.HumanHomeCommand:
					return true;
			}
			return false;
		}

		/// <summary>
		/// <para>Returns true if this type is a drone of any kind</para>
		/// </summary>
		public static bool GetIsDrone( this SpecialEntityType Type )
		{
			// Cases that stack with no statement between them share the single return true below.
			switch ( Type )
			{
				case SpecialEntityType.DroneGeneral:
				case SpecialEntityType.DroneFrigate:
					return true;
			}
			return false;
		}

		public static bool GetIsFleetLeader( this SpecialEntityType Type )
		{
			// Both human command station types lead fleets, besides the flagships and
			// battlestations.
			switch ( Type )
			{
				case SpecialEntityType.HumanHomeCommand:
				case SpecialEntityType.NormalHumanCommandStation:

				case SpecialEntityType.MobileOfficerCombatFleetFlagship:
				case SpecialEntityType.BattlestationBasic: //official fleet flagship

				case SpecialEntityType.BattlestationCitadel:
				case SpecialEntityType.MobileSupportFleetFlagship:
				case SpecialEntityType.MobileLoneWolfFleetFlagship:
				case SpecialEntityType.MobileStrikeCombatFleetFlagship:
				case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
					return true;
			}
			return false;
		}

		public static bool GetIsTransport( this SpecialEntityType Type )
		{
			// This is the fleet leader set minus the command stations, BattlestationBasic,
			// BattlestationCitadel and MobileLoneWolfFleetFlagship.
			switch ( Type )
			{
				case SpecialEntityType.MobileOfficerCombatFleetFlagship:
				case SpecialEntityType.MobileSupportFleetFlagship:
				case SpecialEntityType.MobileStrikeCombatFleetFlagship:
				case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
					return true;
			}
			return false;
		}

		public static bool GetIsLargeShip( this SpecialEntityType Type )
		{
			// This is a superset of the king, command station and fleet leader sets, plus
			// guardians, golems, guard posts and the explicit LargeShip types.
			switch ( Type )
			{
				case SpecialEntityType.AIKingCommandStation: //this includes star king
				case SpecialEntityType.AIKingMobile:
				case SpecialEntityType.HumanHomeCommand://* not reall ylarge, but is part of the massive base units
				case SpecialEntityType.AIGuardian:
				case SpecialEntityType.SpecialForcesSecretNinjaHideout:
				case SpecialEntityType.AIDireGuardian:
				case SpecialEntityType.NormalHumanCommandStation:
				case SpecialEntityType.GuardPost:

				case SpecialEntityType.MobileOfficerCombatFleetFlagship:
				case SpecialEntityType.BattlestationBasic: //official fleet flagship

				case SpecialEntityType.LoneGolem:

				case SpecialEntityType.AICommandStationOriginal:
				case SpecialEntityType.BattlestationCitadel:
				case SpecialEntityType.MobileSupportFleetFlagship:
				case SpecialEntityType.MobileLoneWolfFleetFlagship:
				case SpecialEntityType.AICommandStationReconquest:
				case SpecialEntityType.MobileStrikeCombatFleetFlagship:
				case SpecialEntityType.LargeShipNotStackable:
				case SpecialEntityType.LargeShipYesStacks:
				case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
					return true;
			}
			return false;
		}

		public static bool GetIsCommandStation( this SpecialEntityType Type )
		{
			// Both AI command station variants count along with the king station, but AIKingMobile
			// does not.
			switch ( Type )
			{
				case SpecialEntityType.AIKingCommandStation:
				case SpecialEntityType.HumanHomeCommand:
				case SpecialEntityType.NormalHumanCommandStation:

				case SpecialEntityType.AICommandStationOriginal:
				case SpecialEntityType.AICommandStationReconquest:
					return true;
			}
			return false;
		}

		public static bool GetIsCrippledInsteadOfDying( this SpecialEntityType Type )
		{
			// This is the fleet leader set minus HumanHomeCommand and NormalHumanCommandStation,
			// so home and normal command stations die outright.
			switch ( Type )
			{
				case SpecialEntityType.MobileOfficerCombatFleetFlagship:
				case SpecialEntityType.BattlestationBasic: //official fleet flagship

				case SpecialEntityType.BattlestationCitadel:
				case SpecialEntityType.MobileSupportFleetFlagship:
				case SpecialEntityType.MobileLoneWolfFleetFlagship:
				case SpecialEntityType.MobileStrikeCombatFleetFlagship:
				case SpecialEntityType.MobileCustomStrikeCombatFleetFlagship:
					return true;
			}
			return false;
		}
	}
}
