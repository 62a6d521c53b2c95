/*
 * Loads entity type rows from XML and keeps lookup indexes over them: enum-keyed lists for
 * special, other-special and rollup types, and a string-keyed tag lookup. Pre-initialization gives
 * every enum slot an empty list and clears the tag lookup. Post-initialization skips rows copied
 * via deprecation, computes balance stats for the rest and fills the tag lookup. InitVisualBits is
 * a coroutine that runs each row's one-time init while reporting progress. The random pickers draw
 * from these indexes using the caller's sim context random, and DumpBalanceStatsToCSV writes ship
 * stats to a CSV and an XML info file.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using IxsaTia;

namespace LanriMex
{
  public class GameEntityTypeDataTable : ZenmevelDynamicTable<GameEntityTypeData>
  {
    /// <summary>
    /// These three enum-indexed arrays get a fresh empty list per enum value in
    /// DoPreInitializationLogic. The random pickers below read them and treat a null or empty slot
    /// as no match.
    /// </summary>
    public readonly ZenmevelEnumIndexedArray_SpecialEntityType<List<GameEntityTypeData>> RowsBySpecialType = new ZenmevelEnumIndexedArray_SpecialEntityType<List<GameEntityTypeData>>();
    public readonly ZenmevelEnumIndexedArray_OtherSpecialEntityType<List<GameEntityTypeData>> RowsByOtherSpecialType = new ZenmevelEnumIndexedArray_OtherSpecialEntityType<List<GameEntityTypeData>>();
    public readonly ZenmevelEnumIndexedArray_EntityRollupType<List<GameEntityTypeData>> RowsByRollup = new ZenmevelEnumIndexedArray_EntityRollupType<List<GameEntityTypeData>>();
    /// <summary>
    /// Maps each tag to its rows. It is rebuilt from scratch in DoPostInitializationLogic, which
    /// creates a list the first time a tag is seen.
    /// </summary>
    public readonly ZenmevelSparseLookup<string, List<GameEntityTypeData>> RowsByTag = new ZenmevelSparseLookup<string, List<GameEntityTypeData>>();

    /// <summary>
    /// Progress labels for InitVisualBits; one is picked per run and shown for every progress step
    /// of that run.
    /// </summary>
    private string[] visualBitsStringsToRandomlyChooseFrom = new string[] { "Reticulate Splines", "Planetary Collision Avoidance", "Smooth All Plasma Cells", "Ensure Ordnance Functional", "Wake Crew From Cryosleep", "Check Forcefield Integrity", "Bend Laws Of Gravity", "Investigate Tachyons", "Install Replacement Weapons", "Fiddle With Inertial Dampers", 
                                                                            "Scan For Internal Dissent", "Re-Scan For Hostile Intelligences", "Notify Next Of Kin", "Turn Systems On And Off Again", "Ensure Time Travel Still Nonfunctional", "Draw Power From Black Holes", "Investigate Temporal Vortex", "Re-Route Anti-Matter", "Reboot Warp Drives", "Calculate Improbability", 
                                                                            "Check for Magnetic Feedback", "Ensure Engines Can Take It", "Restrain Self From Stating The Odds", "Calculate Closest Relative Dimensions", "Eject And Reinsert Warp Cores", "Issue Sufficient Warnings", "Download Memories To Dark Obelisk", "Toy With Natives On Nearby Planet", "Integrate Leading Edges", "Redefine Best Practices", 
                                                                            "Upgrade /dev/null", "Download Extra RAM", "Run Ground Wires To All Spacecraft", "Disconnect All Space Elevators", "Upgrade Blast Capacity", "Facility Burst Components", "Flex All Capacitors", "Submitting Paperwork To High Command", "Printing Paper Copies Of All Data Banks", "Jiggling All Adapters", 
                                                                            "Polarize Deflectors", "Obfuscating Hulls", "Transgressing Quanta", "Checking Discrete Energy", "Dreaming Of Quantum Computers", "Collecting Solar Wind", "Gathering Nuclear Power", "Breaking Nuclear Bonds", "Uncoupling Aft Ports", "Reformatting Navigation", 
                                                                            "Designing Antimatter Grid", "Detecting Microfractures", "Re-inverting All Vacuum Chambers", "Investigating Proton Farm", "Irradiating Low-Ranking Crew", "Isolating Thorium", "Remembering Singularity", "Inhibiting Isotope Emitters", "Compensate for Neutrino Variance", "Detecting Power Spikes",
                                                                            "Reassembling All Ships", "Weaponizing Cryonics", "Balancing Thermals", "Replicating Terminal", "Unscrewing Unessential Parts", "Rewire Lower Decks", "Destroying Nanotech Chamber", "Investigating Parabolic Thrust", "Ejecting Data Cores", "Harmonizing Prisms",
                                                                            "Realigning Flow", "Resynchronize Auxiliary Primaries", "Accounting For Decay", "Detecting Antimatter", "Engaging Dorsal Circuits", "Routing Emergency Power", "Discharging Static", "Investigating Meaning Of Life", "Recording Result: 42", "EXTERMINATE! EXTERMINATE!", 
                                                                            "Broadcasting Peace Message", "Remote Probe Programmed To Replicate", "Break Target Into Component Compounds", "Harvesting Magnetic Monopoles", "Reversing Particle Flux", "Reactivate Cold Fusion Reactor", "Assimilate Technological Distinctiveness", "Deploying Portable Singularity", "Computing Last Digit of PI", "Jettisoning VIPs", "Feeding Random Generator Monkeys", "Re-attaching Front Part"};

    /// <summary>
    /// Shared single instance, used for example by GameEntity_Other when serializing its type by
    /// index.
    /// </summary>
    public static readonly GameEntityTypeDataTable Instance = new GameEntityTypeDataTable();
    public GameEntityTypeDataTable() : base( "GameEntity", ZenmevelDynamicTableType.XML_Root, true, true )
    {
    }
    public override void DoPreInitializationLogic()
    {
      // Each loop runs from None up to but excluding XXX_MAX, so every real enum value, None
      // included, gets its own new list and any lists from an earlier load are replaced.
      for (SpecialEntityType type = SpecialEntityType.None; type < SpecialEntityType.XXX_MAX; type++)
        this.RowsBySpecialType[type] = new List<GameEntityTypeData>();

      for (OtherSpecialEntityType type = OtherSpecialEntityType.None; type < OtherSpecialEntityType.XXX_MAX; type++)
        this.RowsByOtherSpecialType[type] = new List<GameEntityTypeData>();

      for (EntityRollupType type = EntityRollupType.None; type < EntityRollupType.XXX_MAX; type++)
        this.RowsByRollup[type] = new List<GameEntityTypeData>();

      this.RowsByTag.Clear();
    }

    /// <summary>
    /// Coroutine, so the caller must enumerate it to completion. Each resume initializes the rows
    /// up to the next progress report, and stopping early leaves the remaining rows uninitialized.
    /// </summary>
    public IEnumerator InitVisualBits()
    {
      string visualBitsStringToUse = visualBitsStringsToRandomlyChooseFrom[Engine_Universal.PermanentQualityRandom.Next(0, visualBitsStringsToRandomlyChooseFrom.Length)]; //intentionally not the Sim one

      for (int i = 0; i < this.Rows.Count; i++)
      {
        GameEntityTypeData typeData = this.Rows[i];
        // Progress is reported before rows 0, 10, 20 and so on; with 25 rows that is three yields,
        // the last showing 20 of 25.
        if (i % 10 == 0 ) yield return Engine_Universal.WriteNextInitStage(visualBitsStringToUse, i, (int)(Rows.Count));

        // Runs for every row, including deprecation copies, which the other passes skip.
        typeData.InitOnceOnlyEverOrBadThingsHappen();
      }
    }

    public override void DoPostInitializationLogic()
    {
      // Cleared first so that a repeated post-init does not append rows again to existing tag
      // lists.
      this.RowsByTag.Clear();

      for ( int i = 0; i < this.Rows.Count; i++ )
      {
        GameEntityTypeData data = this.Rows[i];
        // Rows copied via deprecation are left out of the stats and the tag index, so tag-based
        // picks never return them.
        if (data.WasCopiedViaDeprecation)
          continue;

        // One-time stats come before the recalculation, which RecalculateAllBalanceStats can later
        // rerun on its own.
        data.ComputeBalanceStats_OneTimeOnly();
        data.RecalculateBalanceStats();

        for ( int j = 0; j < data.Tags.Count; j++ )
        {
          string tag = data.Tags[j];
          if (!this.RowsByTag.GetHasKey( tag ))
            this.RowsByTag[tag] = new List<GameEntityTypeData>();

          // A row is added once for each occurrence of the tag in its Tags list.
          this.RowsByTag[tag].Add( data );
        }
      }
    }

    public void RecalculateAllBalanceStats()
    {
      for (int i = 0; i < this.Rows.Count; i++)
      {
        GameEntityTypeData data = this.Rows[i];
        if (data.WasCopiedViaDeprecation)
          continue;

        data.RecalculateBalanceStats();
      }
    }

    public void CalculateMatchingRollupsVeryLate()
    {
      for (int i = 0; i < this.Rows.Count; i++)
      {
        GameEntityTypeData data = this.Rows[i];
        if (data.WasCopiedViaDeprecation)
          continue;

        data.ComputeMatchingRollups();
      }
    }

    /// <summary>
    /// Each XML element for a row is handed to that row's own parser; returning Continue keeps
    /// processing going.
    /// </summary>
    public override DelReturn NodeProcessor(ZenmevelXMLElement Data, GameEntityTypeData TypeDataObject)
    {
      TypeDataObject.NodeProcessor( Data );
      return DelReturn.Continue;
    }

    public GameEntityTypeData GetRandomRowOfSpecialType( ZenmevelSimContext Context, SpecialEntityType Type )
    {
      return GetRandomRowOfSpecialType( Context, Type, -1 );
    }

    /// <summary>
    /// An OverrideSeed of 0 or more reseeds the context's shared random before the draw, so the
    /// same seed and list give the same row, and later draws from that context continue from the
    /// new seed. The -1 passed by the shorter overload leaves the stream untouched.
    /// </summary>
    public GameEntityTypeData GetRandomRowOfSpecialType( ZenmevelSimContext Context, SpecialEntityType Type, int OverrideSeed )
    { 
      // Returns null when the slot is null or empty, for example a special type that no row uses.
      List<GameEntityTypeData> internalList = this.RowsBySpecialType[Type];
      if (internalList == null || internalList.Count <= 0)
        return null;

      if ( OverrideSeed >= 0 )
        Context.RandomToUse.ReinitializeWithSeed( OverrideSeed );

      int index = Context.RandomToUse.Next(0, internalList.Count);
      return internalList[index];
    }

    public GameEntityTypeData GetRandomRowOfOtherSpecialType( ZenmevelSimContext Context, OtherSpecialEntityType Type )
    {
      return GetRandomRowOfOtherSpecialType( Context, Type, -1 );
    }
    
    /// <summary>
    /// Follows the same seeding and empty-list rules as GetRandomRowOfSpecialType, but reads the
    /// other-special index.
    /// </summary>
    public GameEntityTypeData GetRandomRowOfOtherSpecialType( ZenmevelSimContext Context, OtherSpecialEntityType Type, int OverrideSeed )
    { 
      List<GameEntityTypeData> internalList = this.RowsByOtherSpecialType[Type];
      if (internalList == null || internalList.Count <= 0)
        return null;

      if ( OverrideSeed >= 0 )
        Context.RandomToUse.ReinitializeWithSeed( OverrideSeed );

      int index = Context.RandomToUse.Next(0, internalList.Count);
      return internalList[index];
    }
    
    //tags are custom, so there's no need for a version with an override seed... generally
    public GameEntityTypeData GetRandomRowWithTag( ZenmevelSimContext Context, string Tag )
    { 
      // An unknown or empty tag logs an error at DoNotShow verbosity and returns null, so callers
      // must check the result.
      List<GameEntityTypeData> internalList = this.RowsByTag[Tag];
      if (internalList == null || internalList.Count <= 0)
      {
        ZenmevelDebugging.ZenmevelDebugLog( "Error:GetRandomRowWithTag called with '" +Tag+ "' but none of those exist!", Verbosity.DoNotShow );
        return null;
      }

      int index = Context.RandomToUse.Next(0, internalList.Count);
      return internalList[index];
    }
    public List<GameEntityTypeData> GetAllRowsWithTag(string Tag)
    { 
      return RowsByTag[Tag];
    }



    public void DumpBalanceStatsToCSV()
    {
      // Only ship rows are exported, and only those that are neither deprecation copies nor marked
      // SkipExport.
      List<GameEntityTypeData> rowsAsList = new List<GameEntityTypeData>();
      for ( int i = 0; i < this.Rows.Count; i++ )
      {
        GameEntityTypeData data = this.Rows[i];
        if (data.WasCopiedViaDeprecation)
          continue;

        if (data.Category != GameEntityCategory.Ship)
          continue; //skip non-ships! doesn't matter
        if (data.SkipExport)
          continue;
        
        rowsAsList.Add( data );
      }

      // Sorted by display name, with RowIndex breaking ties, so ships that share a name still come
      // out in a fixed order on every run.
      rowsAsList.Sort( 
        delegate( GameEntityTypeData left, GameEntityTypeData right )
        {
          int result = left.DisplayName.CompareTo( right.DisplayName );
          if (result != 0)
            return result;
          else
            return left.RowIndex.CompareTo( right.RowIndex );
        }
       );

      // Sets the gravwell distance bounds. A point whose X and Y offsets are both at most
      // radius/√2 lies inside the radius, since x² + y² ≤ r². For example, radius 10000 gives a
      // safe single-axis limit near 7071, while any single-axis offset beyond 10000 lies outside.
      Engine_AIW2.Instance.MinimumKnownUnsafeSingleAxisDistanceFromCenterOfGravWell = (FInt)ExternalConstants.Instance.DistanceScale_GravwellRadius;
      Engine_AIW2.Instance.MaximumKnownSafeSingleAxisDistanceFromCenterOfGravWell = FInt.CreateFromDoubleNonSim( ExternalConstants.Instance.DistanceScale_GravwellRadius / Mat.Sqrt2 );

      ZenmevelCharacterBuffer CSVBufferNoAbilities = new ZenmevelCharacterBuffer();
      ZenmevelCharacterBuffer strengthDataBuffer = new ZenmevelCharacterBuffer();

      // Rows append their strength entries between this opening tag and the closing root tag,
      // which together form one XML document.
      strengthDataBuffer.Add( "<root>\n" );
      // The extra pass at i = -1 calls the first sorted row with true and no strength buffer,
      // before any row writes its own data with false. Because it indexes rowsAsList[0], it needs
      // at least one exported ship.
      for ( int i = -1; i < rowsAsList.Count; i++ )
      {
        if (i < 0)
          rowsAsList[0].WriteBalanceStatsToBuffer( true, CSVBufferNoAbilities, null );
        else
          rowsAsList[i].WriteBalanceStatsToBuffer( false, CSVBufferNoAbilities, strengthDataBuffer );
      }
      strengthDataBuffer.Add( "</root>" );

      // Each file is written inside its own try, so a failure on one, such as a file locked by
      // another program, still lets the other be written. Failures are logged as info only.
      try
      {
        Engine_Universal.WriteToInfoFile( "GameEntityReferenceData.csv", CSVBufferNoAbilities.ToString(), false, 1 );
      }
      catch
      {
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Info: unable to write GameEntityReferenceData.csv; probably it's open in excel or something like that", Verbosity.ShowAsInfo );
      }
      
      try
      {
        Engine_Universal.WriteToInfoFile( "GameEntityStrengthData.xml", strengthDataBuffer.ToString(), false, 1 );
      }
      catch
      {
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Info: unable to write GameEntityStrengthData.xml; probably it's open in excel or something like that", Verbosity.ShowAsInfo );
      }
    }
  }
}
