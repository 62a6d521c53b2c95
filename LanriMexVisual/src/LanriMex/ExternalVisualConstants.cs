/*
 * Holds one shared set of visual settings for the game: asset bundle paths, scaling numbers,
 * colours, sprites and pluggable visualizer class definitions, filled from XML by
 * ProcessSingleFileContents. PostProcessAfterAllFiles then turns four of those paths into loaded
 * GameObjects, so those fields stay null until it has run. The same file has a pooled special
 * effect that plays a chain of renderers through a shader "_DeathAmount" value from 0 to 1, and a
 * component that reveals groups of objects one at a time. It also has a small value type that
 * bundles the two ends and colours of a debug line.
 */
using System;
using IxsaTia;
using IxsaTia.Sprites;
using LanriMex;
using UnityEngine;

namespace LanriMex
{
    /// <summary>
    /// This class is all about storing the project's data definition from the ExternalVisualConstants folder
    /// It containas all definitions within it
    /// </summary>
    public class ExternalVisualConstants : ZenmevelAbstractExternalData
    {
        ///////////////
        ///VISUALS DATA
        ///////////////
        public ZenmevelAssetBundlePath GalaxyMapPlanetHolderFilename = new ZenmevelAssetBundlePath();

        /// <summary>
        /// Each ZenmevelAssetBundlePath is filled from two separate XML attributes, one into
        /// BundleName and one into PathInBundle; the material and prefab paths in this block are
        /// only read here, and nothing in this class loads them.
        /// </summary>
        public ZenmevelAssetBundlePath ShipSpawnMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath ShipUnderConstructionMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath ShipUnderConstructionStalledMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath ShipRemainsMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath ShipPlacementBlockedMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath ShipPlacementOkayMaterialFilename = new ZenmevelAssetBundlePath();

        /// <summary>
        /// The line prefab and its solid and dotted materials are separate bundle paths, so each
        /// can come from a different bundle.
        /// </summary>
        public ZenmevelAssetBundlePath GalaxyMapLinePrefabFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath GalaxyMapLineMaterialFilename = new ZenmevelAssetBundlePath();
        public ZenmevelAssetBundlePath GalaxyMapLineDottedMaterialFilename = new ZenmevelAssetBundlePath();

        public ZenmevelAssetBundlePath ForcefieldSphereFilename = new ZenmevelAssetBundlePath();

        //used for debugging
        public ZenmevelAssetBundlePath ExampleBoundsSpotFilename = new ZenmevelAssetBundlePath();
        //|||||||||||||||||||||||||||||||||||||| SCALING ||||||||||||||||||||||||||||||||||||||

        public float GalaxyMapVisualPositionScaleMultiplier;
        /// <summary>
        /// The cursor values come from the main_game_cursor_* attributes and are only stored here;
        /// none of them is used in this class.
        /// </summary>
        public float MainGameCursorRadius;
        public float MainGameCursorScalesUpAbove;
        public float MainGameCursorScalesUpMultiplier;
        public float MainGameCursorScalesDownBelow;
        public float MainGameCursorMinScaleMultiplier;

        /// <summary>
        /// Colours are read through the Color overload of Fill, with the attribute names matching
        /// the field names.
        /// </summary>
        public Color color_radii_debug_all_times;
        public Color color_radii_selected;
        public Color color_radii_hovered;
        public Color color_radii_hovered_selected;

        public Color color_placement_center;
        public Color color_placement_border;

        /// <summary>
        /// Gimbal scaling values are stored exactly as read from the gimbal_* attributes; nothing
        /// here clamps them or checks them against each other.
        /// </summary>
        public float gimbal_starts_scaling_up_at_distance;
        public float gimbal_scaling_up_multiplier;
        public float gimbal_scaling_down_multiplier;
        public float gimbal_scaling_absolute_min;

        //sprites
        public ZenmevelAssetBundlePath OfficialSpriteObjectFolderFilename = new ZenmevelAssetBundlePath();
        //|||||||||||||||||||||||||||||||||||||| MISC. STORAGE ||||||||||||||||||||||||||||||||||||||
        // these load from the above fields once all files have been processed
        public GameObject OfficialSpriteObject;

        //gimbal object that rotates around a planet
        public ZenmevelAssetBundlePath GimbalSpriteObjectFolderFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// Set only in PostProcessAfterAllFiles; it remains null if the bundle load fails, and the
        /// failure is only logged.
        /// </summary>
        public GameObject GimbalSpriteObject;

