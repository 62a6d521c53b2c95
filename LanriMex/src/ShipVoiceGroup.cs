/*
 * Picks a voice clip for a move or attack order, moving from calm clips to mildly and then very
 * annoyed ones as commands come in faster than annoyance decays. Move and attack orders keep
 * separate totals and timestamps, so repeating one kind of order does not raise annoyance for the
 * other. Clips are looked up by the row's internal name when the table processes the row, and the
 * table collects every loaded group in VoiceGroups.
 */
using IxsaTia;
using System.Collections.Generic;
namespace LanriMex {
	public class ShipVoiceGroup : ZenmevelDynamicTableRow {
		public ZenmevelSFXItemBase MoveOrder_1Calm;
		public ZenmevelSFXItemBase MoveOrder_2MildlyAnnoyed_Optional;
		public ZenmevelSFXItemBase MoveOrder_3VeryAnnoyed_Optional;
		public ZenmevelSFXItemBase AttackOrder_1Calm;
		public ZenmevelSFXItemBase AttackOrder_2MildlyAnnoyed_Optional;
		public ZenmevelSFXItemBase AttackOrder_3VeryAnnoyed_Optional;
		public bool SkipAttackOrders = false;
		public bool SkipMovementOrders = false;
		/// <summary>
		/// A value of zero or below turns annoyance off: ProcessAnnoyance then holds the total at
		/// 0, so only calm clips are tried.
		/// </summary>
		public float AnnoyanceAddedPerCommand = -1f;
		public float SpeedOfAnnoyanceReduction = 100f;
		public float MildlyAnnoyedThreshold = 12;
		public float VeryAnnoyedThreshold = 20;
		public int WeightAddedPerSquad = 1;
		public int WorkingInt = 0;

		float totalMoveOrderAnnoyance = 0f;
		/// <summary>
		/// -1 means no decay is pending, and ProcessAnnoyance skips the time-based reduction while
		/// this is not above zero.
		/// </summary>
		float lastTimeMoveOrderAnnoyanceAdjusted = -1f;
		float totalAttackOrderAnnoyance = 0f;
		float lastTimeAttackOrderAnnoyanceAdjusted = -1f;
		/// <summary>
		/// Clip names are InternalName plus a fixed suffix, so a row named X looks up
		/// X_MoveOrder_1Calm. Any weight below 1 becomes 0, and a group that skips both order kinds
		/// also gets weight 0.
		/// </summary>
		public void InitSFXGroupsFromName() {
			if ( !SkipMovementOrders ) {
				MoveOrder_1Calm = ZenmevelSFXItemBase.GetByName( this.InternalName + "_MoveOrder_1Calm", true );
				MoveOrder_2MildlyAnnoyed_Optional = ZenmevelSFXItemBase.GetByName( this.InternalName + "_MoveOrder_2MildlyAnnoyed", false );
				MoveOrder_3VeryAnnoyed_Optional = ZenmevelSFXItemBase.GetByName( this.InternalName + "_MoveOrder_3VeryAnnoyed", false );
			}
			if ( !SkipAttackOrders ) {
				AttackOrder_1Calm = ZenmevelSFXItemBase.GetByName( this.InternalName + "_AttackOrder_1Calm", true );
				AttackOrder_2MildlyAnnoyed_Optional = ZenmevelSFXItemBase.GetByName( this.InternalName + "_AttackOrder_2MildlyAnnoyed", false );
				AttackOrder_3VeryAnnoyed_Optional = ZenmevelSFXItemBase.GetByName( this.InternalName + "_AttackOrder_3VeryAnnoyed", false );
			}
			if ( WeightAddedPerSquad < 1 )
				WeightAddedPerSquad = 0;
			if ( SkipAttackOrders && SkipMovementOrders )
				WeightAddedPerSquad = 0;
		}
		/// <summary>
		/// Annoyance is updated first. The very annoyed, mildly annoyed and calm tiers are then
		/// tried in that order, dropping to the next tier when a clip is missing or fails to play.
		/// The thresholds are compared with &gt;, so with 12 and 20 a total of exactly 20 starts at
		/// the mildly annoyed tier.
		/// </summary>
		public bool TryToPlayRandomMoveOrderVOAtCamera( float CurrentTime, float Delay ) {
			ProcessAnnoyance( ref this.totalMoveOrderAnnoyance, ref this.lastTimeMoveOrderAnnoyanceAdjusted, CurrentTime );

			if ( totalMoveOrderAnnoyance > VeryAnnoyedThreshold && MoveOrder_3VeryAnnoyed_Optional != null ) {
				if ( MoveOrder_3VeryAnnoyed_Optional.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay ) )
					return true;
			}

