/*
 * Holds per-planet, per-faction strength tallies split by stance, plus the snapshot copies that
 * long-range planning reads. A stance record is cleared with ResetForNewCounting and then filled
 * by counting code. It is then either summed into another record with AddInto or copied with
 * Overwrite, which only runs while the source's IsReadyToOverwrite flag is set. The short-range
 * record adds binary save and load with version-gated fields, plus a text dump, and the long-range
 * record adds incoming and waiting strength. LongRangePlanningData_Planet.Update refreshes one
 * snapshot per faction from the planet's live data on each call.
 */
using System;
using IxsaTia;

namespace LanriMex
{
  /// <summary>
  /// Integer tallies for one stance on one planet. The class does no counting itself: it only
  /// clears, merges and copies public fields that other code fills.
  /// </summary>
  public abstract class Base_StrengthData_PlanetFaction_Stance
  {
    /// <summary>
    /// -1 means no value. AddInto ignores negative values when merging, and ResetForNewCounting
    /// puts -1 back only when IsForNonSelf is true.
    /// </summary>
    public int SecondsSinceHadAnyStrength = -1;
    public int SecondsSinceHadAnyThreatProvokingStrength = -1;
    public int TurretStrength;
    public int NonTurretDefenseStrength;
    public int ForcefieldStrength;
    public int MobileStrength;
    public int NonGuardMobileStrength;
    public int TotalStrength;
    public int TotalStrengthVisible;
    public int TotalStrengthIncludingNonMilitary;
    public int TotalPlayerStrengthNotInTransports;
    public int TotalThreatProvokingStrength;
    public int CloakedStrength;
    public int GuardStrength;
    public int GuardStrengthVisible;
    public int ThreatStrength;
    public int ThreatStrengthVisible;
    public int RelativeToHumanTeam_ThreatStrength; //0.9 = 10% less strong than human team, 1.1 = 10% stronger than human team
    public int RelativeToHumanTeam_ThreatStrengthVisible; //0.9 = 10% less strong than human team, 1.1 = 10% stronger than human team
    public int TotalWardenStrength;
    public int TotalWardenStrengthVisible;
    public int TotalHunterStrength;
    public int TotalHunterStrengthVisible;
    /// <summary>
    /// This isn't counted in any total, because units don't count towards multiple types.  This is just for informational purposes.
    /// </summary>
    public bool HasKingUnitPresent = false;
    public int TotalUnits;
    /// <summary>
    /// One slot per hop count from 0 up to MAX_HOPS_FOR_UNENGAGED_MOBILE_STRENGTH_TRACKING, so with
    /// the constant at 3 the array has 4 entries.
    /// </summary>
    public readonly int[] UnengagedMobileStrengthByHopCount = new int[MAX_HOPS_FOR_UNENGAGED_MOBILE_STRENGTH_TRACKING + 1];
    /// <summary>
    /// This isn't used during serialization, but can be used within a single AI to mainly prevent data from getting partially updated at the wrong time.  This check is made in inclusion-from methods to be sure the data is "done" by the time it gets here.
    /// </summary>
    public bool IsReadyToOverwrite = false;
    public int GuardAIToPurchaseCostPresent;
    public int TurretAIToPurchaseCostPresent;
    public int ForcefieldAIToPurchaseCostPresent;
    public int NonTurretDefenseAIToPurchaseCostPresent;
    /// <summary>
    /// Sets the array length above and so the number of hop values SerializeTo writes.
    /// DeserializeFrom reads the stored count and drops extras, so buffers with more slots still
    /// load.
    /// </summary>
    public const int MAX_HOPS_FOR_UNENGAGED_MOBILE_STRENGTH_TRACKING = 3;
    /// <summary>
    /// Zeroes every int tally and the hop array for a fresh count. When IsForNonSelf is false the
    /// two seconds-since values are kept, so a self record carries its elapsed times across counts;
    /// otherwise they return to -1. IsReadyToOverwrite is also cleared, so Overwrite from this
    /// record does nothing until the flag is set again after counting.
    /// </summary>
    public void ResetForNewCounting( bool IsForNonSelf )
    {
      // The visible, hunter, warden and purchase-cost tallies are cleared further down, so every
      // int tally apart from the seconds-since pair ends at 0.
      this.TurretStrength = this.NonTurretDefenseStrength = this.ForcefieldStrength = this.MobileStrength = this.NonGuardMobileStrength = this.TotalStrength = this.TotalStrengthVisible = this.TotalStrengthIncludingNonMilitary = this.TotalPlayerStrengthNotInTransports = this.TotalThreatProvokingStrength = this.CloakedStrength = this.GuardStrength = this.ThreatStrength = this.ThreatStrengthVisible = this.RelativeToHumanTeam_ThreatStrength = 0;
      this.HasKingUnitPresent = false;
      this.TotalUnits = 0;
      for ( int i = 0; i < this.UnengagedMobileStrengthByHopCount.Length; i++ )
        this.UnengagedMobileStrengthByHopCount[i] = 0;
      if ( IsForNonSelf )
      {
        this.SecondsSinceHadAnyStrength = -1;
        this.SecondsSinceHadAnyThreatProvokingStrength = -1;
      }
      IsReadyToOverwrite = false;
      //v1.4
      GuardAIToPurchaseCostPresent = 0;
      TurretAIToPurchaseCostPresent = 0;
      ForcefieldAIToPurchaseCostPresent = 0;
      NonTurretDefenseAIToPurchaseCostPresent = 0;
      TotalStrengthVisible = 0;
      ThreatStrengthVisible = 0;
      GuardStrengthVisible = 0;
      RelativeToHumanTeam_ThreatStrengthVisible = 0;
      GuardStrengthVisible = 0;

      TotalHunterStrength = 0;
      TotalHunterStrengthVisible = 0;
      TotalWardenStrength = 0;
      TotalWardenStrengthVisible = 0;
    }
    /// <summary>
    /// Copies every tally from this record into Other, replacing Other's values: this is the source
    /// and Other the target. Nothing is copied while this record's IsReadyToOverwrite is false,
    /// which keeps a record from being copied before its counting is marked done. The flag itself
    /// is not copied, and fields declared in subclasses, such as IncomingStrength, are left alone.
    /// </summary>
    public void Overwrite( Base_StrengthData_PlanetFaction_Stance Other )
    {
      if ( !this.IsReadyToOverwrite )
        return;

      // Seconds-since values are copied as they are, including -1.
      Other.SecondsSinceHadAnyStrength = this.SecondsSinceHadAnyStrength;
      Other.SecondsSinceHadAnyThreatProvokingStrength = this.SecondsSinceHadAnyThreatProvokingStrength;
      Other.TurretStrength = this.TurretStrength;
      Other.NonTurretDefenseStrength = this.NonTurretDefenseStrength;
      Other.ForcefieldStrength = this.ForcefieldStrength;
      Other.MobileStrength = this.MobileStrength;
      Other.NonGuardMobileStrength = this.NonGuardMobileStrength;
      Other.TotalStrength = this.TotalStrength;
      Other.TotalStrengthIncludingNonMilitary = this.TotalStrengthIncludingNonMilitary;
      Other.TotalPlayerStrengthNotInTransports = this.TotalPlayerStrengthNotInTransports;
      Other.TotalThreatProvokingStrength = this.TotalThreatProvokingStrength;
      Other.CloakedStrength = this.CloakedStrength;
      Other.GuardStrength = this.GuardStrength;
      Other.ThreatStrength = this.ThreatStrength;
      Other.RelativeToHumanTeam_ThreatStrength = this.RelativeToHumanTeam_ThreatStrength;
      // ThisData belongs to Other, the target, and ThatData to this record, the source.
      int[] ThisData = Other.UnengagedMobileStrengthByHopCount;
      int[] ThatData = this.UnengagedMobileStrengthByHopCount;
      for ( int i = 0; i <= MAX_HOPS_FOR_UNENGAGED_MOBILE_STRENGTH_TRACKING; i++ )
        ThisData[i] = ThatData[i];
      Other.HasKingUnitPresent = this.HasKingUnitPresent;
      Other.TotalUnits = this.TotalUnits;

      //v1.4
      Other.GuardAIToPurchaseCostPresent = GuardAIToPurchaseCostPresent;
      Other.TurretAIToPurchaseCostPresent = TurretAIToPurchaseCostPresent;
      Other.ForcefieldAIToPurchaseCostPresent = ForcefieldAIToPurchaseCostPresent;
      Other.NonTurretDefenseAIToPurchaseCostPresent = NonTurretDefenseAIToPurchaseCostPresent;
      Other.TotalStrengthVisible = TotalStrengthVisible;
      Other.ThreatStrengthVisible = ThreatStrengthVisible;
      Other.RelativeToHumanTeam_ThreatStrengthVisible = RelativeToHumanTeam_ThreatStrengthVisible;
      Other.GuardStrengthVisible = GuardStrengthVisible;
      Other.TotalHunterStrengthVisible = TotalHunterStrengthVisible;
      Other.TotalHunterStrength = TotalHunterStrength;
      Other.TotalWardenStrengthVisible = TotalWardenStrengthVisible;
      Other.TotalWardenStrength = TotalWardenStrength;
    }
    /// <summary>
    /// Adds this record's tallies onto Other, so calling it once per source sums several records
    /// into one. Seconds-since values merge by taking the smaller non-negative one: this 5 and
    /// Other 3 gives 3, this 5 and Other -1 gives 5, and this -1 leaves Other unchanged. Unlike
    /// Overwrite, it does not check IsReadyToOverwrite.
    /// </summary>
    public void AddInto( Base_StrengthData_PlanetFaction_Stance Other )
    {
      if ( this.SecondsSinceHadAnyStrength >= 0 )
      {
        if ( Other.SecondsSinceHadAnyStrength >= 0 )
          Other.SecondsSinceHadAnyStrength = Math.Min( this.SecondsSinceHadAnyStrength, Other.SecondsSinceHadAnyStrength );
        else
          Other.SecondsSinceHadAnyStrength = this.SecondsSinceHadAnyStrength;
      }
      if ( this.SecondsSinceHadAnyThreatProvokingStrength >= 0 )
      {
        if ( Other.SecondsSinceHadAnyThreatProvokingStrength >= 0 )
          Other.SecondsSinceHadAnyThreatProvokingStrength = Math.Min( this.SecondsSinceHadAnyThreatProvokingStrength, Other.SecondsSinceHadAnyThreatProvokingStrength );
        else
          Other.SecondsSinceHadAnyThreatProvokingStrength = this.SecondsSinceHadAnyThreatProvokingStrength;
      }
      Other.TurretStrength += this.TurretStrength;
      Other.NonTurretDefenseStrength += this.NonTurretDefenseStrength;
      Other.ForcefieldStrength += this.ForcefieldStrength;
      Other.MobileStrength += this.MobileStrength;
      Other.NonGuardMobileStrength += this.NonGuardMobileStrength;
      Other.TotalStrength += this.TotalStrength;
      Other.TotalStrengthIncludingNonMilitary += this.TotalStrengthIncludingNonMilitary;
      Other.TotalPlayerStrengthNotInTransports += this.TotalPlayerStrengthNotInTransports;
      Other.TotalThreatProvokingStrength += this.TotalThreatProvokingStrength;
      Other.CloakedStrength += this.CloakedStrength;
      Other.GuardStrength += this.GuardStrength;
      Other.ThreatStrength += this.ThreatStrength;
      Other.RelativeToHumanTeam_ThreatStrength += this.RelativeToHumanTeam_ThreatStrength;
      int[] ThisData = Other.UnengagedMobileStrengthByHopCount;
      int[] ThatData = this.UnengagedMobileStrengthByHopCount;
      for ( int i = 0; i <= MAX_HOPS_FOR_UNENGAGED_MOBILE_STRENGTH_TRACKING; i++ )
        ThisData[i] += ThatData[i];
      // A flag, so it is combined with OR rather than summed: true if either record had it.
      Other.HasKingUnitPresent = this.HasKingUnitPresent || Other.HasKingUnitPresent;
      Other.TotalUnits += this.TotalUnits;

      //v1.4
      Other.GuardAIToPurchaseCostPresent += GuardAIToPurchaseCostPresent;
      Other.TurretAIToPurchaseCostPresent += TurretAIToPurchaseCostPresent;
      Other.ForcefieldAIToPurchaseCostPresent += ForcefieldAIToPurchaseCostPresent;
      Other.NonTurretDefenseAIToPurchaseCostPresent += NonTurretDefenseAIToPurchaseCostPresent;
      Other.TotalStrengthVisible += TotalStrengthVisible;
      Other.ThreatStrengthVisible += ThreatStrengthVisible;
      Other.RelativeToHumanTeam_ThreatStrengthVisible += RelativeToHumanTeam_ThreatStrengthVisible;
      Other.GuardStrengthVisible += GuardStrengthVisible;
      Other.TotalHunterStrengthVisible += TotalHunterStrengthVisible;
      Other.TotalHunterStrength += TotalHunterStrength;
      Other.TotalWardenStrengthVisible += TotalWardenStrengthVisible;
      Other.TotalWardenStrength += TotalWardenStrength;
    }
    /// <summary>
    /// Short log summary with just three of the tallies.
    /// </summary>
    public override string ToString()
    {
      string toreturn = "StanceToString. MobileStrength " + this.MobileStrength
                              + " TotalStrength " + this.TotalStrength
                              + " RelativeToHumanTeam_ThreatStrength " + this.RelativeToHumanTeam_ThreatStrength;
      return toreturn;
    }
  }
  /// <summary>
  /// Short-range stance record that can be written to and read from a binary buffer and dumped as
  /// text.
  /// </summary>
  public class ShortRangePlanning_StrengthData_PlanetFaction_Stance : Base_StrengthData_PlanetFaction_Stance
  {
    /// <summary>
    /// Writes fields in a fixed order that DeserializeFrom reads back one for one, with the hop
    /// array preceded by its length. The fields that DeserializeFrom reads under version checks are
    /// written after all unconditional ones, so reading an older buffer simply stops early.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
      Buffer.AddItem( SecondsSinceHadAnyStrength );
      Buffer.AddItem( SecondsSinceHadAnyThreatProvokingStrength );
      Buffer.AddItem( TurretStrength );
      Buffer.AddItem( NonTurretDefenseStrength );
      Buffer.AddItem( ForcefieldStrength );
      Buffer.AddItem( MobileStrength );
      Buffer.AddItem( NonGuardMobileStrength );
      Buffer.AddItem( TotalStrength );
      Buffer.AddItem( TotalStrengthIncludingNonMilitary );
      Buffer.AddItem( TotalThreatProvokingStrength );
      Buffer.AddItem( CloakedStrength );
      Buffer.AddItem( GuardStrength );
      Buffer.AddItem( ThreatStrength );
      Buffer.AddItem( RelativeToHumanTeam_ThreatStrength );
      // The only bool in the stream; DeserializeFrom reads it back with ReadBool at the same
      // position.
      Buffer.AddItem( HasKingUnitPresent );
      Buffer.AddItem( UnengagedMobileStrengthByHopCount.Length );
      for ( int i = 0; i < UnengagedMobileStrengthByHopCount.Length; i++ )
        Buffer.AddItem( UnengagedMobileStrengthByHopCount[i] );
      Buffer.AddItem( TotalUnits );
      Buffer.AddItem( GuardAIToPurchaseCostPresent );
      Buffer.AddItem( TurretAIToPurchaseCostPresent );
      Buffer.AddItem( ForcefieldAIToPurchaseCostPresent );
      Buffer.AddItem( NonTurretDefenseAIToPurchaseCostPresent );
      // These four are read back only when the buffer's game version is at least (0, 890).
      Buffer.AddItem( TotalStrengthVisible );
      Buffer.AddItem( ThreatStrengthVisible );
      Buffer.AddItem( RelativeToHumanTeam_ThreatStrengthVisible );
      Buffer.AddItem( GuardStrengthVisible );
      // Hunter and warden values are read back only from buffers of game version (1, 2) or later.
      Buffer.AddItem( TotalHunterStrength );
      Buffer.AddItem( TotalHunterStrengthVisible );
      Buffer.AddItem( TotalWardenStrength );
      Buffer.AddItem( TotalWardenStrengthVisible );
      Buffer.AddItem( TotalPlayerStrengthNotInTransports );
    }
    /// <summary>
    /// Builds a new record by reading fields in SerializeTo's order. IsReadyToOverwrite is not
    /// stored, so a loaded record starts with it false and Overwrite from it does nothing until the
    /// flag is set.
    /// </summary>
    public static ShortRangePlanning_StrengthData_PlanetFaction_Stance DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
    {
      ShortRangePlanning_StrengthData_PlanetFaction_Stance toreturn = new ShortRangePlanning_StrengthData_PlanetFaction_Stance();
      toreturn.SecondsSinceHadAnyStrength = Buffer.ReadInt32();
      toreturn.SecondsSinceHadAnyThreatProvokingStrength = Buffer.ReadInt32();
      toreturn.TurretStrength = Buffer.ReadInt32();
      toreturn.NonTurretDefenseStrength = Buffer.ReadInt32();
      toreturn.ForcefieldStrength = Buffer.ReadInt32();
      toreturn.MobileStrength = Buffer.ReadInt32();
      toreturn.NonGuardMobileStrength = Buffer.ReadInt32();
      toreturn.TotalStrength = Buffer.ReadInt32();
      toreturn.TotalStrengthIncludingNonMilitary = Buffer.ReadInt32();
      toreturn.TotalThreatProvokingStrength = Buffer.ReadInt32();
      toreturn.CloakedStrength = Buffer.ReadInt32();
      toreturn.GuardStrength = Buffer.ReadInt32();
      toreturn.ThreatStrength = Buffer.ReadInt32();
      toreturn.RelativeToHumanTeam_ThreatStrength = Buffer.ReadInt32();
      toreturn.HasKingUnitPresent = Buffer.ReadBool();
      // The stored count can differ from the array length. Extra values are still read and dropped
      // so the buffer position stays right, and slots past a shorter count stay 0. Example: a
      // count of 5 with a 4-slot array reads five ints and keeps the first four.
      int count = Buffer.ReadInt32();
      for ( int i = 0; i < count; i++ )
      {
        int value = Buffer.ReadInt32();
        if ( i < toreturn.UnengagedMobileStrengthByHopCount.Length )
          toreturn.UnengagedMobileStrengthByHopCount[i] = value;
      }
      toreturn.TotalUnits = Buffer.ReadInt32();

      //v1.4
      toreturn.GuardAIToPurchaseCostPresent = Buffer.ReadInt32();
      toreturn.TurretAIToPurchaseCostPresent = Buffer.ReadInt32();
      toreturn.ForcefieldAIToPurchaseCostPresent = Buffer.ReadInt32();
      toreturn.NonTurretDefenseAIToPurchaseCostPresent = Buffer.ReadInt32();

      // Fields added later are read only from buffers whose source version is new enough; an older
      // buffer leaves them at 0.
      if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 0, 890 ) )
      {
        toreturn.TotalStrengthVisible = Buffer.ReadInt32();
        toreturn.ThreatStrengthVisible = Buffer.ReadInt32();
        toreturn.RelativeToHumanTeam_ThreatStrengthVisible = Buffer.ReadInt32();
        toreturn.GuardStrengthVisible = Buffer.ReadInt32();
      }
      if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 2 ) )
      {
        toreturn.TotalHunterStrength = Buffer.ReadInt32();
        toreturn.TotalHunterStrengthVisible = Buffer.ReadInt32();
        toreturn.TotalWardenStrength = Buffer.ReadInt32();
        toreturn.TotalWardenStrengthVisible = Buffer.ReadInt32();
      }
      // The explicit 0 matches the default that the skipped fields above already keep.
      if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 7 ) )
        toreturn.TotalPlayerStrengthNotInTransports = Buffer.ReadInt32();
      else
        toreturn.TotalPlayerStrengthNotInTransports = 0;
      return toreturn;
    }
    /// <summary>
    /// Appends one "name:value" line per field, each starting with a newline, and one line per
    /// hop-array index. ForcefieldStrength is printed under the label ShieldStrength.
    /// </summary>
    public void WriteDebugDataTo( ZenmevelCharacterBuffer buffer )
    {
      buffer.Add( "\n" ).Add( "SecondsSinceHadAnyStrength" ).Add( ":" ).Add( SecondsSinceHadAnyStrength );
      buffer.Add( "\n" ).Add( "SecondsSinceHadAnyThreatProvokingStrength" ).Add( ":" ).Add( SecondsSinceHadAnyThreatProvokingStrength );
      buffer.Add( "\n" ).Add( "TurretStrength" ).Add( ":" ).Add( TurretStrength );
      buffer.Add( "\n" ).Add( "NonTurretDefenseStrength" ).Add( ":" ).Add( NonTurretDefenseStrength );
      buffer.Add( "\n" ).Add( "ShieldStrength" ).Add( ":" ).Add( ForcefieldStrength );
      buffer.Add( "\n" ).Add( "MobileStrength" ).Add( ":" ).Add( MobileStrength );
      buffer.Add( "\n" ).Add( "NonGuardMobileStrength" ).Add( ":" ).Add( NonGuardMobileStrength );
      buffer.Add( "\n" ).Add( "TotalStrength" ).Add( ":" ).Add( TotalStrength );
      buffer.Add( "\n" ).Add( "TotalStrengthVisible" ).Add( ":" ).Add( TotalStrengthVisible );
      buffer.Add( "\n" ).Add( "TotalStrengthIncludingNonMilitary" ).Add( ":" ).Add( TotalStrengthIncludingNonMilitary );
      buffer.Add( "\n" ).Add( "TotalPlayerStrengthNotInTransports" ).Add( ":" ).Add( TotalPlayerStrengthNotInTransports );
      buffer.Add( "\n" ).Add( "TotalThreatProvokingStrength" ).Add( ":" ).Add( TotalThreatProvokingStrength );
      buffer.Add( "\n" ).Add( "CloakedStrength" ).Add( ":" ).Add( CloakedStrength );
      buffer.Add( "\n" ).Add( "GuardStrength" ).Add( ":" ).Add( GuardStrength );
      buffer.Add( "\n" ).Add( "GuardStrengthVisible" ).Add( ":" ).Add( GuardStrengthVisible );
      buffer.Add( "\n" ).Add( "ThreatStrength" ).Add( ":" ).Add( ThreatStrength );
      buffer.Add( "\n" ).Add( "ThreatStrengthVisible" ).Add( ":" ).Add( ThreatStrengthVisible );
      buffer.Add( "\n" ).Add( "RelativeToHumanTeam_ThreatStrength" ).Add( ":" ).Add( RelativeToHumanTeam_ThreatStrength );
      buffer.Add( "\n" ).Add( "RelativeToHumanTeam_ThreatStrengthVisible" ).Add( ":" ).Add( RelativeToHumanTeam_ThreatStrengthVisible );
      buffer.Add( "\n" ).Add( "HasKingUnitPresent" ).Add( ":" ).Add( HasKingUnitPresent );
      for ( int i = 0; i < UnengagedMobileStrengthByHopCount.Length; i++ )
        buffer.Add( "\n" ).Add( "UnengagedMobileStrengthByHopCount[" ).Add( i ).Add( "]:" ).Add( UnengagedMobileStrengthByHopCount[i] );
      buffer.Add( "\n" ).Add( "TotalUnits" ).Add( ":" ).Add( TotalUnits );
      buffer.Add( "\n" ).Add( "GuardAIToPurchaseCostPresent" ).Add( ":" ).Add( GuardAIToPurchaseCostPresent );
      buffer.Add( "\n" ).Add( "TurretAIToPurchaseCostPresent" ).Add( ":" ).Add( TurretAIToPurchaseCostPresent );
      buffer.Add( "\n" ).Add( "ForcefieldAIToPurchaseCostPresent" ).Add( ":" ).Add( ForcefieldAIToPurchaseCostPresent );
      buffer.Add( "\n" ).Add( "NonTurretDefenseAIToPurchaseCostPresent" ).Add( ":" ).Add( NonTurretDefenseAIToPurchaseCostPresent );
      buffer.Add( "\n" ).Add( "TotalHunterStrength" ).Add( ":" ).Add( TotalHunterStrength );
      buffer.Add( "\n" ).Add( "TotalHunterStrengthVisible" ).Add( ":" ).Add( TotalHunterStrengthVisible );
      buffer.Add( "\n" ).Add( "TotalWardenStrength" ).Add( ":" ).Add( TotalWardenStrength );
      buffer.Add( "\n" ).Add( "TotalWardenStrengthVisible" ).Add( ":" ).Add( TotalWardenStrengthVisible );
    }
  }
  /// <summary>
  /// Long-range copy of a stance record with two extra values. LongRangePlanningData_Planet.Update
  /// zeroes both on each refresh, since Overwrite does not touch them.
  /// </summary>
  public class LongRangePlanning_StrengthData_PlanetFaction_Stance : Base_StrengthData_PlanetFaction_Stance
  {

    /// <summary>
    /// Some stance has said by this factor they want to provide help, so look for waiting guys.
    /// This is used during the long-range path to loosely track who is inbound based on the permission granted
    /// This is also used to figure out how badly a stance needs reinforcements, why they would waiting
    /// </summary>
    public int IncomingStrength;
    /// <summary>
    /// Some stance has said by this factor they need to have reinforcements, so help them out
    /// </summary>
    public int WaitingStrength;

  }

  /// <summary>
  /// Long-range snapshot for one faction on one planet: one stance record per FactionStance value,
  /// this faction's raid scores, and a list of waiting entity IDs.
  /// LongRangePlanningData_Planet.Update refreshes all of them.
  /// </summary>
  public class LongRangePlanningData_PlanetFaction
  {
    /// <summary>
    /// This is the output of a method, so how much *I* consider this planet an attractive target to raid.  Other copies of me should agree on this, but don't actually have to.
    /// </summary>
    public int MyDesireToRaidThisPlanet;
    /// <summary>
    /// This is the output of a method, so my calculation for how difficult the movement is.
    /// </summary>
    public int MyDifficultyInRaidingThisPlanet;
    /// <summary>
    /// The constructor fills one record for each stance from Self up to but not including MAX, so
    /// no entry is null after construction.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_FactionStance<LongRangePlanning_StrengthData_PlanetFaction_Stance> DataByStance;
    /// <summary>
    /// Cleared on each Update.
    /// </summary>
    public readonly System.Collections.Generic.List<long> EntityIDsWaitingAgainstThisPlanet = new System.Collections.Generic.List<long>();
    public LongRangePlanningData_PlanetFaction()
    {
      DataByStance = new ZenmevelEnumIndexedArray_FactionStance<LongRangePlanning_StrengthData_PlanetFaction_Stance>();
      for ( FactionStance stance = FactionStance.Self; stance < FactionStance.MAX; stance++ )
        DataByStance[stance] = new LongRangePlanning_StrengthData_PlanetFaction_Stance();
    }
  }
  /// <summary>
  /// Long-range view of one planet: its controlling faction, the faction with special influence
  /// there, and one snapshot per faction copied from live planet data.
  /// </summary>
  public class LongRangePlanningData_Planet
  {
    public Faction ControllingFaction;
    public Faction FactionWithSpecialInfluence;
    /// <summary>
    /// Integer here is the faction index, and you only have data for those factions that were alive when it was created 
    /// As such, this could be null for any data, and you can't rely on the array to be filled, either
    /// </summary>
    public readonly ZenmevelSparseLookup<int, LongRangePlanningData_PlanetFaction> PlanetFactionDataByIndex = new ZenmevelSparseLookup<int, LongRangePlanningData_PlanetFaction>();
    /// <summary>
    /// Run on the non-sim thread
    /// </summary>
    public void Update( Planet Planet )
    {
      ControllingFaction = Planet.GetControllingFaction();
      FactionWithSpecialInfluence = Planet.GetFactionWithSpecialInfluenceHere();

      // Slot i matches the faction at position i in Factions for this call.
      for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
      {
        Faction f = World_AIW2.Instance.Factions[i];
        PlanetFaction planetFaction = Planet.GetPlanetFactionForFaction( f );

        // Created on the first Update for that index and reused afterwards, so references to a
        // planetData object stay valid across updates.
        if ( PlanetFactionDataByIndex[i] == null )
          PlanetFactionDataByIndex[i] = new LongRangePlanningData_PlanetFaction();

        LongRangePlanningData_PlanetFaction planetData = PlanetFactionDataByIndex[i];
        for ( FactionStance stance = FactionStance.Self; stance < FactionStance.MAX; stance++ )
        {
          LongRangePlanning_StrengthData_PlanetFaction_Stance toSet = planetData.DataByStance[stance];
          // The flag is raised only around this copy, so Overwrite always copies here. The live
          // record ends with the flag false, whatever it was before.
          planetFaction.DataByStance[stance].IsReadyToOverwrite = true;
          planetFaction.DataByStance[stance].Overwrite( toSet );
          planetFaction.DataByStance[stance].IsReadyToOverwrite = false;
          // Waiting and incoming strength restart at 0 after each refresh, because Overwrite
          // leaves them as they were.
          toSet.WaitingStrength = 0;
          toSet.IncomingStrength = 0;
        }
        // Both scores come from the faction's own implementation, called once per faction for this
        // planet.
        planetData.MyDesireToRaidThisPlanet = f.Implementation.GetRaidDesirability( f, Planet );
        planetData.MyDifficultyInRaidingThisPlanet = f.Implementation.GetRaidTraversalDifficulty( f, Planet );
        planetData.EntityIDsWaitingAgainstThisPlanet.Clear();
      }
    }
    /// <summary>
    /// True when either the controller or the influencer reports hostility toward faction. The
    /// controller is checked first, and if it is hostile the influencer is not asked.
    /// </summary>
    public bool GetIsEitherControllerOrInfluencerHostileTo( Faction faction )
    {
      if ( ControllingFaction.GetIsHostileTowards( faction ) )
        return true;
      if ( FactionWithSpecialInfluence.GetIsHostileTowards( faction ) )
        return true;
      return false;
    }
  }
}
