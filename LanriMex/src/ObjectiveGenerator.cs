/*
 * Each data row names a library and type, which the table loads as an objective generator.
 * RegenerateAllObjectives runs every loaded generator once per pass. It clears the building side
 * first, lets the generators fill it, then swaps pools and category lists so the display side
 * changes all at once. The building count is reset at the start of a pass and copied to the
 * display count after the swap. CenteringHelper moves the camera to a planet or one of its
 * entities.
 */
using System.Text;
using IxsaTia;
namespace LanriMex
{
  public class ObjectiveGenerator : ZenmevelDynamicTableRow
  {
    public IObjectiveGenerator Generator;
    public string DllName = string.Empty;
    public string TypeName = string.Empty;
    public static bool ShouldOnlyGenerateObjectiveCount = true;
    public static int ObjectiveCount_Display = 0;
    public static int ObjectiveCount_Building = 0;
    
    /// <summary>
    /// When humans can see the planet and an entity is given, the view is
    /// centred on that entity. Otherwise the galaxy map is opened and centred on the planet.
    /// </summary>
    public static void CenteringHelper( Planet planet, GameEntity_Squad entity )
    {
      if ( planet.GetDoHumansHaveVision() && entity != null )
      {
        // The current planet view is told it is being left only when the target is a different
        // planet.
        if ( Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed() != planet )
          Engine_AIW2.Instance.PresentationLayer.ReactToLeavingPlanetView( Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed() );
        // Records whether another view mode was active, because SwitchViewToPlanet and the mode
        // change below must be followed by an explicit entering notice in that case.
        bool shouldReturnToGalaxy = Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.MainGameView;
        World_AIW2.Instance.SwitchViewToPlanet( planet );
        if ( shouldReturnToGalaxy )
          Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.MainGameView );
        // Centring happens after the switch, so it applies to the planet now shown.
        Engine_AIW2.Instance.PresentationLayer.CenterPlanetViewOnEntity( entity, false );
        if ( shouldReturnToGalaxy )
          Engine_AIW2.Instance.PresentationLayer.ReactToEnteringPlanetView( planet );
      }
      else
      {
        // Without vision or an entity, the galaxy map is used. The planet view is told it is being
        // left only if the galaxy map was not already showing.
        if ( Engine_AIW2.Instance.CurrentGameViewMode != GameViewMode.GalaxyMapView )
          Engine_AIW2.Instance.PresentationLayer.ReactToLeavingPlanetView( Engine_AIW2.Instance.NonSim_GetPlanetBeingCurrentlyViewed() );
        World_AIW2.Instance.SwitchViewToPlanet( planet );
        Engine_AIW2.Instance.SetCurrentGameViewMode( GameViewMode.GalaxyMapView );
        Engine_AIW2.Instance.PresentationLayer.CenterGalaxyViewOnPlanet( planet, false );
      }
    }
  }
  public class ObjectiveGeneratorTable : ZenmevelDynamicTable<ObjectiveGenerator>
  {
    public static readonly ObjectiveGeneratorTable Instance = new ObjectiveGeneratorTable();
    public ObjectiveGeneratorTable() : base( "ObjectiveGenerator", ZenmevelDynamicTableType.DataOnly ) { }
    public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ObjectiveGenerator TypeDataObject )
    {
      /*AuthorLine*/Data.GetString( "author_line" );
      Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
      Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
      TypeDataObject.Generator = ZenmevelExternalTypeManager.LoadType<IObjectiveGenerator>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
      return DelReturn.Continue;
    }
    /// <summary>
    /// Does nothing before a galaxy exists or before the game has ever been unpaused.
    /// </summary>
    public void RegenerateAllObjectives( ZenmevelSimContext Context )
    {
      if ( World_AIW2.Instance == null || World_AIW2.Instance.Galaxies.Count == 0 )
        return;
      if ( !World_AIW2.Instance.HasEverBeenUnpaused )
        return;
      ObjectiveGenerator.ObjectiveCount_Building = 0;
      for ( int j = 0; j < ObjectiveCategoryTable.SortedCategories.Count; j++ )
      {
        // The building lists and pool are cleared first, so entries from two passes ago do not
        // survive into the new set.
        ObjectiveCategoryTable.SortedCategories[j].ActualObjectives_Building.Clear();
      }

      ObjectiveCategoryTable.ActualObjectivesPool_Building.Clear();
      for ( int i = 0; i < this.Rows.Count; i++ )
      {
        // Every row's generator is called without a null check, so each row needs a type that
        // loaded.
        this.Rows[i].Generator.Generate( Context );
      }

      // The pools and lists are swapped only after all generators finish, so the display never
      // holds a partial set.
      ObjectiveCategoryTable.SwapObjectivePoolsFromBuildingToDisplay();
      for ( int j = 0; j < ObjectiveCategoryTable.SortedCategories.Count; j++ )
      {
        ObjectiveCategoryTable.SortedCategories[j].SwapObjectivesFromBuildingToDisplay();
      }

      ObjectiveGenerator.ObjectiveCount_Display = ObjectiveGenerator.ObjectiveCount_Building;
    }
  }
}
