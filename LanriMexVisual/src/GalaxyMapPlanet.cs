/*
 * Draws one planet on the galaxy map. It scales the node with camera height and picks the planet's
 * own icon from ownership, mark level, intel and hover state. It also fills a row of extra icon
 * slots with entities chosen by the current map display mode. UpdateEntitiesShownAtPlanetInternal
 * stores the planet and the hide flags, then calls UpdateEntitiesShownAtPlanetDirectly. That
 * method compares each computed value with the cached "last" fields and only pushes changes to
 * icons and text meshes when something differs or a full refresh is forced. Update runs every
 * frame: it sizes the name text, renders link lines, runs the delayed hiding of empty side texts
 * and decides whether the name label shows.
 */
using LanriMex;
using IxsaTia;
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Reads currentPlanetNameText, currentLeftText, currentRightText, amISelected, RelatedPlanet and
/// GalaxyMapLines without declaring them here. The "last" fields below cache what was last drawn,
/// so redraws happen only on change.
/// </summary>
public class GalaxyMapPlanet : GalaxyMapPlanetBase
{
    public TextMeshPro PlanetNameTextMesh;
    public TextMeshPro LeftTextMesh;
    public TextMeshPro RightTextMesh;

    public ZenmevelGalaxyMapIcon PlanetMapIcon;
    /// <summary>
    /// The length of this array sizes every per-slot cache array below on the first update. Index i
    /// of each of those arrays tracks what OtherMapIcons[i] last showed.
    /// </summary>
    public ZenmevelGalaxyMapIcon[] OtherMapIcons;
    /// <summary>
    /// Holds the entity drawn in each slot on the previous pass; it is compared slot by slot with
    /// newOtherGimbals.
    /// </summary>
    private GameEntity_Squad[] lastOtherGimbals;
    /// <summary>
    /// Scratch buffer that is cleared and then refilled by the display mode on every update pass.
    /// </summary>
    private GameEntity_Squad[] newOtherGimbals;
    /// <summary>
    /// A change in this value, or in the control group or stack count below, forces that slot's
    /// icon to redraw.
    /// </summary>
    private bool[] lastOtherGimbalsSelected;
    private int[] lastOtherGimbalsControlGroupNumbers;
    private int[] lastOtherGimbalsStackCounts;
    /// <summary>
    /// For unowned planets this can be the influencing faction, so a change of influence also
    /// counts as an owner change.
    /// </summary>
    private Faction lastOwnerFaction;
    /// <summary>
    /// Set by UpdateEntitiesShownAtPlanetInternal; while it is null,
    /// UpdateEntitiesShownAtPlanetDirectly returns at once.
    /// </summary>
    private Planet planet;

    protected override void SetPlanetNameTextInternal()
    {
        if ( !PlanetNameTextMesh )
            return;

        // A null or empty name leaves the previous text in place rather than clearing it.
        if ( currentPlanetNameText != null && currentPlanetNameText.Length > 0 )
            PlanetNameTextMesh.text = currentPlanetNameText;
    }

    /// <summary>
    /// Both flags come from the caller, but during setup they are forced to true, and
    /// areSpecialEntitiesHidden is also forced for planets with no intel.
    /// </summary>
    bool isSideTextHidden;
    bool areSpecialEntitiesHidden;
    protected override void SetLeftTextInternal()
    {
        if ( !LeftTextMesh )
            return;

        // Empty text does not hide the mesh right away. It starts a 0.7 second unscaled countdown
        // that Update ticks down, and a non-empty text arriving first cancels it.
        if( currentLeftText == null || currentLeftText.Length <= 0 )
            RemainingUnscaledTimeBeforeDisableLeftText = 0.7f; //need to wait a moment before disabling, so that we don't get flicker on first load through
        else
        {
            // -1 marks "no hide pending"; Update only counts down while the value is positive.
            RemainingUnscaledTimeBeforeDisableLeftText = -1f;
            LeftTextMesh.text = currentLeftText;
            LeftTextMesh.gameObject.SetActive( true );
        }
    }