        public ZenmevelAssetBundlePath GimbalSpriteObjectWithTextFolderFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// Loaded the same way as GimbalSpriteObject, but from its own bundle path.
        /// </summary>
        public GameObject GimbalSpriteObjectWithText;

        //the gameover screen
        public ZenmevelAssetBundlePath YouLoseObjectFolderFilename = new ZenmevelAssetBundlePath();
        /// <summary>
        /// Also loaded after all files are processed; a failed load leaves it null.
        /// </summary>
        public GameObject YouLoseObject;

        //referenced by other code
        public ZenmevelSprite Sprite_Blank;

        /// <summary>
        /// The two font sizes are integers read from the galaxyplanet_font_size_* attributes.
        /// </summary>
        public int galaxyplanet_font_size_general;
        public int galaxyplanet_font_size_current;
        /// <summary>
        /// The scale fields start at 1f and the icon offset at 0f before any XML is read.
        /// </summary>
        public float galaxyplanet_scale_base = 1f;
        public float galaxyplanet_scale_up_starts_at_y = 1f;
        public float galaxyplanet_scale_up_factor = 1f;
        public float galaxyplanet_line_scale_up_factor = 1f;
        /// <summary>
        /// Read with the complain flag set to false, so an XML file that leaves this attribute out
        /// is never reported.
        /// </summary>
        public float extra_y_offset_to_all_icons = 0f;

        /// <summary>
        /// Like the icon offset, this flag is read without complaint when the attribute is absent.
        /// </summary>
        public bool SuppressMarkLevelIcons;
        public float MainViewScrolling_ExtraYOffsetForPlaneOfScrollingCenter;
        public float GalaxyScrolling_ExtraYOffsetForPlaneOfScrollingCenter;
        public float MainViewScrolling_MultiplierForScrollingOffset;
        public float GalaxyScrolling_MultiplierForScrollingOffset;

        //the defs

        public IxsaTia.ExternalClassDefinition<IBattlefieldVisualHandler> BattlefieldVisualClass;
        /// <summary>
        /// Each definition is read by ExternalClassDefinition.LoadDefinition under its own XML
        /// element name; the planetary and galaxy selection managers share the IUpdateCycler
        /// interface and differ only in that name.
        /// </summary>
        public IxsaTia.ExternalClassDefinition<IZenmevelSpecialEffectVisualizer> SpecialEffectClass;
        public IxsaTia.ExternalClassDefinition<IZenmevelGenericObjectVisualizer> GenericObjectClass;
        public IxsaTia.ExternalClassDefinition<IShipToShipLineVisualizer> ShipToShipLinesClass;
        public IxsaTia.ExternalClassDefinition<IUpdateCycler> PlanetarySelectionManagerClass;
        public IxsaTia.ExternalClassDefinition<IUpdateCycler> GalaxySelectionManagerClass;

        /// <summary>
        /// The "_L" and "_S" strings are the suffixes these two size sets are built with, and each
        /// set is filled through FillWithSuffix during XML processing.
        /// </summary>
        public ZenmevelSpriteSize SpritesLarge = new ZenmevelSpriteSize("_L", true);
        public ZenmevelSpriteSize SpritesSmall = new ZenmevelSpriteSize("_S", false);

        /// <summary>
        /// A single shared instance; the private constructor stops any other instance from being
        /// created, so every reader sees the same loaded values.
        /// </summary>
        public static readonly ExternalVisualConstants Instance = new ExternalVisualConstants();
        private ExternalVisualConstants() { }