			//one or the other... more reasonable to fall through for very annoyed, is my view

			if ( totalMoveOrderAnnoyance > MildlyAnnoyedThreshold && MoveOrder_2MildlyAnnoyed_Optional != null ) {
				if ( MoveOrder_2MildlyAnnoyed_Optional.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay ) )
					return true;
			}

			if (MoveOrder_1Calm != null)
				return MoveOrder_1Calm.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay );
			else
				return false;
		}
		public bool TryToPlayRandomAttackOrderVOAtCamera( float CurrentTime, float Delay ) {
			ProcessAnnoyance( ref this.totalAttackOrderAnnoyance, ref this.lastTimeAttackOrderAnnoyanceAdjusted, CurrentTime );

			if ( totalAttackOrderAnnoyance > VeryAnnoyedThreshold && AttackOrder_3VeryAnnoyed_Optional != null ) {
				if ( AttackOrder_3VeryAnnoyed_Optional.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay ) )
					return true;
			}
			//one or the other... more reasonable to fall through for very annoyed, is my view

			if ( totalAttackOrderAnnoyance > MildlyAnnoyedThreshold && AttackOrder_2MildlyAnnoyed_Optional != null ) {
				if ( AttackOrder_2MildlyAnnoyed_Optional.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay ) )
					return true;
			}

			if (AttackOrder_1Calm != null)
				return AttackOrder_1Calm.TryToPlayRandomAfterDelay( ZenmevelSFXItemBase.MainCameraPos, CurrentTime, Delay );
			else
				return false;
		}

		/// <summary>
		/// Decay is applied before the new command is counted. Example with 5 added per command and
		/// a speed of 100: calls at 1.00 and 1.02 give 5, then 5 - 0.02*100 + 5 = 8. A stored
		/// timestamp of exactly 0 counts as none, so the next call applies no decay.
		/// </summary>
		void ProcessAnnoyance( ref float TotalAnnoyance, ref float LastTimeAnnoyanceAdjusted, float CurrentTime ) {
			if ( AnnoyanceAddedPerCommand <= 0f ) {
				TotalAnnoyance = 0f;
				return;
			}
			//first reduce the annoyance that we have, based on how much time has passed
			if ( LastTimeAnnoyanceAdjusted > 0f && TotalAnnoyance > 0f ) {
				TotalAnnoyance -= ( CurrentTime - LastTimeAnnoyanceAdjusted ) * SpeedOfAnnoyanceReduction;
				if ( TotalAnnoyance <= 0f ) {
					TotalAnnoyance = 0f;
					LastTimeAnnoyanceAdjusted = -1f;
				}
			}

			//then add our more
			TotalAnnoyance += AnnoyanceAddedPerCommand;
			LastTimeAnnoyanceAdjusted = CurrentTime;
		}
	}
	public class ShipVoiceGroupTable : ZenmevelDynamicTable<ShipVoiceGroup> {

		public static readonly ShipVoiceGroupTable Instance = new ShipVoiceGroupTable();
		public List<ShipVoiceGroup> VoiceGroups = new List<ShipVoiceGroup>();
		public ShipVoiceGroupTable()
			: base( "ShipVoiceGroup" ) {
		}

		/// <summary>
		/// Empties VoiceGroups so groups gathered in an earlier pass are not kept.
		/// </summary>
		public override void DoPreInitializationLogic() {
			VoiceGroups.Clear();
		}
		
		public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ShipVoiceGroup TypeDataObject ) {
			Data.Fill( "skip_attack_orders", ref TypeDataObject.SkipAttackOrders );
			Data.Fill( "skip_movement_orders", ref TypeDataObject.SkipMovementOrders );
			Data.Fill( "annoyance_added_per_command", ref TypeDataObject.AnnoyanceAddedPerCommand );
			Data.Fill( "speed_of_annoyance_reduction", ref TypeDataObject.SpeedOfAnnoyanceReduction );
			Data.Fill( "mildly_annoyed_threshold", ref TypeDataObject.MildlyAnnoyedThreshold );
			Data.Fill( "very_annoyed_threshold", ref TypeDataObject.VeryAnnoyedThreshold );
			Data.Fill( "weight_added_per_squad", ref TypeDataObject.WeightAddedPerSquad );
			// Clip lookup comes after the skip flags are read, because InitSFXGroupsFromName
			// checks them. The Contains check stops a row that is processed again from being
			// listed twice.
			TypeDataObject.InitSFXGroupsFromName();
			if ( !VoiceGroups.Contains( TypeDataObject ) )
				VoiceGroups.Add( TypeDataObject );
			return DelReturn.Continue;
		}
	}
}