    protected override void SetRightTextInternal()
    {
        if ( !RightTextMesh )
            return;

        // Mirrors the left text handling, using its own countdown.
        if( currentRightText == null || currentRightText.Length <= 0 )
            RemainingUnscaledTimeBeforeDisableRightText = 0.7f; //need to wait a moment before disabling, so that we don't get flicker on first load through
        else
        {
            RemainingUnscaledTimeBeforeDisableRightText = -1f;
            RightTextMesh.text = currentRightText;
            RightTextMesh.gameObject.SetActive( true );
        }
    }

    /// <summary>
    /// The arguments are stored so that later direct calls, including forced full refreshes, reuse
    /// the same planet and flags.
    /// </summary>
    protected override void UpdateEntitiesShownAtPlanetInternal( Planet p, bool isSideTextHid, bool areSpecialEntitiesHid )
    {
        this.planet = p;
        this.isSideTextHidden = isSideTextHid;
        this.areSpecialEntitiesHidden = areSpecialEntitiesHid;
        UpdateEntitiesShownAtPlanetDirectly(false);
    }

    /// <summary>
    /// Works in order: node scale, planet draw type, darkening, main icon, extra slots, side text.
    /// The stage value records progress so the catch block can log where a failure happened.
    /// ForceUpdateAll redraws each part even when the cached values match.
    /// </summary>
    public void UpdateEntitiesShownAtPlanetDirectly( bool ForceUpdateAll )
    {
        if( planet == null )
            return;

        // Example: with a base of 1, a scale-up start at y 100, a factor of 0.01 and the camera at
        // y 300, the scale is 1 + 200 × 0.01 = 3. A user icon scale setting of 0.5 then gives 1.5.
        float newScale = ExternalVisualConstants.Instance.galaxyplanet_scale_base;
        float currentCameraPosY = ZenmevelMainGameVisuals.Instance.GalaxyCameraPos.y;
        if ( currentCameraPosY > ExternalVisualConstants.Instance.galaxyplanet_scale_up_starts_at_y )
        {
            float diff = currentCameraPosY - ExternalVisualConstants.Instance.galaxyplanet_scale_up_starts_at_y;
            newScale += diff * ExternalVisualConstants.Instance.galaxyplanet_scale_up_factor;
        }

        newScale *= GameSettings.Current.GetFloatBySetting("GalaxyMapScaleIconsScale");

        // Overwrites the stored flags, so they stay true until the next
        // UpdateEntitiesShownAtPlanetInternal call sets them again.
        if ( World_AIW2.Instance.InSetupPhase )
        {
            isSideTextHidden = true;
            areSpecialEntitiesHidden = true;
        }

        // lastScale starts at -1, so the first pass normally applies the scale; after that the
        // transform is only touched on change.
        if ( lastScale != newScale )
        {
            lastScale = newScale;
            transform.localScale = new Vector3( newScale, newScale, newScale );
        }

        ///////////////NOW THE OTHER ELEMENTS HERE ARE UPDATED ///////////////
        DrawType newDrawType = DrawType.Unexplored;
        // Holds the king entity found for this planet; it can change the draw type and is passed
        // to the display mode when it picks slot entities.
        GameEntity_Squad kingCurrentlyShownAtPlanet = null;

        Faction newOwner = null;
        int stage = 0;
        try
        {
            bool newPlayerHasCurrentIntelHere = false;
            int newMarkLevel = 0;
            bool newWasPlanetSelected = false;

            // Planets with no intel skip all ownership logic. They keep the Unexplored draw type,
            // have no owner, hide special entities and are grayed.
            if ( planet.IntelLevel != PlanetIntelLevel.Nothing )
            {
                stage = 50;
                newOwner = planet.GetControllingFaction();
                // During setup only player-controlled planets get the home icon. Every other
                // planet has its owner cleared, is grayed and stays Unexplored.
                if ( World_AIW2.Instance.InSetupPhase )
                {
                    if( newOwner != null && newOwner.Type == FactionType.Player )
                        newDrawType = DrawType.NonAIPlanetHome;
                    else
                    {
                        newWasPlanetSelected = true; //set to true in order to gray things out
                        newOwner = null;
                    }
                }
                else
                {
                    stage = 100;
                    // Vision later decides the _Visible or _NotVisible suffix of the icon row
                    // name.
                    newPlayerHasCurrentIntelHere = planet.GetDoHumansHaveVision();
                    // Takes the first guardian-rollup entity whose planet faction is local. Null
                    // entities and entities without a planet faction are skipped.
                    planet.DoForEntities( EntityRollupType.SpecialOnlyIC_Guardian, ( GameEntity_Squad entity ) =>
                    {
                        if( entity == null || entity.PlanetFaction == null )
                            return DelReturn.Continue;

                        else if( entity.PlanetFaction.GetIsLocalFaction() )
                        {
                            kingCurrentlyShownAtPlanet = entity;
                            return DelReturn.Break;
                        }
                        return DelReturn.Continue;
                    } );
                    // An unowned planet, or one owned by a Nobody faction, is drawn as
                    // OwnedByNobody. If an influencing faction index is set, that faction becomes
                    // the owner passed to the icon.
                    if ( newOwner == null || newOwner.Type == FactionType.Nobody )
                    {
                        newDrawType = DrawType.OwnedByNobody;
                        if ( planet.UnderInfluenceOfFactionIndex != -1 )
                            newOwner = World_AIW2.Instance.GetFactionByIndex( planet.UnderInfluenceOfFactionIndex );
                    }
                    else if ( newOwner.Type == FactionType.AI )
                    {
                        // Ordinals 1 to 6 map straight to Mark1 to Mark6. Any other value, such as
                        // 0 or 9, falls to Mark7.
                        newMarkLevel = planet.MarkLevelForAIOnly.Ordinal;
                        switch ( newMarkLevel )
                        {
                            case 1: newDrawType = DrawType.Mark1; break;
                            case 2: newDrawType = DrawType.Mark2; break;
                            case 3: newDrawType = DrawType.Mark3; break;
                            case 4: newDrawType = DrawType.Mark4; break;
                            case 5: newDrawType = DrawType.Mark5; break;
                            case 6: newDrawType = DrawType.Mark6; break;
                            default: newDrawType = DrawType.Mark7; break;
                        }

                        // A king found on the planet overrides the mark icon. Without one, only
                        // Captured_HumanForts planets go on to search the whole world for kings.
                        if ( kingCurrentlyShownAtPlanet != null )
                            newDrawType = DrawType.AIHome;
                        else if( planet.PopulationType == PlanetPopulationType.Captured_HumanForts )
                        {
                            // Each world scan keeps the first king it visits. The non-core scan
                            // runs second, so if a non-core king exists it replaces the core one.
                            // If neither scan finds a king, the mark draw type stays.
                            World_AIW2.Instance.DoForEntities( SpecialEntityType.AI_King, ( GameEntity_Squad entity ) =>
                            {
                                newDrawType = DrawType.AIHome;
                                kingCurrentlyShownAtPlanet = entity;
                                return DelReturn.Break;
                            } );
                            World_AIW2.Instance.DoForEntities( SpecialEntityType.AI_King_NonCore, ( GameEntity_Squad entity ) =>
                            {
                                newDrawType = DrawType.AIHome;
                                kingCurrentlyShownAtPlanet = entity;
                                return DelReturn.Break;
                            } );
                        }
                    }
                    else
                    {
                        // Any other faction type gets the non-AI icon, or the home variant when a
                        // king was found.
                        if ( kingCurrentlyShownAtPlanet != null )
                            newDrawType = DrawType.NonAIPlanetHome;
                        else
                            newDrawType = DrawType.NonAIPlanet;
                    }
                }
                stage = 300;
            }
            else
            {
                newOwner = null;
                areSpecialEntitiesHidden = true;
                newWasPlanetSelected = true; //set to true in order to gray things out
            }


            stage = 2000;
            bool isDarkened = false;

            // Hover sources are checked in priority order: a hovered fleet membership type, then a
            // sidebar entity or secondary type hover, then the planet hover flags.
            Fleet.Membership hoverMembership = GameEntityTypeData.LastNonClearedHoveredOver;
            GameEntityTypeData hoverData = null;
            if ( hoverMembership != null )
            {
                hoverData = hoverMembership.TypeData;
            }

            GameEntity_Base hoveredEntity = null;
            if ( hoverMembership == null )
            {
                // Sidebar hovers are only used when no membership is hovered. Entity hovers target
                // one entity, secondary type hovers use that entity's type, and other sidebar
                // types leave both null.
                switch ( GameEntity_Base.CurrentlyHoveredOverIsFromSidebarType )
                {
                    case FromSidebarType.EntityID_Hover:
                    case FromSidebarType.EntityID_Hover_TacOnly:
                        hoveredEntity = GameEntity_Base.LastNonClearedHoveredOver;
                        break;

                    case FromSidebarType.SecondaryTypeData_Hover:
                    case FromSidebarType.SecondaryTypeData_Hover_TacOnly:
                        if ( GameEntity_Base.LastNonClearedHoveredOver != null )
                            hoverData = GameEntity_Base.LastNonClearedHoveredOver.TypeData;
                        break;
                }
            }
            
            // For a type hover, the planet is lit only if it has intel and holds at least one
            // entity of that type; a planet with no intel stays darkened here.
            if ( hoverData != null)
            {
                isDarkened = true;
                if ( planet.IntelLevel != PlanetIntelLevel.Nothing )
                {
                    planet.DoForEntities( hoverData, ( GameEntity_Squad squad ) =>
                    {
                        isDarkened = false;
                        return DelReturn.Break;
                    } );
                }
            }
            else if ( hoveredEntity != null )
            {
                // For an entity hover, only the planet that holds that exact entity stays lit.
                // Entities of its type are scanned until the match is found.
                isDarkened = true;
                if ( planet.IntelLevel != PlanetIntelLevel.Nothing )
                {
                    planet.DoForEntities( hoveredEntity.TypeData, ( GameEntity_Squad squad ) =>
                    {
                        if ( squad != hoveredEntity )
                            return DelReturn.Continue;
                        isDarkened = false;
                        return DelReturn.Break;
                    } );
                }
            }
            else
            {
                // A secondary-hovered planet lights only itself. The "no planets" flag darkens
                // every planet. The "all unexplored" flag lights only planets with no intel and
                // removes their gray. With no flag set, nothing is darkened.
                Planet planetHover = Planet.CurrentlySecondaryHoveredOver;
                if ( planetHover != null )
                {
                    isDarkened = planetHover != planet;
                }
                else
                {
                    if ( Planet.CurrentlyExplicitlyNoPlanetsHoveredOver )
                        isDarkened = true;
                    else if ( Planet.CurrentlyAllUnexploredPlanetsHoveredOver )
                    {
                        isDarkened = false;
                        if ( planet.IntelLevel != PlanetIntelLevel.Nothing )
                            isDarkened = true;
                        
                        if ( !isDarkened )
                            newWasPlanetSelected = false;
                    }
                }
            }

            // Gray is captured after the hover adjustments. Selection means this planet is the one
            // currently being viewed, which is separate from gray.
            bool newPlanetWasGrayed = newWasPlanetSelected;
            bool planetIsSelected = ( planet.PlanetIndex == Engine_AIW2.Instance.NonSim_GetPlanetIndexBeingCurrentlyViewed() );

            GameEntityTypeData commandStationOrNull = null;
            int commandStationControlGroup = -1;
            // The command station overlay and its control group are only filled for player-owned
            // planets; otherwise they stay null and -1.
            if ( newOwner != null && newOwner.Type == FactionType.Player )
            {
                GameEntity_Squad cs = planet.GetCommandStationOrNull();
                commandStationOrNull = cs?.TypeData;
                if ( cs != null )
                    commandStationControlGroup = cs.FleetMembership.Fleet.GetTiedToKeybindIndexForDisplay();
            }
            // lastWasDarkened is not written in this block but at the end of the pass, so a
            // darkening change is also seen by every slot in the loop below during the same pass.
            if ( ( ( newDrawType != lastDrawType || newPlayerHasCurrentIntelHere != lastPlayerHasCurrentIntelHere || lastOwnerFaction != newOwner ||
                   lastWasPlanetSelected != planetIsSelected || isDarkened != lastWasDarkened || lastPlanetWasGrayed != newPlanetWasGrayed ||
                   lastPlanetCommmandStationType != commandStationOrNull ) || lastCommandStationControlGroup != commandStationControlGroup ) || ForceUpdateAll )
            {
                string name = string.Empty;
                // Example: a Mark3 planet with vision looks up "Mark3_Visible", while Unexplored
                // and NonAIPlanetHome use the bare enum name.
                if ( newDrawType == DrawType.Unexplored || newDrawType == DrawType.NonAIPlanetHome )
                    name = newDrawType.ToString();
                else
                    name = newDrawType.ToString() + ( newPlayerHasCurrentIntelHere ? "_Visible" : "_NotVisible" );

                // The caches are written before the row lookup, so a missing row is logged once
                // and not retried until an input changes or a full refresh is forced.
                lastDrawType = newDrawType;
                lastPlayerHasCurrentIntelHere = newPlayerHasCurrentIntelHere;
                lastOwnerFaction = newOwner;
                lastWasPlanetSelected = planetIsSelected;
                lastPlanetWasGrayed = newPlanetWasGrayed;
                lastPlanetCommmandStationType = commandStationOrNull;
                lastCommandStationControlGroup = commandStationControlGroup;

                GameEntityTypeData iconType = GameEntityTypeDataTable.Instance.GetRowByName( name, false );
                if ( iconType == null )
                    ZenmevelDebugging.ZenmevelDebugLog( "Could not find planet icon entity row:" + name, Verbosity.DoNotShow );
                else
                {
                    // Clearing the related entity makes the icon stand for the planet itself. It
                    // draws with the mark level, the AsPlanet selection style and the command
                    // station overlay.
                    PlanetMapIcon.RelatedEntityOrNull = null;
                    PlanetMapIcon.RelatedTypeData = iconType;
                    PlanetMapIcon.UpdateValues( newOwner, newMarkLevel, planetIsSelected ? ZenmevelGalaxyMapIcon.SelectedDrawType.AsPlanet : ZenmevelGalaxyMapIcon.SelectedDrawType.NotSelected, isDarkened, newPlanetWasGrayed, commandStationOrNull == null ? null : commandStationOrNull.SpriteIconOverlayGalaxyMap, commandStationControlGroup, 0, this );
                }
            }

            stage = 3000;
            // Allocated once, on the first pass, all sized by OtherMapIcons.Length, and then kept
            // for the life of this component.
            if ( lastOtherGimbals == null )
            {
                stage = 3110;
                lastOtherGimbals = new GameEntity_Squad[OtherMapIcons.Length];
                newOtherGimbals = new GameEntity_Squad[OtherMapIcons.Length];
                lastOtherGimbalsSelected = new bool[OtherMapIcons.Length];
                lastOtherGimbalsControlGroupNumbers = new int[OtherMapIcons.Length];
                lastOtherGimbalsStackCounts = new int[OtherMapIcons.Length];
            }

            stage = 3200;
            // Clearing the buffer makes every slot the display mode does not fill count as empty.
            for ( int i = 0; i < newOtherGimbals.Length; i++ )
                newOtherGimbals[i] = null;

            stage = 3300;
            // When special entities are hidden every slot stays null, so all extra icons are
            // hidden below.
            if ( !areSpecialEntitiesHidden )
                PlayerAccount_AIW2.Local.CurrentGalaxyMapDisplayMode.Implementation.PickOtherThingsToShow( planet, kingCurrentlyShownAtPlanet, newOtherGimbals );

            stage = 4000;
            GameEntity_Squad lastGimbal = null;
            GameEntity_Squad newGimbal = null;
            ZenmevelGalaxyMapIcon icon = null;
            bool needsUpdate = false;
            // For each slot: read the entity's state, decide whether to redraw, apply the change,
            // set the collider, then cache the entity.
            for ( int i = 0; i < newOtherGimbals.Length && i < OtherMapIcons.Length; i++ )
            {
                lastGimbal = lastOtherGimbals[i];
                newGimbal = newOtherGimbals[i];
                bool lastGimbalSelected = lastOtherGimbalsSelected[i];
                int lastGimbalControlGroup = lastOtherGimbalsControlGroupNumbers[i];
                int lastGimbalStackCount = lastOtherGimbalsStackCounts[i];

                needsUpdate = ForceUpdateAll;
                bool isSelected = false;
                int controlGroupNumber = -1;
                int stackCount = 0;
                // A missing entity, or one without fleet membership, keeps the defaults: not
                // selected, group -1, stack 0.
                if ( newGimbal != null && newGimbal.FleetMembership != null )
                {
                    isSelected = newGimbal.GetIsSelected();
                    // Only fleet leaders show a control group number.
                    controlGroupNumber = newGimbal.TypeData.SpecialType.GetIsFleetLeader() ? newGimbal.FleetMembership.Fleet.GetTiedToKeybindIndexForDisplay() : -1;
                    stackCount = newGimbal.CalculateContentsCount();
                }

                stage = 4100;
                if ( lastGimbal != newGimbal || lastWasDarkened != isDarkened || lastGimbalSelected != isSelected ||
                     lastGimbalControlGroup != controlGroupNumber || lastGimbalStackCount != stackCount )
                {
                    needsUpdate = true;
                }
                else if ( newGimbal != null )
                {
                    TeamColorDefinition centerColor = newGimbal.PlanetFaction.Faction.TeamCenterColor;
                    TeamColorDefinition borderColor = newGimbal.PlanetFaction.Faction.TeamBorderColor;
                    icon = OtherMapIcons[i];
                    if ( icon && ( icon.LastKnownTeamCenterColor != centerColor || icon.LastKnownTeamBorderColor != borderColor ) )
                    {
                        needsUpdate = true;
                    }
                }

                stage = 4200;
                // The per-slot caches are written only on redraw; lastOtherGimbals[i] is written
                // at the end of every loop pass.
                if ( needsUpdate )
                {
                    icon = OtherMapIcons[i];
                    lastOtherGimbalsSelected[i] = isSelected;
                    lastOtherGimbalsControlGroupNumbers[i] = controlGroupNumber;
                    lastOtherGimbalsStackCounts[i] = stackCount;

                    stage = 4220;
                    if ( icon )
                    {
                        // An empty slot deactivates its icon and clears both of its links.
                        if ( newGimbal == null )
                        {
                            stage = 4230;
                            icon.gameObject.SetActive( false );
                            icon.RelatedEntityOrNull = null;
                            icon.RelatedTypeData = null;
                        }
                        else
                        {
                            stage = 4240;
                            icon.gameObject.SetActive( true );
                            icon.RelatedEntityOrNull = newGimbal;
                            icon.RelatedTypeData = newGimbal.TypeData;
                            // Slot icons draw with the entity's faction, mark level 0, no gray, no
                            // overlay and the normal selection style.
                            icon.UpdateValues( newGimbal.PlanetFaction.Faction, 0, isSelected ? ZenmevelGalaxyMapIcon.SelectedDrawType.AsNormal : ZenmevelGalaxyMapIcon.SelectedDrawType.NotSelected, isDarkened, false, null, controlGroupNumber, stackCount, this );
                        }
                    }
                }

                // The collider is set on every pass, not only on redraw, so clicks can only hit
                // filled slots.
                icon = OtherMapIcons[i];
                stage = 4320;
                if ( icon )
                {
                    if ( newGimbal == null )
                    {
                        stage = 4330;
                        icon.BoxColl.enabled = false;
                    }
                    else
                    {
                        stage = 4340;
                        icon.BoxColl.enabled = true;
                    }
                }

                stage = 4400;
                lastOtherGimbals[i] = newGimbal;
            }

            // Side texts show only when the planet is neither darkened nor hidden, and the name is
            // tinted to match. lastWasDarkened is written here, after the slot loop, so both the
            // main icon and each slot see the same change.
            if ( ( lastWasDarkened != isDarkened || isSideTextHidden != lastWasSideTextHidden ) || ForceUpdateAll )
            {
                LeftTextMesh.enabled = !isDarkened && !isSideTextHidden;
                RightTextMesh.enabled = !isDarkened && !isSideTextHidden;
                PlanetNameTextMesh.faceColor = PlanetNameTextMesh.color = isDarkened ? ZenmevelGalaxyMapIcon.darkenedColor : ZenmevelGalaxyMapIcon.whiteColor;
                lastWasDarkened = isDarkened;
                lastWasSideTextHidden = isSideTextHidden;
            }
            stage = 6000;
        }
        catch ( Exception e )
        {
            // The failure is logged with its stage and swallowed. Steps after the failing one are
            // skipped for this pass, while caches written before it keep their new values.
            ZenmevelDebugging.ZenmevelDebugLog( "Error at planet entities display update stage " + stage + ": " + e, Verbosity.DoNotShow );
        }
    }