        /// <summary>
        /// The folder name this definition reports to its base class.
        /// </summary>
        protected override string FolderName
        {
            get { return "ExternalVisualConstants"; }
        }
        //||||||||||||||||||||||||||||||||||||||||||||||||| XML SERIALIZATION |||||||||||||||||||||||||||||||||||||||||||||||||||
        protected override void ProcessSingleFileContents( ZenmevelXMLElement root )
        {
            ///////////////
            ///VISUALS DATA
            ///////////////
            root.Fill( "galaxy_map_visual_position_scale_multiplier", ref GalaxyMapVisualPositionScaleMultiplier, !ZenmevelXML.ReadingPartialRecord );
            // The third Fill argument is the complain-if-missing flag, as in ReadSprite; it is
            // false while ZenmevelXML.ReadingPartialRecord is set, so a partial record may leave
            // attributes out without being reported.
            root.Fill( "galaxy_map_planet_holder_bundle", ref GalaxyMapPlanetHolderFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxy_map_planet_holder_prefab", ref GalaxyMapPlanetHolderFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_spawn_material_bundle", ref ShipSpawnMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_spawn_material_filename", ref ShipSpawnMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_under_construction_material_bundle", ref ShipUnderConstructionMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_under_construction_material_filename", ref ShipUnderConstructionMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_under_construction_stalled_material_bundle", ref ShipUnderConstructionStalledMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_under_construction_stalled_material_filename", ref ShipUnderConstructionStalledMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_placement_blocked_material_bundle", ref ShipPlacementBlockedMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_placement_blocked_material_filename", ref ShipPlacementBlockedMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_placement_okay_material_bundle", ref ShipPlacementOkayMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_placement_okay_material_filename", ref ShipPlacementOkayMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "galaxy_map_line_prefab_bundle", ref GalaxyMapLinePrefabFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxy_map_line_prefab_filename", ref GalaxyMapLinePrefabFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "galaxy_map_line_material_bundle", ref GalaxyMapLineMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxy_map_line_material_filename", ref GalaxyMapLineMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "galaxy_map_line_dotted_material_bundle", ref GalaxyMapLineDottedMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxy_map_line_dotted_material_filename", ref GalaxyMapLineDottedMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "ship_remains_material_bundle", ref ShipRemainsMaterialFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "ship_remains_material_filename", ref ShipRemainsMaterialFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "main_game_cursor_radius", ref MainGameCursorRadius, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "main_game_cursor_scales_up_above", ref MainGameCursorScalesUpAbove, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "main_game_cursor_scales_up_multiplier", ref MainGameCursorScalesUpMultiplier, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "main_game_cursor_scales_down_below", ref MainGameCursorScalesDownBelow, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "main_game_cursor_min_scale_multiplier", ref MainGameCursorMinScaleMultiplier, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "forcefield_sphere_bundle", ref ForcefieldSphereFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "forcefield_sphere_prefab", ref ForcefieldSphereFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "example_bounds_spot_bundle", ref ExampleBoundsSpotFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "example_bounds_spot_prefab", ref ExampleBoundsSpotFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "color_radii_debug_all_times", ref color_radii_debug_all_times, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "color_radii_selected", ref color_radii_selected, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "color_radii_hovered", ref color_radii_hovered, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "color_radii_hovered_selected", ref color_radii_hovered_selected, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "color_placement_center", ref color_placement_center, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "color_placement_border", ref color_placement_border, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "gimbal_starts_scaling_up_at_distance", ref gimbal_starts_scaling_up_at_distance, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "gimbal_scaling_up_multiplier", ref gimbal_scaling_up_multiplier, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "gimbal_scaling_down_multiplier", ref gimbal_scaling_down_multiplier, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "gimbal_scaling_absolute_min", ref gimbal_scaling_absolute_min, !ZenmevelXML.ReadingPartialRecord );

            root.Fill("official_sprite_object_bundle", ref OfficialSpriteObjectFolderFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "official_sprite_object_filename", ref OfficialSpriteObjectFolderFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "gimbal_sprite_object_bundle", ref GimbalSpriteObjectFolderFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "gimbal_sprite_object_filename", ref GimbalSpriteObjectFolderFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill("gimbal_sprite_object_with_text_bundle", ref GimbalSpriteObjectWithTextFolderFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "gimbal_sprite_object_with_text_filename", ref GimbalSpriteObjectWithTextFolderFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            root.Fill( "you_lose_object_bundle", ref YouLoseObjectFolderFilename.BundleName, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "you_lose_object_filename", ref YouLoseObjectFolderFilename.PathInBundle, !ZenmevelXML.ReadingPartialRecord );

            // Both sprite sets receive this instance together with the root element.
            SpritesLarge.FillWithSuffix( this, root );
            SpritesSmall.FillWithSuffix( this, root );
            // Must come after the small set has been filled, because it copies that set's
            // SpriteHealthBars_NoShield value into Sprite_Blank.
            Sprite_Blank = SpritesSmall.SpriteHealthBars_NoShield;

            root.Fill("galaxyplanet_font_size_general", ref galaxyplanet_font_size_general, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_font_size_current", ref galaxyplanet_font_size_current, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_scale_base", ref galaxyplanet_scale_base, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_scale_up_starts_at_y", ref galaxyplanet_scale_up_starts_at_y, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_scale_up_factor", ref galaxyplanet_scale_up_factor, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_line_scale_up_factor", ref galaxyplanet_line_scale_up_factor, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyplanet_scale_up_starts_at_y", ref galaxyplanet_scale_up_starts_at_y, !ZenmevelXML.ReadingPartialRecord );
            // Both this line and the next pass false instead of the partial-record test, so a
            // missing attribute is never reported.
            root.Fill( "extra_y_offset_to_all_icons", ref extra_y_offset_to_all_icons, false );
            root.Fill( "suppress_mark_level_icons", ref SuppressMarkLevelIcons, false );
            root.Fill( "mainviewscrolling_extra_y_offset_for_plane_of_scrolling_center", ref MainViewScrolling_ExtraYOffsetForPlaneOfScrollingCenter, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyscrolling_extra_y_offset_for_plane_of_scrolling_center", ref GalaxyScrolling_ExtraYOffsetForPlaneOfScrollingCenter, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "mainviewscrolling_multiplier_for_scrolling_offset", ref MainViewScrolling_MultiplierForScrollingOffset, !ZenmevelXML.ReadingPartialRecord );
            root.Fill( "galaxyscrolling_multiplier_for_scrolling_offset", ref GalaxyScrolling_MultiplierForScrollingOffset, !ZenmevelXML.ReadingPartialRecord );

            // Each class definition is loaded by reference from its named element, after all the
            // plain attributes have been read.
            ExternalClassDefinition<IBattlefieldVisualHandler>.LoadDefinition( ref BattlefieldVisualClass, "battlefield_visuals", root );
            ExternalClassDefinition<IZenmevelSpecialEffectVisualizer>.LoadDefinition( ref SpecialEffectClass, "special_effects_visuals", root );
            ExternalClassDefinition<IZenmevelGenericObjectVisualizer>.LoadDefinition( ref GenericObjectClass, "generic_objects_visuals", root );
            ExternalClassDefinition<IShipToShipLineVisualizer>.LoadDefinition( ref ShipToShipLinesClass, "ship_to_ship_lines_visuals", root );
            ExternalClassDefinition<IUpdateCycler>.LoadDefinition( ref PlanetarySelectionManagerClass, "planetary_selection_manager", root );
            ExternalClassDefinition<IUpdateCycler>.LoadDefinition( ref GalaxySelectionManagerClass, "galaxy_selection_manager", root );
        }
        //||||||||||||||||||||||||||||||||||||||||||||||||| ADDITIONAL FUNCTIONS |||||||||||||||||||||||||||||||||||||||||||||||||||
        /// <summary>
        /// This is called after everything has been processed just to do any other things since
        /// this already goes through every available data piece first.
        /// </summary>
        protected override void PostProcessAfterAllFiles()
        {
            /////SPRITES/ANIMATIONS
            OfficialSpriteObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle(OfficialSpriteObjectFolderFilename);
            // The failure is logged at Verbosity.DoNotShow; the next check replaces the sprite
            // manager's prefab only if it has none yet or this load succeeded, so a failed load
            // never overwrites a prefab that is already set.
            if (!OfficialSpriteObject) //if we can't load it from AssetBundles....
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not load OfficialSpriteObject for ExternalVisualConstants definition from resources path: '" + OfficialSpriteObjectFolderFilename.PathInBundle + "' in bundle '" + OfficialSpriteObjectFolderFilename.BundleName + "'",  Verbosity.DoNotShow );

            //if they don't have a sprite yet, attempt to set this obj to the instance
            if( ZenmevelSpriteManager.Instanced_SpritePrefab == null || OfficialSpriteObject )
                ZenmevelSpriteManager.Instanced_SpritePrefab = OfficialSpriteObject;

            // The three loads below follow the same load-then-log pattern, but they do not touch
            // any shared manager.
            GimbalSpriteObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle(GimbalSpriteObjectFolderFilename);
            if (!GimbalSpriteObject) //if we can't load it from AssetBundles....
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not load GimbalSpriteObject for ExternalVisualConstants definition from resources path: '" + GimbalSpriteObjectFolderFilename.PathInBundle + "' in bundle '" + GimbalSpriteObjectFolderFilename.BundleName + "'", Verbosity.DoNotShow );

            // Uses its own bundle path, separate from the plain gimbal object.
            GimbalSpriteObjectWithText = ZenmevelAssetBundleManager.LoadGameObjectFromBundle(GimbalSpriteObjectWithTextFolderFilename);
            if (!GimbalSpriteObjectWithText) //if we can't load it from AssetBundles....
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not load GimbalSpriteObjectWithText for ExternalVisualConstants definition from resources path: '" + GimbalSpriteObjectWithTextFolderFilename.PathInBundle + "' in bundle '" + GimbalSpriteObjectWithTextFolderFilename.BundleName + "'", Verbosity.DoNotShow );
            // The lose-screen object is loaded last; as with the others, a null result is only
            // logged.
            YouLoseObject = ZenmevelAssetBundleManager.LoadGameObjectFromBundle(YouLoseObjectFolderFilename);
            if (!YouLoseObject) //if we can't load it from AssetBundles....
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Could not load YouLoseObject for ExternalVisualConstants definition from resources path: '" + YouLoseObjectFolderFilename.PathInBundle + "' in bundle '" + YouLoseObjectFolderFilename.BundleName + "'", Verbosity.DoNotShow );
        }
        /// <summary>
        /// this function fills the provided sprite from the sprite lookup, using the name
        /// given in the attribute plus the suffix (or its lowercase form).
        /// </summary>
        public void ReadSprite(string AttributeName, ZenmevelXMLElement Data, ref ZenmevelSprite Sprite, bool ComplainIfMissing, string suffix = "" )
        {
            // When the attribute is absent, Sprite is left unchanged, and a message is logged only
            // if ComplainIfMissing is true.
            if ( Data.HasAttribute( AttributeName ) )
            {
                //the sprite name as it currently is in the folder in the project (i.e. interceptor.png, would be written as 'interceptor' in the xml)
                string sprite_name = string.Empty;
                // sprite_name starts empty, so it stays empty if Fill writes nothing.
                Data.Fill( AttributeName, ref sprite_name, ComplainIfMissing );
                // An empty name returns early without touching Sprite, so any earlier value is
                // kept.
                if ( sprite_name == null || sprite_name.Length <= 0 )
                {
                    ZenmevelDebugging.ZenmevelDebugLog( "No " + AttributeName + " set.", Verbosity.DoNotShow );
                    return;
                }
                // In unit test mode the sprite lookup is skipped entirely and Sprite keeps its
                // previous value.
                if ( !Engine_Universal.InUnitTestMode )
                {
                    //this is the actual sprite refernece that we're getting.
                    ZenmevelSprite specificSprite;
                    // The first try uses the suffix exactly as given; for example, name
                    // "interceptor" with suffix "_L" looks up "interceptor_L".
                    if ( !ZenmevelSpriteManager.Instance.SpriteLookup.TryGetValue( sprite_name + suffix, out specificSprite ) )
                    {
                        // The fallback tries the suffix in lowercase, so the same example then
                        // looks up "interceptor_l"; the log message that follows shows only the
                        // original spelling.
                        string normalized = suffix.ToLower();
                        if ( !ZenmevelSpriteManager.Instance.SpriteLookup.TryGetValue( sprite_name + normalized, out specificSprite ) )
                            ZenmevelDebugging.ZenmevelDebugLog( "Could not find sprite in lookup with name '" + sprite_name + suffix + "' for " + AttributeName, Verbosity.DoNotShow );
                    }
                    // Runs whether or not either lookup found a match, so after a double miss
                    // Sprite takes whatever the failed TryGetValue produced in place of its
                    // earlier value.
                    Sprite = specificSprite;
                }
            }
            else if ( ComplainIfMissing ) ZenmevelXML.Log( "is missing float attribute " + AttributeName );
        }
    }
}

/// <summary>
/// A pooled effect that runs every DeathAnimationData in DeathChain each frame and returns itself
/// to the pool once all of them reach full progress or MaxTimeForEntireChain runs out, whichever
/// comes first.
/// </summary>
public class ZenmevelDeathChainEffect : ZenmevelSpecialEffect
{
    /// <summary>
    /// One renderer's stage in the chain: it waits TimeBeforeDisplayAtAll seconds, then shows the
    /// renderer and pushes its progress toward 1 through the shader property.
    /// </summary>
    [System.Serializable]
    public class DeathAnimationData
    {
        /// <summary>
        /// Dereferenced by Disable, Reset and DoUpdate with no null check, so every entry needs a
        /// renderer assigned.
        /// </summary>
        public Renderer Rend;
        public float TimeBeforeDisplayAtAll;
        /// <summary>
        /// Progress grows at EarlySpeed per second while below EarlyCutoffPoint and at LateSpeed
        /// after; with 2, 0.5 and 0.5, it reaches 0.5 after 0.25 s and takes another second to
        /// reach 1.
        /// </summary>
        public float EarlySpeed;
        public float EarlyCutoffPoint;
        public float LateSpeed;
        [Header( "In-Game Only" )]
        public float RemainingTimeBeforeDisplay;
        /// <summary>
        /// Not clamped, so the frame that finishes can push it past 1; that value is still sent to
        /// the shader once.
        /// </summary>
        public float CurrentProgress;
        public bool IsActive;

        /// <summary>
        /// The block and the property ID are static, so every renderer in every chain shares them;
        /// both are created on the first DoUpdate that reaches the shader step.
        /// </summary>
        private static MaterialPropertyBlock deathChainProperties; //this is shared because it'll be the same over all at the same time...
        private static int deathChainShaderID;
        /// <summary>
        /// Hides the renderer but keeps the delay and progress, unlike Reset.
        /// </summary>
        public void Disable()
        {
            IsActive = false;
            Rend.enabled = false;
        }
        /// <summary>
        /// Restores the full start delay and zero progress, so the stage can play again from the
        /// start.
        /// </summary>
        public void Reset()
        {
            IsActive = false;
            Rend.enabled = false;
            RemainingTimeBeforeDisplay = TimeBeforeDisplayAtAll;
            CurrentProgress = 0f;
        }
        /// <summary>
        /// Has three phases: done (progress at or above 1), waiting (delay not yet used up), and
        /// running.
        /// </summary>
        public void DoUpdate( float DeltaTime )
        {
            // The renderer is switched off only if this run ever switched it on, so a stage that
            // never showed does no extra work.
            if ( CurrentProgress >= 1f )
            {
                if ( IsActive ) //gets rid of this effect, but only if it has been turned on ever in this run
                {
                    IsActive = false;
                    Rend.enabled = false;
                }
                return;
            }
            // The frame that takes the delay to zero or below goes straight on and advances
            // progress by the full DeltaTime; the negative remainder is not carried over.
            if ( RemainingTimeBeforeDisplay > 0f )
            {
                RemainingTimeBeforeDisplay -= DeltaTime;
                if ( RemainingTimeBeforeDisplay > 0f )
                    return;
            }
            // The renderer becomes visible on the first frame after the delay ends.
            if ( !IsActive )
            {
                IsActive = true;
                Rend.enabled = true;
            }

            // The cutoff is checked before adding, so a single step can carry progress past
            // EarlyCutoffPoint at the early speed.
            if ( CurrentProgress < EarlyCutoffPoint )
                CurrentProgress += EarlySpeed * DeltaTime;
            else
                CurrentProgress += LateSpeed * DeltaTime;

            // Lazy creation means no block or ID exists until some stage first reaches this point.
            if ( deathChainProperties == null )
            {
                deathChainProperties = new MaterialPropertyBlock();
                deathChainShaderID = Shader.PropertyToID("_DeathAmount");
            }

            // The shared block is written and applied to this renderer in the same call, so each
            // stage sends its own progress before the next stage writes the block.
            deathChainProperties.SetFloat( deathChainShaderID, CurrentProgress );
            Rend.SetPropertyBlock( deathChainProperties );
        }
    }
    /// <summary>
    /// Upper limit on the whole effect's lifetime in seconds; Update returns the effect to the pool
    /// when this runs out, even if some stages have not finished.
    /// </summary>
    public float MaxTimeForEntireChain;
    /// <summary>
    /// Null entries are skipped everywhere; a null or empty array means no stage counts as active,
    /// so the first Update after activation returns the effect at once.
    /// </summary>
    public DeathAnimationData[] DeathChain;

    [Header( "In-Game Only" )]
    public float RemainingTimeBeforeEnds;
    /// <summary>
    /// An inspector toggle: setting it restarts the chain on the next Update and clears itself, so
    /// each setting causes one restart.
    /// </summary>
    public bool StartOverTesting = false;

    /// <summary>
    /// Caches the transform the first time ResetChain runs.
    /// </summary>
    private Transform selfT;
    /// <summary>
    /// Every time the effect is taken from the pool, its chain restarts from the beginning.
    /// </summary>
    public override void Activate( ZenmevelGameObjectResourcePool fromPool )
    {
        base.Activate( fromPool );
        ResetChain();
    }
    /// <summary>
    /// Turns the chain off even when the base return to the pool is skipped.
    /// </summary>
    public override void DeactivateAndReturnToPool()
    {
        if ( ExternalVisualConstants.Instance != null && ExternalVisualConstants.Instance.SpecialEffectClass != null ) //avoid doing this at app close
            base.DeactivateAndReturnToPool();
        DisableChain();
    }
    /// <summary>
    /// Setting the timer to -1 makes Update return early from then on, until ResetChain sets it
    /// again.
    /// </summary>
    public void DisableChain()
    {
        if ( DeathChain != null )
        {
            foreach ( DeathAnimationData dathData in DeathChain )
            {
                if ( dathData != null )
                    dathData.Disable();
            }
        }
        // Any negative value works here, because Update tests for less than or equal to zero.
        RemainingTimeBeforeEnds = -1f;
    }
    /// <summary>
    /// Resets each stage, restarts the lifetime timer and turns the object a random amount around
    /// its up axis.
    /// </summary>
    public void ResetChain()
    {
        if ( DeathChain != null )
        {
            foreach ( DeathAnimationData dathData in DeathChain )
            {
                if ( dathData != null )
                    dathData.Reset();
            }
        }
        RemainingTimeBeforeEnds = MaxTimeForEntireChain;
        if ( !selfT )
            selfT = transform;
        // Rotate adds to the current orientation, so each reuse from the pool leaves the effect
        // facing a different, random way.
        selfT.Rotate( Vector3.up, Engine_Universal.PermanentQualityRandom.NextFloat( 0f, 360f ) );
    }
    /// <summary>
    /// smoothDeltaTime is read once and shared by every stage, so all stages advance by the same
    /// step each frame.
    /// </summary>
    void Update()
    {
        if ( StartOverTesting )
        {
            StartOverTesting = false;
            ResetChain();
        }
        // The timer is at or below zero after DisableChain, and also if MaxTimeForEntireChain was
        // set to zero or less.
        if ( RemainingTimeBeforeEnds <= 0f ) //this thing has already ended
            return;

        float deltaTime = Time.smoothDeltaTime;
        // A stage still in its start delay has progress 0, so it counts as active and keeps the
        // effect alive.
        bool someAreStillActive = false;
        if ( DeathChain != null )
        {
            foreach ( DeathAnimationData dathData in DeathChain )
            {
                if ( dathData != null )
                {
                    dathData.DoUpdate( deltaTime );
                    // Progress is read after the update, so a stage that reaches 1 this frame
                    // already counts as finished.
                    if ( dathData.CurrentProgress < 1f )
                        someAreStillActive = true;
                }
            }
        }
        RemainingTimeBeforeEnds -= deltaTime;
        // The effect is returned to the pool either when its time runs out or when no stage is
        // below 1, whichever happens first.
        if (RemainingTimeBeforeEnds <= 0f || !someAreStillActive )
            DeactivateAndReturnToPool(); //getting rid of this
    }
}

/// <summary>
/// Reveals groups of GameObjects one by one on timers; HideAnimation and StartAnimation reset every
/// group, and its own Update drives each group.
/// </summary>
public class ZenmevelTextFireAnimation : MonoBehaviour
{
    /// <summary>
    /// One group: after TimeBeforeDisplayAtAll seconds it shows Objects[0], then one more object
    /// every TimeBetweenReveals seconds.
    /// </summary>
    [System.Serializable]
    public class AnimationData
    {
        public float TimeBeforeDisplayAtAll;
        public float TimeBetweenReveals;
        public GameObject[] Objects;
        /// <summary>
        /// Counts down to the next reveal; DisableAll loads it with the initial delay.
        /// </summary>
        private float RemainingTimeBeforeNext = 0.0f;
        /// <summary>
        /// Index of the last object shown; -1 means none yet, and any value at or past the array
        /// length means the group is done.
        /// </summary>
        private int MaxDisplayedIndex = -1;
        /// <summary>
        /// Hides every object and rewinds the timer and index, so the group can replay from the
        /// start.
        /// </summary>
        public void DisableAll()
        {
            RemainingTimeBeforeNext = TimeBeforeDisplayAtAll;
            MaxDisplayedIndex = -1;
            if (Objects != null)
            {
                foreach (GameObject go in Objects)
                {
                    if (go)
                        go.SetActive( false );
                }
            }
        }
        /// <summary>
        /// Unity does not call this method on its own because the class is not a MonoBehaviour;
        /// ZenmevelTextFireAnimation.Update calls it once per frame.
        /// </summary>
        public void Update()
        {
            if ( Objects == null )
                return;
            // Once the index reaches the length, every later call stops here.
            if ( MaxDisplayedIndex >= Objects.Length )
                return; //done with all of this animation, apparently
            RemainingTimeBeforeNext -= Time.smoothDeltaTime;
            if ( RemainingTimeBeforeNext > 0f )
                return;
            // With a 0.5 s delay, 0.1 s spacing and three objects, they show at about 0.5, 0.6 and
            // 0.7 s, and at 0.8 s the index becomes 3 and the group is done.
            RemainingTimeBeforeNext = TimeBetweenReveals;
            MaxDisplayedIndex++;
            if ( MaxDisplayedIndex >= Objects.Length )
                return; //done with all of this animation, apparently
            // A null slot still uses up its turn, so it delays the next reveal without showing
            // anything.
            GameObject go = Objects[MaxDisplayedIndex];
            if ( !go )
                return;
            go.SetActive( true );
        }
    }
    /// <summary>
    /// Each group keeps its own timer, so groups run side by side and are not played in sequence.
    /// </summary>
    public AnimationData[] AnimationGroups;

    /// <summary>
    /// Start runs once, the first time the component is enabled, and hides the object along with
    /// every group.
    /// </summary>
    void Start()
    {
        HideAnimation();
    }
    /// <summary>
    /// Set to true by StartAnimation and by every Update, and to false by HideAnimation.
    /// </summary>
    bool isConsideredActive = false;
    public bool GetIsAnimationOn()
    {
        return isConsideredActive;
    }
    /// <summary>
    /// Groups are reset before the object is switched on, so no group is partly shown from an
    /// earlier run.
    /// </summary>
    public void StartAnimation()
    {
        if ( AnimationGroups != null )
        {
            foreach ( AnimationData anim in AnimationGroups )
            {
                if ( anim != null )
                    anim.DisableAll();
            }
        }
        gameObject.SetActive( true );
        isConsideredActive = true;
    }
    /// <summary>
    /// Switching off the GameObject also stops Update, so the flag stays false until StartAnimation
    /// runs again.
    /// </summary>
    public void HideAnimation()
    {
        if ( AnimationGroups != null )
        {
            foreach ( AnimationData anim in AnimationGroups )
            {
                if ( anim != null )
                    anim.DisableAll();
            }
        }
        gameObject.SetActive( false );
        isConsideredActive = false;
    }
    /// <summary>
    /// Runs only while the object is active, and each frame moves every non-null group forward.
    /// </summary>
    void Update()
    {
        // The flag is set again here on every frame the component runs.
        isConsideredActive = true;
        if ( AnimationGroups != null )
        {
            foreach ( AnimationData anim in AnimationGroups )
            {
                if ( anim != null )
                    anim.Update();
            }
        }
    }
}

/// <summary>
/// Used to set a line to be drawn instantly in full for debugging purposes -- it then is returned to the pool, so it's not like it links up to a specific point in space
/// unless that thing is also what created it, and handles that position setting stuff.
/// </summary>
public struct DebuggingLine
{
    /// <summary>
    /// Holds only values; nothing in this struct draws the line or keeps it tied to a moving
    /// object.
    /// </summary>
    public Vector3 Source;
    public Vector3 Dest;
    public Color SourceColor;
    public Color DestColor;
    /// <summary>
    /// Copies the four arguments into a new value; both colours are kept, one for each end of the
    /// line.
    /// </summary>
    public static DebuggingLine Create(Vector3 Source, Vector3 Dest, Color SourceColor, Color DestColor )
    {
        DebuggingLine dl = new DebuggingLine();
        dl.Source = Source;
        dl.Dest = Dest;
        dl.SourceColor = SourceColor;
        dl.DestColor = DestColor;
        return dl;
    }
}
