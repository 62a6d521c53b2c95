/*
 * Records one hack by a faction's squad against a unit type or a planet. The event is made when
 * the hack starts and is advanced once per game second while the squad holds it as its active
 * hack. It ends either by cancellation or by completion. ProcessSecond walks the hackers rollup
 * and hands each active hack to DoHackSecond, which charges the faction's stored hacking points.
 * On completion, DoHackSecond grants science and acts on the first matching target before calling
 * Finish. Finish stamps the result fields, detaches the hack from the squad and logs the ToString
 * text. SerializeTo and DeserializeFrom write and read the fields in one fixed order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using IxsaTia;
namespace LanriMex
{
  public class HackingEvent
  {
    /// <summary>
    /// Game second at which Create ran. DoHackSecond subtracts it from the current second and
    /// completes the hack once the difference reaches the hack type's effective duration.
    /// </summary>
    public int HackStartTime;
    public int HackingFactionIndex;
    /// <summary>
    /// Resolved through the world only when needed. If the index no longer gives a faction,
    /// DoHackSecond skips the target search and ToString falls back to the neutral faction for
    /// colouring.
    /// </summary>
    public int HackedFactionIndex;
    /// <summary>
    /// This is "planet targeted", if it's not planet targeted then this is the planet the squad was on
    /// </summary>
    public int PlanetIndex;
    /// <summary>
    /// Chooses the branch in ToString. Events against a planet get only the target line, without
    /// the added units, tech, AIP, science or cancellation lines.
    /// </summary>
    public bool IsAgainstPlanet;
    public GameEntityTypeData HackedEntityTypeData;
    public HackingType HackType;
    /// <summary>
    /// Read only by ToString, and only when the hack type marks it as a ship type name. It is then
    /// looked up by name in the entity type table.
    /// </summary>
    public string RelatedStringOrNull;
    /// <summary>
    /// -1 is the "no value" marker. Create always overwrites it with the caller's value, and older
    /// saves load with -1.
    /// </summary>
    public int RelatedIntOrNull = -1;
    #region Stuff from the completed hack
    public int HackEndTime;
    /// <summary>
    /// Grows by the hack type's per-second cost on every second the faction could pay, so it holds
    /// the total actually charged.
    /// </summary>
    public FInt HackingPointsSpent;
    /// <summary>
    /// Snapshot of the faction's stored hacking taken in Finish, after the last charge of a
    /// completed hack or at the moment of cancellation.
    /// </summary>
    public FInt HackingPointsLeftAfterHack;
    public FInt AIPchanged;
    public int ScienceGained;
    public bool WasCancelled;
    /// <summary>
    /// Read by ToString in step with RelatedInt: entry i of RelatedInt is the count shown for entry
    /// i here, so RelatedInt needs at least as many entries as this list.
    /// </summary>
    public List<GameEntityTypeData> RelatedEntityTypeData;
    public List<int> RelatedInt;
    public List<TechUpgrade> RelatedTech;
    public FInt HackingMultiplier;
    #endregion
    /// <summary>
    /// Private, so instances come only from Create and DeserializeFrom, which both leave every list
    /// non-null.
    /// </summary>
    private HackingEvent() { }
    public static HackingEvent Create( int HackingFactionIndex, int HackedFactionIndex, int PlanetIndex, HackingType HackType, GameEntityTypeData HackedEntityTypeOrNull, bool IsAgainstPlanet, string RelatedStringOrNull, int RelatedIntOrNull )
    {
      // Every result field is reset below so that a new event starts with zero cost, no end time
      // and empty lists.
      HackingEvent result = new HackingEvent();
      result.HackStartTime = World_AIW2.Instance.GameSecond;
      result.HackingFactionIndex = HackingFactionIndex;
      result.HackedFactionIndex = HackedFactionIndex;
      result.PlanetIndex = PlanetIndex;
      result.HackType = HackType;
      result.HackedEntityTypeData = HackedEntityTypeOrNull;
      result.IsAgainstPlanet = IsAgainstPlanet;
      result.RelatedStringOrNull = RelatedStringOrNull;
      result.RelatedIntOrNull = RelatedIntOrNull;
      result.HackEndTime = 0;
      result.HackingPointsSpent = FInt.Zero;
      result.HackingPointsLeftAfterHack = FInt.Zero;
      result.AIPchanged = FInt.Zero;
      result.ScienceGained = 0;
      result.WasCancelled = false;
      result.RelatedEntityTypeData = new List<GameEntityTypeData>();
      result.RelatedInt = new List<int>();
      result.RelatedTech = new List<TechUpgrade>();
      result.HackingMultiplier = FInt.Zero;
      return result;
    }
    /// <summary>
    /// Run once a game second by the world: each hacker with a hack under way pays the hack's
    /// per-second cost, and a hack that has lasted its duration completes.
    /// </summary>
    public static void ProcessSecond( ZenmevelSimContext Context )
    {
      // The delegate returns Continue for every hacker, so the walk never stops early and every
      // hacker with an active hack gets one step per call.
      World_AIW2.Instance.DoForEntities( EntityRollupType.Hackers, delegate ( GameEntity_Squad Hacker )
      {
        // Hackers without an active hack are skipped. Finish nulls this field, so a finished or
        // cancelled hack is not processed again.
        if ( Hacker.ActiveHack != null )
          Hacker.ActiveHack.DoHackSecond( Hacker, Context );
        return DelReturn.Continue;
      } );
    }
    /// <summary>
    /// A faction that can no longer pay the per-second cost loses the hack: it is cancelled and the
    /// scenario is told of the failure. On completion the hacking faction gets the hack's science,
    /// and the target is hacked and destroyed by the world's rule for its kind (a unit that grants
    /// ships to command stations, or one that raises ship caps), or else destroyed if the hack type
    /// says so. Either way the hacker is free again and the event goes to the message log.
    /// </summary>
    private void DoHackSecond( GameEntity_Squad Hacker, ZenmevelSimContext Context )
    {
      Faction faction = Hacker.PlanetFaction.Faction;
      // The check comes before any charge, so stored hacking never goes below zero here. For
      // example, with a cost of 5 per second and 3 stored, the hack is cancelled and nothing is
      // deducted for that second.
      if ( faction.StoredHacking < this.HackType.HackingCostPerSecond )
      {
        this.WasCancelled = true;
        // Finish runs before the scenario is told, so the hacker's active hack is already null and
        // the log message already queued when DoOnFailedHack sees the squad.
        this.Finish( Hacker, faction, Context );
        World_AIW2.Instance.SetupStoredLongTerm.Scenario.Implementation.DoOnFailedHack( Hacker, Context );
        return;
      }
      // The charge is made before the duration check, so the second on which the hack completes is
      // paid for as well. With cost 10, duration 3 and a start at second 100, the calls at seconds
      // 101, 102 and 103 each charge 10, and the one at 103 completes.
      faction.StoredHacking -= this.HackType.HackingCostPerSecond;
      this.HackingPointsSpent += this.HackType.HackingCostPerSecond;
      if ( World_AIW2.Instance.GameSecond - this.HackStartTime < this.HackType.GetEffectiveHackDuration() )
        return;
      // Science is granted only on completion and is recorded on the event so that ToString can
      // report it.
      this.ScienceGained = this.HackType.ScienceToGrantOnCompletion;
      faction.StoredScience += this.ScienceGained;
      // Stays null when there is no target type, when the hacked faction is gone, or when no
      // entity of that type remains on the planet. In that case only science is granted before
      // Finish.
      GameEntity_Squad target = null;
      Faction hackedFaction = World_AIW2.Instance.GetFactionByIndex( this.HackedFactionIndex );
      if ( this.HackedEntityTypeData != null && hackedFaction != null )
        World_AIW2.Instance.GetPlanetByIndex( this.PlanetIndex ).GetPlanetFactionForFaction( hackedFaction ).Entities.DoForEntities( this.HackedEntityTypeData, delegate ( GameEntity_Squad Entity )
        {
          target = Entity;
          // Break stops at the first entity of the type, so exactly one unit is acted on even if
          // the planet holds several.
          return DelReturn.Break;
        } );
      if ( target != null )
      {
        // The checks run in this order. A unit in the command-station grant rollup is handled
        // there even if it is also in the ship-cap rollup, and the hack type's destroy flag is
        // consulted only for units in neither rollup. Both world handlers receive this event.
        if ( target.TypeData.RollupLookup[EntityRollupType.GrantsAddedToCommandStation] )
          World_AIW2.Instance.HackAndDestroyGlobalCommandAugmenter( target, this, Context );
        else if ( target.TypeData.RollupLookup[EntityRollupType.ShipCapMultipier] )
          World_AIW2.Instance.HackAndDestroyIntraGalacticCoordinator( target, this, Context );
        else if ( this.HackType.DestroyHackTargetAtCompletion )
          target.Despawn( Context, true, InstancedRendererDeactivationReason.WasHackedFully );
      }
      // Reached only on completion. Cancellation calls Finish earlier and returns.
      this.Finish( Hacker, faction, Context );
    }
    private void Finish( GameEntity_Squad Hacker, Faction HackingFaction, ZenmevelSimContext Context )
    {
      // The end time is stamped here for both completed and cancelled hacks.
      this.HackEndTime = World_AIW2.Instance.GameSecond;
      this.HackingPointsLeftAfterHack = HackingFaction.StoredHacking;
      // Clearing this ends processing for the hack and frees the squad to start another.
      Hacker.ActiveHack = null;
      // ToString reads the fields set just above, so they must be assigned before this call.
      World_AIW2.Instance.QueueLogMessageCommand( this.ToString(), Context );
    }
    /// <summary>
    /// The write order must match DeserializeFrom field for field, because the buffer holds values
    /// without names.
    /// </summary>
    public void SerializeTo( ZenmevelSerializationBuffer Buffer )
    {
      Buffer.AddItem( this.HackStartTime );
      Buffer.AddItem( this.HackingFactionIndex );
      Buffer.AddItem( this.HackedFactionIndex );
      Buffer.AddItem( this.PlanetIndex );
      Buffer.AddItem( this.IsAgainstPlanet );
      // Entity types are stored by table index and hack types by internal name. The readers use
      // the same lookups.
      GameEntityTypeDataTable.Instance.SerializeByIndex( this.HackedEntityTypeData, Buffer );
      HackingTypeTable.Instance.SerializeByInternalName( this.HackType, Buffer );
      // A null string is written as empty, so a loaded event never has a null RelatedStringOrNull.
      Buffer.AddItem( this.RelatedStringOrNull == null ? string.Empty : this.RelatedStringOrNull );
      Buffer.AddItem( this.RelatedIntOrNull );
      Buffer.AddItem( this.HackEndTime );
      Buffer.AddItem( this.HackingPointsSpent );
      Buffer.AddItem( this.HackingPointsLeftAfterHack );
      Buffer.AddItem( this.AIPchanged );
      Buffer.AddItem( this.ScienceGained );
      Buffer.AddItem( this.WasCancelled );
      // Each list is written as its count followed by that many items, which is what the reader's
      // loops expect.
      Buffer.AddItem( this.RelatedEntityTypeData.Count );
      for ( int i = 0; i < this.RelatedEntityTypeData.Count; i++ )
      {
        GameEntityTypeDataTable.Instance.SerializeByIndex( this.RelatedEntityTypeData[i], Buffer );
      }
      Buffer.AddItem( this.RelatedInt.Count );
      for ( int i = 0; i < this.RelatedInt.Count; i++ )
      {
        Buffer.AddItem( this.RelatedInt[i] );
      }
      Buffer.AddItem(this.RelatedTech.Count);
      for (int i = 0; i < this.RelatedTech.Count; i++)
      {
        TechUpgradeTable.Instance.SerializeByInternalName(this.RelatedTech[i], Buffer);
      }
      // Written last, matching the reader, which reads it only for saves at or above its format
      // version.
      Buffer.AddItem( this.HackingMultiplier );
    }
    public static HackingEvent DeserializeFrom( ZenmevelDeserializationBuffer Buffer )
    {
      HackingEvent result = new HackingEvent();
      result.HackStartTime = Buffer.ReadInt32();
      result.HackingFactionIndex = Buffer.ReadInt32();
      result.HackedFactionIndex = Buffer.ReadInt32();
      result.PlanetIndex = Buffer.ReadInt32();
      result.IsAgainstPlanet = Buffer.ReadBool();
      result.HackedEntityTypeData = GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, "HackingEvent" );
      result.HackType = HackingTypeTable.Instance.DeserializeByInternalName( Buffer, "HackingEvent" );
      // These two fields were added to the save format later. Older saves fall back to an empty
      // string and the -1 marker.
      if (Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 4 ) )
      {
        result.RelatedStringOrNull = Buffer.ReadString();
        result.RelatedIntOrNull = Buffer.ReadInt32();
      }
      else
      {
        result.RelatedStringOrNull = string.Empty;
        result.RelatedIntOrNull = -1;
      }
      result.HackEndTime = Buffer.ReadInt32();
      result.HackingPointsSpent = Buffer.ReadFInt();
      result.HackingPointsLeftAfterHack = Buffer.ReadFInt();
      result.AIPchanged = Buffer.ReadFInt();
      result.ScienceGained = Buffer.ReadInt32();
      result.WasCancelled = Buffer.ReadBool();
      // The count is read first and sizes each loop. A count of zero gives an empty list rather
      // than null.
      int count = Buffer.ReadInt32();
      result.RelatedEntityTypeData = new List<GameEntityTypeData>();
      for ( int i = 0; i < count; i++ )
      {
        result.RelatedEntityTypeData.Add( GameEntityTypeDataTable.Instance.DeserializeByIndex( Buffer, "HackingEvent" ) );
      }
      count = Buffer.ReadInt32();
      result.RelatedInt = new List<int>();
      for ( int i = 0; i < count; i++ )
      {
        result.RelatedInt.Add( Buffer.ReadInt32() );
      }
      count = Buffer.ReadInt32();
      result.RelatedTech = new List<TechUpgrade>();
      for ( int i = 0; i < count; i++ )
      {
        result.RelatedTech.Add( TechUpgradeTable.Instance.DeserializeByInternalName( Buffer, "GameEntDeser" ) );
      }
      // For older saves, HackingMultiplier keeps the type's default value.
      if ( Buffer.FromGameVersion.GetGreaterThanOrEqualTo( 1, 8 ) )
        result.HackingMultiplier = Buffer.ReadFInt();
      return result;
    }
    public override string ToString()
    {
      ZenmevelDoubleCharacterBuffer Buffer = new ZenmevelDoubleCharacterBuffer();
      Faction hackingFaction = World_AIW2.Instance.GetFactionByIndex( this.HackingFactionIndex );
      Faction hackedFaction = World_AIW2.Instance.GetFactionByIndex( this.HackedFactionIndex );
      Planet planet = World_AIW2.Instance.GetPlanetByIndex( this.PlanetIndex );
      // The fallback keeps the colour lookups below from needing a faction that may no longer
      // exist.
      if (hackedFaction == null)
        hackedFaction = World_AIW2.Instance.GetNeutralFaction();
      Buffer.Add( Engine_Universal.ToHoursAndMinutesString( this.HackStartTime ) );
      Buffer.Add( ": Hack " );
      Buffer.Add( this.HackType.DisplayName, hackingFaction.TeamCenterColor.ColorHexBrighter );
      // A ship type name that is not found in the table is shown as the word "null" rather than
      // skipped.
      if ( this.HackType.RelatedStringIsAShipType && this.RelatedStringOrNull != null && this.RelatedStringOrNull.Length > 0 )
      {
        GameEntityTypeData type = GameEntityTypeDataTable.Instance.GetRowByName( this.RelatedStringOrNull );
        Buffer.Add( " (" ).Add( type == null ? "null" : type.DisplayName ).Add( ")" );
      }
      // Points are converted to double only for display and formatted with thousands separators,
      // so 12345.6 shows as "12,346".
      Buffer.Add( " costing " ).Add( this.HackingPointsSpent.ToDoubleNonSim().ToString( "#,##0" ), "8092ff" ).Add( " hacking points." );
      // The remainder is shown only when positive, so a faction left with zero points gets no
      // "left" note.
      if ( this.HackingPointsLeftAfterHack > FInt.Zero )
        Buffer.Add( " (" ).Add( this.HackingPointsLeftAfterHack.ToDoubleNonSim().ToString( "#,##0" ), "8092ff" ).Add( " left)" );
      Buffer.Add( "\n" );
      if ( this.IsAgainstPlanet )
      {
        if ( this.HackedEntityTypeData != null )
        {
          Buffer.Add( "\tThis hack was against" );
          if ( this.DoesStringStartWithVowel( this.HackedEntityTypeData.GetDisplayName() ) )
            Buffer.Add( " an " );
          else
            Buffer.Add( " a " );
          Buffer.Add( this.HackedEntityTypeData.GetDisplayName(), hackedFaction.TeamCenterColor.ColorHexBrighter ).Add( ".\n" );
        }
        else
          Buffer.Add( " \tThis hack was against " ).Add( planet.Name, "8092ff" ).Add( ".\n" );
      }
      else
      {
        if ( this.HackedEntityTypeData != null )
        {
          Buffer.Add( "\tThis hack was against" );
          if ( this.DoesStringStartWithVowel( this.HackedEntityTypeData.GetDisplayName() ) )
            Buffer.Add( " an " );
          else
            Buffer.Add( " a " );
          Buffer.Add( this.HackedEntityTypeData.GetDisplayName(), hackedFaction.TeamCenterColor.ColorHexBrighter ).Add( " on " ).Add( planet.Name, "8092ff" ).Add( ".\n" );
        }
        // Each added entry is printed as count and type name, joined by commas, with no comma
        // after the last.
        if ( this.RelatedEntityTypeData.Count > 0 )
        {
          Buffer.Add( "\tThis hack added " );
          for ( int i = 0; i < this.RelatedEntityTypeData.Count; i++ )
          {
            Buffer.Add( this.RelatedInt[i].ToString(), "7699ff" ).Add( "x " ).Add( this.RelatedEntityTypeData[i].GetDisplayName(), "cfd988" );
            if ( i < this.RelatedEntityTypeData.Count - 1 )
              Buffer.Add( ", " );
          }
          Buffer.Add( " to your forces." );
          Buffer.Add( "\n" );
        }
        if ( this.RelatedTech.Count > 0 )
        {
          Buffer.Add( "\tThis hack gave Tech " );
          for ( int i = 0; i < this.RelatedTech.Count; i++ )
          {
            Buffer.Add( this.RelatedTech[i].DisplayName, "7699ff" );
            if ( i < this.RelatedTech.Count - 1 )
              Buffer.Add( ", " );
          }
          Buffer.Add(".\n");
        }
        // A zero change prints nothing. Positive and negative changes get different colours.
        if ( this.AIPchanged != FInt.Zero )
        {
          Buffer.Add( "\tThis changed the AIP by " );
          if ( this.AIPchanged > FInt.Zero )
            Buffer.Add( this.AIPchanged.ToDoubleNonSim().ToString( "#,##0" ), "ffbca1" );
          else
            Buffer.Add( this.AIPchanged.ToDoubleNonSim().ToString( "#,##0" ), "ff0000" );
          Buffer.Add( ".\n" );
        }
        if ( this.ScienceGained != 0 )
        {
          Buffer.Add( "\tThis changed your science by " ).Add( this.ScienceGained.ToString(), "a1ffa1" ).Add( ".\n" );
        }
        if ( this.WasCancelled )
        {
          Buffer.Add("\tThis hack was cancelled.\n");
        }
      }
      // Returns the built text and resets the buffer, so the buffer is not reused with stale
      // content.
      return Buffer.GetStringAndResetForNextUpdate();
    }
    /// <summary>
    /// Chooses between "an" and "a" from the first character alone, for example "Orbital" gives
    /// "an". The string must not be empty.
    /// </summary>
    bool DoesStringStartWithVowel( string str )
    {
      char c = str[0];
      bool result = "aeiouAEIOU".IndexOf( c ) >= 0;
      return result;
    }
  }
}