    void UpdatePlanetNameTextIfNeeded()
    {
        if ( !PlanetNameTextMesh )
            return;

        // The selected planet uses the "current" font size and every other planet the general
        // size. The mesh is only written on change.
        int newTextSize = ( amISelected ) ? ExternalVisualConstants.Instance.galaxyplanet_font_size_current : ExternalVisualConstants.Instance.galaxyplanet_font_size_general;
        if ( newTextSize != lastTextSize )
        {
            lastTextSize = newTextSize;
            PlanetNameTextMesh.fontSize = newTextSize;
        }
    }

    void UpdatePlanetOwnershipOrMarkLevelTextIfNeeded()
    {
        // Unlike SetPlanetNameTextInternal, this also writes empty text. It turns on rich text so
        // markup in the name is rendered.
        if ( lastPlanetNameText == currentPlanetNameText )
            return;
        
        PlanetNameTextMesh.richText = true;
        PlanetNameTextMesh.text = currentPlanetNameText;
        lastPlanetNameText = currentPlanetNameText;
    }

    /// <summary>
    /// Static, so it is shared by every planet. It is looked up by name once, on the first Update
    /// that finds it null.
    /// </summary>
    static InputActionTypeData inputShowPlanetNamesOnGalaxyMap = null;

    enum DrawType
    {
        Unknown,
        Unexplored,
        NonAIPlanet,
        NonAIPlanetHome,
        Mark1,
        Mark2,
        Mark3,
        Mark4,
        Mark5,
        Mark6,
        Mark7,
        AIHome,
        OwnedByNobody,
        NonAIHome
    }
    /// <summary>
    /// Draw types computed above are never Unknown, so the first pass always redraws the main icon.
    /// </summary>
    DrawType lastDrawType = DrawType.Unknown;
    bool lastPlayerHasCurrentIntelHere = false;
    bool lastWasPlanetSelected = false;
    float lastScale = -1f;
    bool lastWasSideTextHidden = false;
    bool lastPlanetWasGrayed = false;
    /// <summary>
    /// -1 matches the "no command station" value computed in the update, so planets without one
    /// start in sync.
    /// </summary>
    int lastCommandStationControlGroup = -1;
    GameEntityTypeData lastPlanetCommmandStationType = null;
    float RemainingUnscaledTimeBeforeDisableLeftText = -1f;
    float RemainingUnscaledTimeBeforeDisableRightText = -1f;
    int lastTextSize = 0;
    string lastPlanetNameText = string.Empty;
    bool isPlanetNameShowing = true;
    void Update()
    {
        ZenmevelMainGameVisuals visuals = ZenmevelMainGameVisuals.Instance;
        if ( !visuals )
            return;
        
        UpdatePlanetNameTextIfNeeded();
        UpdatePlanetOwnershipOrMarkLevelTextIfNeeded();

        // Every link line attached to this planet is rendered each frame.
        for ( int i = 0; i < GalaxyMapLines.Count; i++ )
            GalaxyMapLines[i].RenderLink();

        // Unscaled time keeps the countdown running while the game is paused or slowed; the mesh
        // object is hidden when the value reaches zero.
        if ( RemainingUnscaledTimeBeforeDisableLeftText > 0f )
        {
            RemainingUnscaledTimeBeforeDisableLeftText -= Time.unscaledDeltaTime;
            if ( RemainingUnscaledTimeBeforeDisableLeftText <= 0f )
                LeftTextMesh.gameObject.SetActive( false );
        }
        if ( RemainingUnscaledTimeBeforeDisableRightText > 0f )
        {
            RemainingUnscaledTimeBeforeDisableRightText -= Time.unscaledDeltaTime;
            if ( RemainingUnscaledTimeBeforeDisableRightText <= 0f )
                RightTextMesh.gameObject.SetActive( false );
        }

        // A non-empty name is shown when any of these holds: the key is held, the setting is on,
        // the planet is being viewed, it is player-controlled during setup, a hovered link touches
        // it, or it is hovered. An empty name is always hidden.
        if ( inputShowPlanetNamesOnGalaxyMap == null ) inputShowPlanetNamesOnGalaxyMap = InputActionTypeDataTable.GetActionByName_FairlySlow( "ShowPlanetNamesOnGalaxyMap" );
        bool shouldShowPlanetName = false;
        if ( currentPlanetNameText != null && currentPlanetNameText.Length > 0 )
        {
            shouldShowPlanetName = inputShowPlanetNamesOnGalaxyMap.IsPressed();
            if ( GameSettings.Current.GetBoolBySetting( "GalaxyMapShowPlanetNames" ) )
                shouldShowPlanetName = true;
            if ( !shouldShowPlanetName )
                shouldShowPlanetName = PlayerAccount_AIW2.Local.ViewingPlanetIndex == RelatedPlanet.PlanetIndex;
            if ( !shouldShowPlanetName && World_AIW2.Instance.InSetupPhase )
                shouldShowPlanetName = RelatedPlanet.GetIsControlledByFactionType( FactionType.Player );
            if ( !shouldShowPlanetName )
                shouldShowPlanetName = GalaxyMapPlanetLinkBase.CurrentlyHoveredOver != null && ( GalaxyMapPlanetLinkBase.CurrentlyHoveredOver.PlanetOne.GalaxyMapVisualObject == this || GalaxyMapPlanetLinkBase.CurrentlyHoveredOver.PlanetTwo.GalaxyMapVisualObject == this );
            if ( !shouldShowPlanetName )
                shouldShowPlanetName = Planet.CurrentlyHoveredOver != null && Planet.CurrentlyHoveredOver.GalaxyMapVisualObject == this;
        }
        // The object is only toggled on change, not every frame.
        if ( shouldShowPlanetName != isPlanetNameShowing )
        {
            isPlanetNameShowing = shouldShowPlanetName;
            PlanetNameTextMesh.gameObject.SetActive( isPlanetNameShowing );
        }
    }
}
