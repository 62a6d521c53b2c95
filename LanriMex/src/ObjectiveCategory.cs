/*
 * Holds the objective list shown in the interface, built with a double buffer. A regeneration pass
 * clears each category's building list and the building pool. Generators then add objectives to
 * categories by name. Each category sorts and colours its building list and swaps it with the
 * display list, so the previous display list becomes the next building list. The table keeps its
 * categories in a sorted list and supplies the difficulty colours. ActualObjective is the pooled
 * item, and it gets a fresh instance ID on construction and on every Clear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using IxsaTia;
namespace LanriMex
{
  public class ObjectiveCategory : ZenmevelDynamicTableRow
  {
    public List<ActualObjective> ActualObjectives_Display = new List<ActualObjective>();
    public List<ActualObjective> ActualObjectives_Building = new List<ActualObjective>();
    public int SortPriority = 0;
    public string Description = string.Empty;

    /// <summary>
    /// Called after all generators have run. The interface then sees a complete, sorted list, and
    /// the old display list is handed back for reuse.
    /// </summary>
    public void SwapObjectivesFromBuildingToDisplay()
    {
      // The first sort is by difficulty alone, then by name, so that colour bands follow
      // difficulty order.
      this.ActualObjectives_Building.Sort( new Comparison<ActualObjective>( delegate( ActualObjective left, ActualObjective right )
      {
        int val = left.DifficultyEstimate.CompareTo( right.DifficultyEstimate );
        if ( val != 0 )
          return val;
        return left.DisplayName.CompareTo( right.DisplayName );
      } ) );
      // Colours are fixed before the second sort, so they stay tied to difficulty rank rather than
      // to final position.
      SetColoursForDifficultyEstimates( this.ActualObjectives_Building );
      // The final order is by importance first, then difficulty, then name, for display.
      this.ActualObjectives_Building.Sort( new Comparison<ActualObjective>( delegate( ActualObjective left, ActualObjective right )
      {
        int val = left.Importance.CompareTo( right.Importance );
        if ( val != 0 )
          return val;
        val = left.DifficultyEstimate.CompareTo( right.DifficultyEstimate );
        if ( val != 0 )
          return val;
        return left.DisplayName.CompareTo( right.DisplayName );
      } ) );
      List<ActualObjective> temp = this.ActualObjectives_Display;
      this.ActualObjectives_Display = this.ActualObjectives_Building;
      this.ActualObjectives_Building = temp;
    }

    /// <summary>
    /// Splits the list into equal bands, one colour per band, in list order. With no colours loaded
    /// yet it leaves every colour untouched.
    /// </summary>
    private void SetColoursForDifficultyEstimates( List<ActualObjective> objectives )
    {
      int numColors = ObjectiveCategoryTable.Instance.DifficultyEstimateColors.Count;
      if ( numColors <= 0 )
        return;
      // The band size is the count divided by the number of colours, rounded up. For 12 objectives
      // and 5 colours that is 12 / 5 = 2, plus 1 for the remainder, giving 3. Indexes 0–2 get the
      // first colour and 9–11 the fourth, and the fifth is unused. An empty list leaves this at 0,
      // but the loop then never divides.
      int splitter = objectives.Count / numColors;
      if ( objectives.Count % numColors > 0 )
        splitter++;
      for ( int i = 0; i < objectives.Count; i++ )
      {
        ActualObjective obj = objectives[i];
        int value = i / splitter;
        if ( value >= ObjectiveCategoryTable.Instance.DifficultyEstimateColors.Count )
        {
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Bug: value " + value + " count " + objectives.Count + " numColors " + numColors + " i " + i + " splitter " + splitter, Verbosity.DoNotShow );
          value = ObjectiveCategoryTable.Instance.DifficultyEstimateColors.Count - 1;
        }
        obj.Color = ObjectiveCategoryTable.Instance.DifficultyEstimateColors[value];
      }
    }
    /// <summary>
    /// A name with no matching category is logged as an error and the objective is dropped.
    /// </summary>
    public static void AddActualObjectiveByCategoryName( string CategoryName, ActualObjective objective )
    {
      ObjectiveCategory category = ObjectiveCategoryTable.Instance.GetRowByName( CategoryName );
      if ( category == null )
      {
        ZenmevelDebugging.ZenmevelDebugLog( "Could not find objective category '" + CategoryName + "'", Verbosity.ShowAsError );
        return;
      }
      category.ActualObjectives_Building.Add( objective );
    }
  }
  public class ObjectiveCategoryTable : ZenmevelDynamicTable<ObjectiveCategory>
  {
    public static readonly ObjectiveCategoryTable Instance = new ObjectiveCategoryTable();
    /// <summary>
    /// Filled as rows are processed and sorted once loading ends. RegenerateAllObjectives reaches
    /// categories only through this list.
    /// </summary>
    public static List<ObjectiveCategory> SortedCategories = new List<ObjectiveCategory>();
    /// <summary>
    /// The two pools are swapped with each other in the same pass as the category lists.
    /// </summary>
    public static BasicPool<ActualObjective> ActualObjectivesPool_Display = new BasicPool<ActualObjective>( new ActualObjective(), 100 );
    public static BasicPool<ActualObjective> ActualObjectivesPool_Building = new BasicPool<ActualObjective>( new ActualObjective(), 100 );
    public List<string> DifficultyEstimateColors = new List<string>();
    public ObjectiveCategoryTable() : base( "ObjectiveCategory", ZenmevelDynamicTableType.DataOnly ) { }

    public static void SwapObjectivePoolsFromBuildingToDisplay()
    {
      BasicPool<ActualObjective> temp = ActualObjectivesPool_Display;
      ActualObjectivesPool_Display = ActualObjectivesPool_Building;
      ActualObjectivesPool_Building = temp;
    }

    public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ObjectiveCategory TypeDataObject )
    {
      /*AuthorLine*/Data.GetString( "author_line" );
      Data.Fill( "description", ref TypeDataObject.Description, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "sort_priority", ref TypeDataObject.SortPriority, !ZenmevelXML.ReadingPartialRecord );
      // The Contains check keeps a row that is processed more than once from being listed twice.
      if ( !SortedCategories.Contains( TypeDataObject ) )
        SortedCategories.Add( TypeDataObject );
      return DelReturn.Continue;
    }
    public override void DoPostInitializationLogic()
    {
      // Categories are ordered by SortPriority ascending, with ties broken by display name.
      SortedCategories.Sort( new Comparison<ObjectiveCategory>( delegate( ObjectiveCategory left, ObjectiveCategory right )
      {
        int val = left.SortPriority.CompareTo( right.SortPriority );
        if ( val != 0 )
          return val;
        return left.DisplayName.CompareTo( right.DisplayName );
      } ) );
      // The colours run from the easiest band to the hardest. The list is in this fixed order for
      // SetColoursForDifficultyEstimates.
      this.DifficultyEstimateColors.Add( "76eaff" );//very light blue
      this.DifficultyEstimateColors.Add( "7699ff" );//blue
      this.DifficultyEstimateColors.Add( "ffaa42" );//orange
      this.DifficultyEstimateColors.Add( "ff296a" );//red
      this.DifficultyEstimateColors.Add( "ff03af" );//bad pink
    }
  }
  public class ActualObjective : BasicPoolable
  {
    /// <summary>
    /// Shared counter for every objective, starting at 1. The pool prototypes built in the table's
    /// static fields also take IDs from it.
    /// </summary>
    private static int ObjectiveInstanceIDGenerator = 1;

    public string DisplayName;
    public ObjectiveTooltipHandler TooltipHandler;
    public ObjectiveClickHandler ClickHandler;
    public ObjectiveClickBehavior ClickBehavior = ObjectiveClickBehavior.DoNothing_HoverDoesNothing;
    public GameEntity_Squad RelatedEntity1;
    public GameEntity_Squad RelatedEntity2;
    public Planet RelatedPlanet1;
    public int RelatedInt1 = -1;
    public int RelatedInt2 = -1;
    public string RelatedString;
    public int ObjectiveInstanceID = -10;
    /// <summary>
    /// -1 marks an objective with no estimate yet. Clear restores it.
    /// </summary>
    public int DifficultyEstimate = -1;
    public string Color;
    public ObjectiveImportance Importance;

    public ActualObjective()
    {
      this.AssignNewObjectiveInstanceID();
    }
    /// <summary>
    /// Makes a new, empty objective with its own ID rather than copying this one's fields.
    /// </summary>
    public BasicPoolable DuplicateSelf()
    {
      return new ActualObjective();
    }
    public void AssignNewObjectiveInstanceID()
    {
      this.ObjectiveInstanceID = ActualObjective.ObjectiveInstanceIDGenerator++;
    }
    public void Clear()
    {
      this.DisplayName = string.Empty;
      this.TooltipHandler = null;
      this.ClickBehavior = ObjectiveClickBehavior.DoNothing_HoverDoesNothing;
      this.ClickHandler = null;
      this.RelatedEntity1 = null;
      this.RelatedEntity2 = null;
      this.RelatedPlanet1 = null;
      this.RelatedInt1 = -1;
      this.RelatedInt2 = -1;
      this.RelatedString = null;
      this.AssignNewObjectiveInstanceID(); //This is to avoid situations where the same objective just cycles through the same instance over and over.
      this.DifficultyEstimate = -1;
      this.Importance = ObjectiveImportance.Normal;
      this.Color = "";
    }
  }
}
