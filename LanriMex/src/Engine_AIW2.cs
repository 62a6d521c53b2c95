/*
 * Acts as the game-specific side of the engine, held as one shared instance. At startup it loads
 * every data table in ordered, labelled stages. Each frame it refreshes the local player's
 * selection, drives the presentation layer, chooses music, steps the simulation and updates planet
 * visuals. Starting a game clears the old one, builds the world setup and local account, and hands
 * map generation to a single pooled work thread that reports progress into a shared array. The
 * selection queries all walk World_AIW2.Instance.LocalPlayerSelectedSquads with the same
 * planet-scope filter and prune dead squads from that list as they go, so reading the selection
 * can also change it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Threading;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// The only object of this type is the static Instance, because the constructor is private.
    /// Most members reach shared state through World_AIW2.Instance and Engine_Universal static
    /// flags rather than through fields of their own.
    /// </summary>
    public class Engine_AIW2 : IGameSpecificEngine
    {
        /// <summary>
        /// Used here only to forward assembly processing for console commands and variables.
        /// </summary>
        public IGameSpecificEngineFrontEnd FrontEnd;
        /// <summary>
        /// Receives view-mode changes, per-frame updates, scene queries and galaxy centering from
        /// this class. It must be set before OnApplicationInitialization and both load coroutines
        /// run, because they call it without a null check.
        /// </summary>
        public IGameSpecificPresentationLayer PresentationLayer;        

        /// <summary>
        /// Static and may be null. ProcessSimStep checks it before the client connection check and
        /// logs a message instead of calling it when it is missing.
        /// </summary>
        public static IAIWar2Networking Network;

        public static event ClearTooltipsHandler OnClearTooltips = null;
        /// <summary>
        /// Raises the event first, then clears the hovered item on entities, entity types, planets
        /// and planet links, so handlers still run while hover state is set.
        /// </summary>
        public static void InvokeOnClearTooltips()
        {
            if (OnClearTooltips != null)
                OnClearTooltips();
            GameEntity_Base.SetCurrentlyHoveredOver(null, FromSidebarType.NonSidebar_SingleUnit);
            GameEntityTypeData.SetCurrentlyHoveredOver(null);
            Planet.SetCurrentlyHoveredOver(null);
            GalaxyMapPlanetLinkBase.CurrentlyHoveredOver = null;
        }

        /// <summary>
        /// Two separate pools, each built from a prototype NotificationNonSim with 30 passed as the
        /// size argument.
        /// </summary>
        public static BasicPool<NotificationNonSim> NonSimNotificationList_Building = new BasicPool<NotificationNonSim>(new NotificationNonSim(), 30);
        public static BasicPool<NotificationNonSim> NonSimNotificationList_Display = new BasicPool<NotificationNonSim>(new NotificationNonSim(), 30);

        /// <summary>
        /// Private, so that Instance, created once as a static readonly field, is the only object
        /// of this type.
        /// </summary>
        private Engine_AIW2()
        {
        }
        /// <summary>
        /// SetCurrentGameViewMode reads World_AIW2.Instance before anything else, so the world
        /// object must already exist when this runs. ModalMenu is not MainGameView, so the redirect
        /// to the galaxy view does not apply.
        /// </summary>
        public void OnApplicationInitialization()
        {
            Instance.SetCurrentGameViewMode(GameViewMode.ModalMenu);
            PresentationLayer.OnApplicationInitialization();
        }
        /// <summary>
        /// Runs as a coroutine. Each yield hands back WriteNextInitStage with a stage label before
        /// the load that follows it, so one labelled step happens per resumption. The early visual
        /// constants load here, ahead of the late set loaded in LoadExternalDataLate.
        /// </summary>
        public IEnumerator LoadExternalDataEarly()
        {
            yield return Engine_Universal.WriteNextInitStage("Remembering Alamo");
            PresentationLayer.LoadVisualConstants_Early();


            yield return Engine_Universal.WriteNextInitStage("Generating Framerates");
            FramerateTypeTable.Instance.Initialize(XmlLoadType.Directory);
        }
        /// <summary>
        /// Loads the rest of the data tables in a fixed sequence, yielding a stage label before
        /// each one. The closing calls, from DoPostAllTablePopulationChecks down to the XML
        /// attribute check, come after every table load in this method.
        /// </summary>
        public IEnumerator LoadExternalDataLate()
        {
            yield return Engine_Universal.WriteNextInitStage("Externalizing Patterns");
            ZenmevelExternalDataPatternTable.Instance.Initialize(XmlLoadType.Directory);


            yield return Engine_Universal.WriteNextInitStage("Disengaging Constants");
            ExternalConstants.Instance.LoadFromDisk();
            yield return Engine_Universal.WriteNextInitStage("Late Axionic Computations");
            PresentationLayer.LoadVisualConstants_Late();

            yield return Engine_Universal.WriteNextInitStage("Thinking Of Advice");
            TipCategoryTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Degaussing Advice");
            TipTable.Instance.Initialize(XmlLoadType.Directory);


            yield return Engine_Universal.WriteNextInitStage("Naming All Known Planets");
            PlanetNameTypeDataTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Remembering Speeds");
            GameSpeedTypeTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Prioritizing Targets");
            Balance_PriorityAsAITargetTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Rebooting Sensor Arrays");
            Balance_PriorityAsFRDTargetTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Unloading Prismatic Grid");
            Balance_PriorityToProtectTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Thinking Of Objectives");
            ObjectiveGeneratorTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Re-Aligning Objectives");
            ObjectiveCategoryTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Inhibiting Visual Scans");
            ZenmevelCameraTypeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Synthesizing Vocals");
            ShipVoiceGroupTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Ventilating Scenarios");
            ScenarioDataTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Decontaminating Targeting Systems");
            TargetEvaluatorTypeDataTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Ejecting Tactical Core");
            AIDefensePlacerTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Calibrating Formations");
            FleetFormationTypeDataTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Intercepting Galactic Maps");
            GalaxyMapDisplayModeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Sterilizing Test Chamber");
            TestChamberTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Faction Diagnostics");
            SpecialFactionDataTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Buffering Hackers");
            HackingTypeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Inverting Death");
            DeathEffectTypeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Linear Field Variance");
            EntityLineTypeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Charging Marks");
            Balance_MarkLevelTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Range Manifolds");
            Balance_RangeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Purging ROFs");
            Balance_RateOfFireTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Manipulating Speeds");
            Balance_SpeedDirectTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Detecting Projectiles");
            Balance_ShotSpeedTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Grouping Flow Fields");
            AIShipGroupCategoryTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Modulating Flow Field Groups");
            AIShipGroupTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Designing Fleets");
            FleetDesignTemplateTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Thinking Of Technologies");
            TechUpgradeTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Categorizing Starboard Sensors");
            BuildSidebarCategoryTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Injecting Galactic Variables");
            AIWar2GalaxySettingTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Discharging Colored Ions");
            TeamColorDefinitionTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Replicating Ion Colors");
            TeamColorPrefabsTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Investigating Starfields");
            SpaceboxDefinitionTable.Instance.Initialize(XmlLoadType.Directory);

            // A label picked at random from the local array replaces a fixed one for this stage.
            // The array length is passed as the upper bound of the draw.
            string somethingAboutDistantPlanetsStringToUse = somethingAboutDistantPlanetsStringsToRandomlyChooseFrom[Engine_Universal.PermanentQualityRandom.Next(0, somethingAboutDistantPlanetsStringsToRandomlyChooseFrom.Length)];
            yield return Engine_Universal.WriteNextInitStage(somethingAboutDistantPlanetsStringToUse);
            PlanetDefinitionTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Investigating Map Signatures");
            MapTypeDataTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Collating Solar Systems");
            SolarSystemDesignTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Categorizing All Planets");
            PlanetTypeData.Initialize();

            yield return Engine_Universal.WriteNextInitStage("Organizing Commands");
            GameCommandTypeTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Calculating Firing Cones");
            FiringConeData.Initialize();

            // Same random-label pattern as the planet stage, drawn from the ship parts array.
            string somethingAboutShipPartsStringToUse = somethingAboutShipPartsStringsToRandomlyChooseFrom[Engine_Universal.PermanentQualityRandom.Next(0, somethingAboutShipPartsStringsToRandomlyChooseFrom.Length)];
            yield return Engine_Universal.WriteNextInitStage(somethingAboutShipPartsStringToUse);
            GameEntityTypeDataTable.Instance.Initialize(XmlLoadType.Directory);
            // The entity types' visual setup is itself a coroutine, so it is started wrapped and
            // yielded on here rather than called directly.
            yield return Engine_Universal.SafelyWrappedStartCoroutine(GameEntityTypeDataTable.Instance.InitVisualBits());

            yield return Engine_Universal.WriteNextInitStage("Issuing Orders");
            EntityOrderTypeData.Initialize();

            yield return Engine_Universal.WriteNextInitStage("Augmenting Infusers");
            TutorialCategoryTable.Instance.Initialize(XmlLoadType.Directory);
            yield return Engine_Universal.WriteNextInitStage("Infusing");
            TutorialTable.Instance.Initialize(XmlLoadType.Directory);

            yield return Engine_Universal.WriteNextInitStage("Post-Proton Surge");
            // Runs after the entity, tutorial and other tables above have been loaded, as a check
            // across all populated tables.
            ZenmevelDynamicTableBase.DoPostAllTablePopulationChecks();

            yield return Engine_Universal.WriteNextInitStage("Calibrate Weapons Arrays");
            // Balance stats are written out only after entity types and their visual setup are in
            // place.
            GameEntityTypeDataTable.Instance.DumpBalanceStatsToCSV();

            yield return Engine_Universal.WriteNextInitStage("Stimulate Modulation");
            GameEntityTypeDataTable.Instance.CalculateMatchingRollupsVeryLate();

            yield return Engine_Universal.WriteNextInitStage("Load Surrogates");
            SurrogateTableTable.Instance.Initialize(XmlLoadType.Directory);

            // These linking and sorting passes get no stage label of their own. They run after the
            // surrogate tables, as the last data steps before the XML check.
            BuildSidebarCategoryTable.Instance.HandleSortingOfAllItemsAtVeryEnd();
            FleetDesignTemplateTable.Instance.PostAllLoadingParseIntoFleetTemplates();
            SpecialFactionDataTable.Instance.DoPostAllLoadingFinalLinkingLogic();
            TipCategoryTable.Instance.DoPostAllLoadingFinalLinkingLogic();
            ZenmevelDebugging.ZenmevelDebugLogSingleLine("ZenmevelAssetBundleCache.InstantiatedObjects: " + ZenmevelAssetBundleCache.InstantiatedObjects, Verbosity.DoNotShow);
            // Last call of the load sequence, made after every XML-driven table in this method has
            // been read.
            ZenmevelXMLElement.CheckForUnrequestedAttributesAndForgetAllElements();
        }

        public void Achievement_MarkComplete(Achievement achievement)
        {
            // Forwards to the presentation layer through the static Instance rather than through
            // this.
            Instance.PresentationLayer.Achievement_MarkComplete(achievement);
        }

        public void ClearAllTraceOfExistingGame()
        {
            // The galaxy is cleared before the planner is reinitialized.
            Galaxy.ClearEntireGalaxyMap();
            SimPlanner.Instance.ReinitializeDuringStartOrLoad();
        }
        public IGameSettings_GameSpecific ConstructGameSpecificSubObject_GameSettings()
        {
            return new GameSettings_AIW2();
        }
        public IPlayerAccount_GameSpecific ConstructGameSpecificSubObject_PlayerAccount()
        {
            return new PlayerAccount_AIW2();
        }
        public IPlayerProfile_GameSpecific ConstructGameSpecificSubObject_PlayerProfile()
        {
            return new PlayerProfile_AIW2();
        }
        public IWorld_GameSpecific ConstructGameSpecificSubObject_World()
        {
            // Stores the new world in the static World_AIW2.Instance as well as returning it, so
            // later reads of World_AIW2.Instance see this object.
            World_AIW2.Instance = new World_AIW2();
            return World_AIW2.Instance;
        }

        public void DoConclusionOfGame(CampaignConclusionType ConclusionType)
        {
            World_AIW2.Instance.DoConclusionOfGame(ConclusionType);
        }

        public String GetDefaultUpdateCheckFilenameWithoutExtension()
        {
            return "NG2016UpdatesList";
        }

        public String GetDefaultUpdateCheckURLBase()
        {
            return "http://updates.example/";
        }

        /// <summary>
        /// Errors and info messages go to the same local message list and differ only by colour:
        /// light red here, light yellow in ShowInfoMessage.
        /// </summary>
        public void ShowErrorMessage(String Message)
        {
            Engine_Universal.AddLocalMessage(Message, ColorMath.LightRed);
        }
        public void ShowErrorPopup(String Title, String Message)
        {
            Engine_Universal.ShowInternalPopup(Title, Message);
        }
        public void ShowInfoMessage(String Message)
        {
            Engine_Universal.AddLocalMessage(Message, ColorMath.LightYellow);
        }

        /// <summary>
        /// Copied from Engine_Universal.SmoothDeltaTime at the start of each
        /// OnUpdate_GameSpecificEngine and used for the selection-refresh timer.
        /// </summary>
        public float DeltaTime;
        public double GetFrameSizeMultiplierAsDoubleNonSim()
        {
            return World_AIW2.Instance.FrameSizeMultiplier.ToDoubleNonSim();
        }
        /// <summary>
        /// Updated only in developer mode, when a progress type reaches 100.
        /// </summary>
        private WorkThreadProgressType lastProgressTypeAnnouncedAsDone = WorkThreadProgressType.None;
        /// <summary>
        /// Per-frame update. Every quarter second, when a world is loaded, it applies queued
        /// deselects and selects, re-selects members of selected fleets and drops squads that may
        /// no longer be selected. It then runs the presentation layer's controller update and frame
        /// update. Each part is bracketed by a named timing start and finish, and the two names
        /// must match for the pair to close.
        /// </summary>
        public void OnUpdate_GameSpecificEngine()
        {
            DeltaTime = Engine_Universal.SmoothDeltaTime;
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "AIW2_OnUpdate").StartRememberFrame();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "SelectionUpdates").StartRememberFrame();

            // Time accumulates across frames, and the refresh fires once it reaches 0.25 seconds.
            // The counter is reset to zero, not reduced, so any overshoot is dropped. With frames
            // of 0.1 seconds the refresh runs on every third frame, at 0.3 accumulated.
            NonSim_TimeSinceLastSelectionUpdate += DeltaTime;
            if (NonSim_TimeSinceLastSelectionUpdate >= NonSim_TimeBetweenSelectionUpdates)
            {
                NonSim_TimeSinceLastSelectionUpdate = 0;
                if (World.Instance.GetIsLoaded())
                {
                    // Each list is cleared only after its loop, so nulls are skipped instead of
                    // removed mid-iteration.
                    for (int i = 0; i < World_AIW2.Instance.EntitiesToDeselectNextFrame.Count; i++)
                    {
                        GameEntity_Squad squad = World_AIW2.Instance.EntitiesToDeselectNextFrame[i];
                        if (squad == null)
                            continue;
                        squad.Unselect(true);
                    }
                    World_AIW2.Instance.EntitiesToDeselectNextFrame.Clear();
                    // Selects are applied after deselects, so a squad queued in both lists ends up
                    // selected.
                    for (int i = 0; i < World_AIW2.Instance.EntitiesToSelectNextFrame.Count; i++)
                    {
                        GameEntity_Squad squad = World_AIW2.Instance.EntitiesToSelectNextFrame[i];
                        if (squad == null)
                            continue;
                        squad.Select(true);
                    }
                    World_AIW2.Instance.EntitiesToSelectNextFrame.Clear();

                    Faction localPlayerFaction = World_AIW2.Instance.GetLocalPlayerFaction();
                    // Keeps fleet selection and squad selection in step: each squad in a fleet
                    // marked selected is selected if it is not already and is allowed to be.
                    World_AIW2.Instance.DoForFleets(localPlayerFaction, FleetStatus.AnyStatus, delegate (Fleet fleet)
                    {
                        if (fleet.IsConsideredSelected_NonSim)
                        {
                            fleet.DoForEntities(delegate (GameEntity_Squad squad)
                            {
                                if (!squad.GetIsSelected())
                                {
                                    if (squad.GetMayBeSelected())
                                        squad.Select(true);
                                }
                                return DelReturn.Continue;
                            });
                        }
                        return DelReturn.Continue;
                    });
                    // Removes from the selection any squad that can no longer be selected. The
                    // Break_And_Remove result makes DoForSelected unselect that squad and keep
                    // going rather than stop.
                    this.DoForSelected(SelectionCommandScope.AllPlanets, delegate (GameEntity_Squad selectable)
                    {
                        if (selectable.GetMayBeSelected())
                            return DelReturn.Continue;
                        return DelReturn.Break_And_Remove_As_Unbuildable_Selection;
                    });
                }
            }

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "SelectionUpdates").FinishRemembering();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "PresentationLayer_UpdateGameController").StartRememberFrame();
            // Controller input is updated before the presentation layer's general frame update.
            Instance.PresentationLayer.UpdateGameController();
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "PresentationLayer_UpdateGameController").FinishRemembering();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "PresentationLayer_OnUpdate").StartRememberFrame();
            PresentationLayer.OnUpdate();
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "PresentationLayer_OnUpdate").FinishRemembering();

            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "AIW2_OnUpdate").FinishRemembering();
        }

        /// <summary>
        /// Sets input blocking, window hiding and the message canvas for the end-of-game scenes. It
        /// then chooses which music type should play and feeds that type's tracks to the music
        /// player one at a time.
        /// </summary>
        public void UpdateStreaming()
        {
            // Unit tests skip all of this, including music.
            if (Engine_Universal.InUnitTestMode) 
                return;
            
            bool shouldShowMessageCanvas = false;
            // While a victory or loss scene is showing, game input is blocked, windows are hidden
            // and the message canvas is off. In every other case, including a concluded game whose
            // scene is not showing, all three are restored.
            switch (World.Instance.ConclusionType)
            {
                case CampaignConclusionType.Victory:
                    if (PresentationLayer.GetIsVictorySceneShowing())
                    {
                        ZenmevelInput.IsOverridingGameInputBlocked = true;
                        ZenmevelUI.Instance.OverrideHideAllWindows = true;
                        shouldShowMessageCanvas = false;
                    }
                    else
                    {
                        ZenmevelInput.IsOverridingGameInputBlocked = false;
                        ZenmevelUI.Instance.OverrideHideAllWindows = false;
                        shouldShowMessageCanvas = true;
                    }
                    break;
                case CampaignConclusionType.Loss:
                    if (PresentationLayer.GetIsLossSceneShowing())
                    {
                        ZenmevelInput.IsOverridingGameInputBlocked = true;
                        ZenmevelUI.Instance.OverrideHideAllWindows = true;
                        shouldShowMessageCanvas = false;
                    }
                    else
                    {
                        ZenmevelInput.IsOverridingGameInputBlocked = false;
                        ZenmevelUI.Instance.OverrideHideAllWindows = false;
                        shouldShowMessageCanvas = true;
                    }
                    break;
                default:
                    ZenmevelInput.IsOverridingGameInputBlocked = false;
                    ZenmevelUI.Instance.OverrideHideAllWindows = false;
                    shouldShowMessageCanvas = true;
                    break;
            }
            PresentationLayer.TurnOnOrOffCanvasCamera(shouldShowMessageCanvas);

            // Music stops when it is disabled in settings or when the music type lookup has not
            // been built. Nothing below runs in either case.
            if (!GameSettings.Current.GetBool(ZenmevelBoolSetting_Universal.EnableMusic) ||
                MusicTypeData.Lookup == null )
            {
                ZenmevelMusicPlayer.Instance.StopMusic();
            }
            else
            {
                bool doNotPlayMusic = false;
                // Main menu music plays on the main menu and also in a game that has never been
                // unpaused.
                if (Engine_Universal.RunStatus == RunStatus.OnMainMenu || !World_AIW2.Instance.HasEverBeenUnpaused)
                    MusicTypeData.currentMusicTypeData = MusicTypeData.Lookup[(int)MusicType.MainMenu];
                else
                {
                    MusicType currentMusicType = MusicType.None;
                    // In a running game the end-of-game type is used unless a victory or loss
                    // scene is showing. On victory, the first stage is picked until
                    // HasPlayedGameWin_Stage1 is set, and the second stage after that.
                    switch (World.Instance.ConclusionType)
                    {
                        case CampaignConclusionType.Victory:
                            if (PresentationLayer.GetIsVictorySceneShowing())
                            {
                                if (Engine_Universal.HasPlayedGameWin_Stage1)
                                    currentMusicType = MusicType.Victory2;
                                else
                                    currentMusicType = MusicType.Victory1;
                            }
                            else
                                currentMusicType = MusicType.EndOfGame;
                            break;
                        case CampaignConclusionType.Loss:
                            if (PresentationLayer.GetIsLossSceneShowing())
                            {
                                currentMusicType = MusicType.Loss1;
                            }
                            else
                                currentMusicType = MusicType.EndOfGame;
                            break;
                        default:
                            currentMusicType = MusicType.EndOfGame;
                            break;
                    }
                    if (currentMusicType != MusicType.None)
                    {
                        // A type with no tracks sets the current data to null, which makes the
                        // player stop further down.
                        if (MusicTypeData.Lookup[(int)currentMusicType].GetHasAnyTracks())
                            MusicTypeData.currentMusicTypeData = MusicTypeData.Lookup[(int)currentMusicType];
                        else
                            MusicTypeData.currentMusicTypeData = null;
                    }
                }

                if (MusicTypeData.currentMusicTypeData != null)
                {
                    // A change of type stops the current track first, so the new type starts from
                    // its own list.
                    if (ZenmevelMusicPlayer.Instance.lastMusicType != MusicTypeData.currentMusicTypeData.Type)
                        ZenmevelMusicPlayer.Instance.StopMusic();
                    // A new track is started when nothing is playing or the type has changed.
                    // Otherwise the current track keeps going.
                    if ((!ZenmevelMusicPlayer.Instance.GetIsMusicPlaying() || ZenmevelMusicPlayer.Instance.lastMusicType != MusicTypeData.currentMusicTypeData.Type) && MusicTypeData.currentMusicTypeData.Type != MusicType.None)
                    {
                        // When the working list is empty, the victory and loss types are not
                        // refilled here; they only record that their stage has played. Recording
                        // HasPlayedGameWin_Stage1 is what moves victory music on to the second
                        // stage on a later call. Every other type refills its list.
                        if (MusicTypeData.currentMusicTypeData.MusicListWorking.Count <= 0)
                        {
                            switch (MusicTypeData.currentMusicTypeData.Type)
                            {
                                case MusicType.Victory1:
                                    Engine_Universal.HasPlayedGameWin_Stage1 = true;
                                    break;
                                case MusicType.Victory2:
                                    Engine_Universal.HasPlayedGameWin_Stage2 = true;
                                    break;
                                case MusicType.Loss1:
                                    Engine_Universal.HasPlayedGameLoss_Stage1 = true;
                                    break;
                                default:
                                    // With the classic-tracks setting on, no filter string is
                                    // passed; otherwise the fixed filter string is passed to
                                    // FillWorkingList.
                                    MusicTypeData.currentMusicTypeData.FillWorkingList(GameSettings_AIW2.Current.GetBool(ZenmevelBoolSetting_AIW2.MusicPlayClassicTracks) ? null : "aiwc");
                                    break;
                            }
                        }

                        // Tracks are taken from the front and removed, so each entry plays at most
                        // once per fill. An empty list here, such as a finished victory or loss
                        // stage, starts nothing.
                        if (MusicTypeData.currentMusicTypeData.MusicListWorking.Count > 0)
                        {
                            MusicTrack track = MusicTypeData.currentMusicTypeData.MusicListWorking[0];
                            MusicTypeData.currentMusicTypeData.MusicListWorking.RemoveAt(0);
                            ZenmevelMusicPlayer.Instance.SetMusicTrack(track, MusicTypeData.currentMusicTypeData.Type);
                            ZenmevelMusicPlayer.Instance.PlayMusic();
                        }
                    }

                    if (!doNotPlayMusic)
                        ZenmevelMusicPlayer.Instance.ResumeMusicIfPaused();
                    else
                        ZenmevelMusicPlayer.Instance.PauseMusic();
                }
                else
                    ZenmevelMusicPlayer.Instance.StopMusic();
            }
        }
        /// <summary>
        /// Returns true only when DoActualSimStep reports that it ran the simulation. Before that,
        /// it refreshes per-cycle state, does the client connection check or the host inactivity
        /// check, and recomputes IsTestChamber. It returns false without stepping when the game is
        /// not running, when the work thread was busy at the start of the cycle, or when the
        /// play-time limit has passed.
        /// </summary>
        public bool ProcessSimStep(out bool stalledWaitingOnConnections)
        {
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.SimStep, "ProcessSimStep").StartRememberFrame();
            // The finally block closes the ProcessSimStep timing on every return path, including
            // the early ones.
            try
            {
                bool neededToRunSim = false;
                // Set before any return, as the out parameter requires. Only DoActualSimStep can
                // change it to true.
                stalledWaitingOnConnections = false;

                MainThreadContext.ClearRememberedDataForNewCycle();

                bool runawaySimForcedEnd = false;
                // Only the host enforces the play-time limit, and a limit of zero or less means no
                // limit. With a 30 minute limit and play started at 100 seconds, the limit passes
                // once the time since start exceeds 1900 seconds, because 100 must be less than
                // now minus 1800.
                if (!Engine_Universal.GetIsClientMode() && Engine_Universal.RunStatus == RunStatus.Running && GameSettings.Current.NumberOfMinutesToAllowPlay > 0)
                {
                    if (World.Instance.StartedPlayingAt < ZenmevelTime.TimeSinceStartF - GameSettings.Current.NumberOfMinutesToAllowPlay * 60)
                    {
                        runawaySimForcedEnd = true;
                    }
                }

                //do network stuff                
                if (Engine_Universal.GetIsClientMode())
                {
                    if (Engine_AIW2.Network != null)
                        Engine_AIW2.Network.ConnectionCheckFromClient();
                    else
                        ZenmevelDebugging.ZenmevelDebugLog("Could not do ConnectionCheckFromClient for network, the game network interface was null.", Verbosity.DoNotShow);
                }

                //see if any players have not submitted turns for a very long time
                if (!Engine_Universal.GetIsClientMode() && !Engine_Universal.InUnitTestMode)
                {
                    // Only connected players whose username differs from the local profile's
                    // display name are checked. The check method handles any disconnect itself.
                    for (int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++)
                    {
                        PlayerAccount player = World.Instance.AllPlayerAccounts[i];
                        if (!player.DoNotReferenceOnClient_IsConnected)
                            continue;
                        if (player.Username == PlayerProfile.Local.DisplayName)
                        {
                            continue;
                        }
                        if (player.ServerOnly_CheckForNeedToAutoDisconnectDueToInactivity())
                        {
                            //this is handled inside the above method
                            continue;
                        }
                    }
                }

                // Recomputed on every call, before the early returns, so it follows the current
                // setup's map type even when the step below is skipped.
                IsTestChamber = false;
                if (World_AIW2.Instance != null && World_AIW2.Instance.SetupStoredLongTerm != null && 
                    World_AIW2.Instance.SetupStoredLongTerm.MapType != null && World_AIW2.Instance.SetupStoredLongTerm.MapType.IsTestChamber)
                    IsTestChamber = true;

                // These three early returns skip the sim step, but the finally block still runs.
                if (Engine_Universal.RunStatus != RunStatus.Running)
                {
                    return false;
                }
                if (Engine_Universal.WorkThreadWasInUseAtBeginningOfThisCycle)
                {
                    return false;
                }
                if (runawaySimForcedEnd)
                {
                    return false;
                }
                // Tracks the index of the viewed planet while in the main view, and resets it to
                // -1 in any other view.
                if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                {
                    Planet currentPlanet = Instance.NonSim_GetPlanetBeingCurrentlyViewed();
                    if (LastViewedPlanetIndex != currentPlanet.PlanetIndex)
                    {
                        LastViewedPlanetIndex = currentPlanet.PlanetIndex;
                    }
                }
                else
                    LastViewedPlanetIndex = -1;

                Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.SimStep, "ProcessSimStep_DoActualSimStep").StartRememberFrame();
                // Both values are passed by reference, so the planner can report a stall on
                // connections and whether it ran the simulation.
                SimPlanner.Instance.DoActualSimStep(ref stalledWaitingOnConnections, ref neededToRunSim);
                Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.SimStep, "ProcessSimStep_DoActualSimStep").FinishRemembering();

                if (neededToRunSim)
                    return true;

                return false;
            }
            finally
            {
                Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.SimStep, "ProcessSimStep").FinishRemembering();
            }
        }

        /// <summary>
        /// Updates the viewed galaxy, then each of its planets in list order. Any exception is
        /// logged instead of thrown, and the timing finish placed after the catch still runs.
        /// </summary>
        public void UpdateAllVisuals()
        {
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "Engine_UpdateAllVisuals").StartRememberFrame();
            try
            {
                bool isGalaxyViewOn = Instance.CurrentGameViewMode == GameViewMode.GalaxyMapView;
                Galaxy currentGalaxy = Instance.NonSim_GetGalaxyBeingCurrentlyViewed();
                Planet planet = Instance.NonSim_GetPlanetBeingCurrentlyViewed();
                currentGalaxy.UpdateVisuals();
                for (int i = 0; i < currentGalaxy.Planets.Count; i++)
                {
                    Planet loopPlanet = currentGalaxy.Planets[i];
                    // Each planet is told whether it is the one being viewed, its own index and
                    // whether the galaxy map view is active.
                    loopPlanet.UpdateAllVisualObjects(loopPlanet == planet, loopPlanet.PlanetIndex, isGalaxyViewOn);
                }
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error during UpdateAllVisuals: " + e, Verbosity.ShowAsError);
            }
            Engine_Universal.NewTimingsBeingBuilt.GetOrAddTiming(FramePartTimings.TimingType.WholeStep, "Engine_UpdateAllVisuals").FinishRemembering();
        }

        /// <summary>
        /// Changes the view mode and notifies the presentation layer with the old and new modes.
        /// Entering the galaxy view populates the galaxy map if needed, and centres it on the
        /// viewed planet once per game.
        /// </summary>
        public void SetCurrentGameViewMode(GameViewMode NewMode)
        {
            // Before the world has ever been unpaused, a request for the main view is turned into
            // the galaxy view.
            if (!World_AIW2.Instance.HasEverBeenUnpaused && NewMode == GameViewMode.MainGameView)
                NewMode = GameViewMode.GalaxyMapView;

            // Setting the same mode again does nothing, so the presentation layer is not notified
            // and the visual frame counter is not reset.
            if (CurrentGameViewMode == NewMode)
                return;
            GameViewMode oldViewMode = CurrentGameViewMode;
            CurrentGameViewMode = NewMode;
            PresentationLayer.OnGameViewModeChange(oldViewMode, CurrentGameViewMode);
            // The visual-only frame counter restarts at zero on every actual mode change.
            Instance.CurrentSimFrameVisualOnly = 0;
            if (NewMode == GameViewMode.GalaxyMapView)
            {
                Planet playerPlanet = Instance.NonSim_GetPlanetBeingCurrentlyViewed();
                if (playerPlanet != null)
                {
                    playerPlanet.ParentGalaxy.PopulateEntireGalaxyMapIfNotAlreadyPopulated();
                    // The flag on the world limits centering to the first galaxy-view entry since
                    // the game started; later entries skip it.
                    if (!World_AIW2.Instance.HasCenteredOnPlanetWhenEnteringGalaxyViewSinceStartingGame)
                    {
                        World_AIW2.Instance.HasCenteredOnPlanetWhenEnteringGalaxyViewSinceStartingGame = true;
                        Instance.PresentationLayer.CenterGalaxyViewOnPlanet(playerPlanet, true);
                    }
                }
            }
        }
        public void OnPreQuit()
        {
            Instance.PresentationLayer.OnPreQuit();
        }

        /// <summary>
        /// Runs the given method on a thread pool thread, one run at a time; a second call while
        /// the flag is set logs an error and returns. The flag is set before queueing, so a call in
        /// the same frame is already rejected. The worker clears the flag whether the method
        /// returns or throws.
        /// </summary>
        public void StartWorkThread(ThreadStart methodToRun)
        {
            if (Engine_Universal.WorkThreadIsRunning)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Warning! Tried to start work thread when it was already running", Verbosity.ShowAsError);
                return;
            }
            Engine_Universal.WorkThreadWasInUseAtBeginningOfThisCycle = false;
            // The progress array is allocated once, with one slot per progress type, and reused by
            // later runs.
            if (Engine_Universal.WorkThreadProgress == null)
                Engine_Universal.WorkThreadProgress = new int[(int)WorkThreadProgressType.DoNotUse_NumberOfFlags];
            // Every slot is reset to -1 before the new run, so progress left over from a previous
            // run is not read as current.
            for (WorkThreadProgressType progressType = WorkThreadProgressType.None; progressType < WorkThreadProgressType.DoNotUse_NumberOfFlags; progressType++)
                Engine_Universal.WorkThreadProgress[(int)progressType] = -1;
            Engine_Universal.WorkThreadIsRunning = true;
            ThreadPool.QueueUserWorkItem(delegate (object i)
            {
                try
                {                    
                    // Recorded before methodToRun starts, so it is in place for the whole run.
                    Engine_Universal.OnlyForCheckingContext_WorkThreadID = Thread.CurrentThread.ManagedThreadId;

                    methodToRun();
                    Engine_Universal.WorkThreadIsRunning = false;
                }
                catch (Exception e)
                {
                    // The exception is not rethrown. The running flag is cleared first, so a new
                    // work thread can be started afterwards.
                    Engine_Universal.WorkThreadIsRunning = false;
                    ZenmevelDebugging.LogException(e, "WorkThread failed with exception:");
                }
            }
            );
        }

        /// <summary>
        /// The order matters. The old game is cleared first, forced setup rules go on after the
        /// player's last setup is copied into the lobby (so they win there) but before it is copied
        /// into the stored setup, the seed is fixed before MapRandomSeed reads it, and the local
        /// account exists before GenerateMap runs.
        /// </summary>
        public void InnerDoStartNewWorldOKLogic(ScenarioData Scenario, Tutorial TutorialOrNull, bool WeAreStartingTheLobby)
        {            
            // Runs first; everything below writes into the world after this clear.
            Engine_Universal.ClearAllTraceOfExistingGame();
            // Each new world gets a fresh GUID string as its identifier.
            World.Instance.UniqueGameIdentifier = Guid.NewGuid().ToString();

            World_AIW2.Instance.TutorialOrNull = TutorialOrNull;

            // In the lobby, the last setup from settings becomes the lobby's working setup before
            // the forced rules below are applied.
            if (WeAreStartingTheLobby)
                GameSettings_AIW2.Current.LastSetup.CopyTo(World_AIW2.Instance.SetupWorkingForLobbyOnly);
            Scenario.ApplyForcedSetupRules();
            if (TutorialOrNull != null)
                TutorialOrNull.ApplyForcedSetupRules();
            
            if (WeAreStartingTheLobby)
            {
                // A seed of zero or less counts as unset and is replaced by a new random positive
                // value. The resulting seed becomes the map seed. Outside the lobby, the same
                // happens on the stored setup.
                if (World_AIW2.Instance.SetupWorkingForLobbyOnly.Seed <= 0)
                    World_AIW2.Instance.SetupWorkingForLobbyOnly.Seed = Engine_Universal.PermanentQualityRandom.Next(1, 1073741823);
                World_AIW2.Instance.SetupWorkingForLobbyOnly.Scenario = Scenario;
                World.Instance.MapRandomSeed = World_AIW2.Instance.SetupWorkingForLobbyOnly.Seed;
                
                World_AIW2.Instance.SetupWorkingForLobbyOnly.SetUpDefaultFactionConfigurations(false);
            }
            else
            {
                // The last setup is copied into the stored setup only when neither the scenario
                // nor the tutorial, if there is one, opts out of settings serialization.
                if (!Scenario.DoNotSerializeSetupToOrFromSettings && (TutorialOrNull == null || !TutorialOrNull.DoNotSerializeSetupToOrFromSettings))
                    GameSettings_AIW2.Current.LastSetup.CopyTo(World_AIW2.Instance.SetupStoredLongTerm);
                if (World_AIW2.Instance.SetupStoredLongTerm.Seed <= 0)
                    World_AIW2.Instance.SetupStoredLongTerm.Seed = Engine_Universal.PermanentQualityRandom.Next(1, 1073741823);
                World_AIW2.Instance.SetupStoredLongTerm.Scenario = Scenario;
                World.Instance.MapRandomSeed = World_AIW2.Instance.SetupStoredLongTerm.Seed;
            }

            // The Ironman flag comes from the last setting. The settings are then saved to disk
            // before the expansions and the save name are set.
            World.Instance.IsIronman = GameSettings.Current.LastIronman;

            GameSettings.SaveToDisk();

            // The enabled expansion list is rebuilt from scratch, holding each installed expansion
            // in table order.
            World.Instance.EnabledExpansions.Clear();
            for (int i = 0; i < ExpansionTable.Instance.Rows.Count; i++)
            {
                Expansion expansion = ExpansionTable.Instance.Rows[i];
                if (expansion.IsInstalled)
                    World.Instance.EnabledExpansions.Add(expansion);
            }
            // Finds the first unused Ironman name by trying Ironman_1, Ironman_2 and so on until
            // no main save file with that name exists in the save folder. If Ironman_1 and
            // Ironman_2 exist, the name is Ironman_3. Any exception ends the search and leaves the
            // name as it was.
            if (World.Instance.IsIronman)
            {
                try
                {
                    String dir = Engine_Universal.CurrentPlayerDataDirectory + "Save/";
                    // A campaign's saves are in its own folder under Save/.
                    if (World.Instance.CampaignName.Length > 0)
                        dir += World.Instance.CampaignName + "/";
                    String start = "Ironman_";
                    int i = 1;
                    while (true)
                    {
                        String name = start + i;
                        String fullPath = dir + name + Engine_Universal.SaveMainExtension;
                        if (!File.Exists(fullPath))
                        {
                            World.Instance.AutosaveIronmanName = name;
                            break;
                        }
                        i++;
                    }
                }
                catch { }
            }

            // The run status is set to running before the local account is made and the map is
            // generated.
            Engine_Universal.SetRunStatus(RunStatus.Running);

            PlayerAccount account = null;
            // Unit tests use a fixed account name instead of the profile's display name.
            if (Engine_Universal.InUnitTestMode)
                account = PlayerAccount.CreateBrandNew("UnitTest");
            else
                account = PlayerAccount.CreateBrandNew(PlayerProfile.Local.DisplayName);
            PlayerAccount.SetLocalPlayerAccount(account);

            // In the lobby, factions are added for player accounts, and then the stored setup
            // becomes a copy of the lobby setup, just before GenerateMap runs.
            if (WeAreStartingTheLobby)
            {
                World_AIW2.Instance.SetupWorkingForLobbyOnly.SetUpAnyMissingFactionsForPlayerAccounts();
                World_AIW2.Instance.SetupStoredLongTerm = World_AIW2.Instance.SetupWorkingForLobbyOnly.CreateCopy();
            }
            World_AIW2.Instance.GenerateMap(TutorialOrNull);            

            // Outside the lobby, a scenario that skips setup, or a test chamber, goes straight to
            // the main view; everything else opens the galaxy view. SetCurrentGameViewMode still
            // swaps the main view for the galaxy view while the world has never been unpaused.
            if (!WeAreStartingTheLobby && (World_AIW2.Instance.SetupStoredLongTerm.Scenario.Implementation.GetShouldSkipGameSetup() || Instance.IsTestChamber))
                Instance.SetCurrentGameViewMode(GameViewMode.MainGameView);
            else
                Instance.SetCurrentGameViewMode(GameViewMode.GalaxyMapView);

            ZenmevelDebugging.ZenmevelDebugLogSingleLine("World Created, Launching Server", Verbosity.DoNotShow);
        }

        /// <summary>
        /// Collects map generation errors, so they can be shown together in one popup at the end of
        /// WorkThreadOnly_StartNewGame.
        /// </summary>
        public readonly List<String> ErrorsDuringCurrentMapGen = new List<string>();
        /// <summary>
        /// Errors reported after the work thread has marked map generation complete are logged at
        /// once. Earlier errors are kept for the end-of-generation popup.
        /// </summary>
        public void LogErrorDuringCurrentMapGen(String Error)
        {
            if (Engine_Universal.WorkThreadStatedMapGenIsComplete)
            {
                ZenmevelDebugging.ZenmevelDebugLog(Error, Verbosity.ShowAsError);
            }
            else
                ErrorsDuringCurrentMapGen.Add(Error);
        }
        /// <summary>
        /// Runs on the work thread. Generation errors are caught and collected. Afterwards it
        /// records the play start time outside setup, shows any collected errors in one popup, and
        /// finishes with HandleLocalWorldStart even when errors were collected.
        /// </summary>
        public void WorkThreadOnly_StartNewGame()
        {
            // Read before generation runs, so the branch below follows the phase as it was at the
            // start.
            bool InSetupPhase = World_AIW2.Instance.InSetupPhase;
            try
            {
                Mapgen.WorkThreadOnly_GenerateNewGame();
            }
            catch (Exception e)
            {
                Instance.LogErrorDuringCurrentMapGen("WorkThreadOnly_StartNewGame: " + e);
            }
            // Outside the setup phase, the play start time is set here; the play-time limit in
            // ProcessSimStep measures from this value.
            if (!InSetupPhase)
            {
                World.Instance.StartedPlayingAt = ZenmevelTime.TimeSinceStartF;
                Engine_Universal.CheckForStartOrStopServerListening();
            }
            else
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(World_AIW2.Instance.SetupStoredLongTerm.ShouldSeedDetailsYet ? "Generate FULL Map Complete" : "Generate Partial Map Complete", Verbosity.DoNotShow);

            // The errors are joined with a blank line between each one.
            if (Instance.ErrorsDuringCurrentMapGen.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < Instance.ErrorsDuringCurrentMapGen.Count; i++)
                {
                    sb.Append(Instance.ErrorsDuringCurrentMapGen[i]).Append("\n\n");
                }
                String errorText = sb.ToString();
                ModalPopupData.CreateAndLogOKStyle(true, null, "Errors During Map Generation!", errorText, "OK");
                ZenmevelDebugging.ZenmevelDebugLogSingleLine(errorText, Verbosity.DoNotShow);

                // After errors, both setups are marked as not ready to seed details, and the list
                // is emptied for the next generation.
                World_AIW2.Instance.SetupStoredLongTerm.ShouldSeedDetailsYet = false;
                World_AIW2.Instance.SetupWorkingForLobbyOnly.ShouldSeedDetailsYet = false;
                Instance.ErrorsDuringCurrentMapGen.Clear();
            }

            World.Instance.HandleLocalWorldStart();
        }
        
        /// <summary>
        /// Turns a count into a whole percent, rounded down. Progress 3 of 8 gives 300 / 8.0 =
        /// 37.5, stored as 37. A maximum of zero or less gives 0.
        /// </summary>
        public void WorkThreadOnly_SetProgressBasic(int tempProgress, int tempMax, WorkThreadProgressType progressType)
        {
            int messageProgress = 0;
            if (tempMax > 0)
                messageProgress = Mathf.FloorToInt((tempProgress * 100) / (float)tempMax);
            WorkThreadOnly_SetProgress(progressType, messageProgress);
        }
        /// <summary>
        /// Stores a progress value into the shared progress array that StartWorkThread prepared.
        /// </summary>
        public void WorkThreadOnly_SetProgress(WorkThreadProgressType progressType, int progress)
        {
            // Each progress report checks for main-thread shutdown and aborts the calling thread
            // if it has happened. Progress reports are therefore the points where generation can
            // be stopped.
            if (Engine_Universal.WorkThreadSignalThatMainThreadHasShutDown)
                Thread.CurrentThread.Abort();
            // None is never stored.
            if (progressType == WorkThreadProgressType.None)
                return;
            Engine_Universal.WorkThreadProgress[(int)progressType] = progress;

            // In developer mode only, this remembers the last type to reach 100. A type is
            // recorded once, until a different type reaches 100.
            if (progress >= 100 && Engine_Universal.IsDeveloperMode)
            {
                if (lastProgressTypeAnnouncedAsDone != progressType)
                {
                    lastProgressTypeAnnouncedAsDone = progressType;
                }
            }
        }

        /// <summary>
        /// Adds the player's connection index to the waiting list once. The local player and
        /// indices already present are skipped.
        /// </summary>
        public void OnPlayerJoined(PlayerAccount player)
        {
            if (player == PlayerAccount.Local || World_AIW2.Instance.OnServer_WaitingOnConnectionIndices.ContainsValueType(player.CurrentConnectionIndex))
                return;
            World_AIW2.Instance.OnServer_WaitingOnConnectionIndices.Add(player.CurrentConnectionIndex);
        }
        /// <summary>
        /// The index is removed only during the setup phase; after setup, ready notices leave the
        /// list unchanged.
        /// </summary>
        public void OnPlayerHasReceivedWorldAndIsReadyToRock(PlayerAccount player)
        {
            if (World_AIW2.Instance.InSetupPhase)
            {
                if (World_AIW2.Instance.OnServer_WaitingOnConnectionIndices.Contains(player.CurrentConnectionIndex))
                    World_AIW2.Instance.OnServer_WaitingOnConnectionIndices.Remove(player.CurrentConnectionIndex);
            }
        }

        /// <summary>
        /// True only when there is a local account, the view is the main game view, and that
        /// account is viewing this planet.
        /// </summary>
        public bool NonSim_GetIsPlanetInViewport(Planet planet)
        {
            if (PlayerAccount.Local == null)
                return false;
            if (Instance.CurrentGameViewMode != GameViewMode.MainGameView)
                return false;
            if (PlayerAccount_AIW2.Local.ViewingPlanetIndex != planet.PlanetIndex)
                return false;
            return true;
        }
        /// <summary>
        /// Both overloads compare against the local account's viewed planet index. No local
        /// account, or a null planet, gives false.
        /// </summary>
        public bool NonSim_GetIsThisPlanetBeingViewedLocally(Planet AmIAtThisPlanetRightNow)
        {
            if (PlayerAccount.Local == null || AmIAtThisPlanetRightNow == null)
                return false;
            return PlayerAccount_AIW2.Local.ViewingPlanetIndex == AmIAtThisPlanetRightNow.PlanetIndex;
        }
        public bool NonSim_GetIsThisPlanetBeingViewedLocally(int AmIAtThisPlanetIndexRightNow)
        {
            if (PlayerAccount.Local == null)
                return false;
            return PlayerAccount_AIW2.Local.ViewingPlanetIndex == AmIAtThisPlanetIndexRightNow;
        }

        /// <summary>
        /// Returns null when there is no local account; otherwise it looks up the viewed index on
        /// the world.
        /// </summary>
        public Planet NonSim_GetPlanetBeingCurrentlyViewed()
        {
            if (PlayerAccount.Local == null)
                return null;
            return World_AIW2.Instance.GetPlanetByIndex(PlayerAccount_AIW2.Local.ViewingPlanetIndex);
        }

        public int NonSim_GetPlanetIndexBeingCurrentlyViewed()
        {
            if (PlayerAccount.Local == null)
                return -1;
            return PlayerAccount_AIW2.Local.ViewingPlanetIndex;
        }

        /// <summary>
        /// Only the first galaxy is returned. The result is null when there is no local account or
        /// no galaxy.
        /// </summary>
        public Galaxy NonSim_GetGalaxyBeingCurrentlyViewed()
        {
            if (PlayerAccount.Local == null)
                return null;
            if (World_AIW2.Instance.Galaxies.Count <= 0)
                return null;
            return World_AIW2.Instance.GetGalaxyByIndex(0);
        }

        /// <summary>
        /// True when at least one live selected squad falls within the scope. Dead or removed
        /// squads met on the way are removed from the selection list.
        /// </summary>
        public bool GetHasSelection(SelectionCommandScope Scope)
        {
            if (World_AIW2.Instance.LocalPlayerSelectedSquads.Count <= 0)
                return false;

            int currentIndex = NonSim_GetPlanetIndexBeingCurrentlyViewed();
            bool hasLimitToCurrentPlanet = false;
            bool hasLimitToOtherPlanets = false;
            // OnlyOtherPlanets excludes the viewed planet, CurrentPlanet keeps only the viewed
            // planet, and CurrentPlanet_UnlessViewingGalaxy keeps only it while in the main view.
            // Any other scope applies no planet limit.
            switch (Scope)
            {
                case SelectionCommandScope.OnlyOtherPlanets:
                    hasLimitToOtherPlanets = true;
                    break;
                case SelectionCommandScope.CurrentPlanet:
                    hasLimitToCurrentPlanet = true;
                    break;
                case SelectionCommandScope.CurrentPlanet_UnlessViewingGalaxy:
                    if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                        hasLimitToCurrentPlanet = true;
                    break;
            }

            GameEntity_Squad squad;
            //NOTE: this next 3 lines are how you protect yourself against infinite loops.  set this to a high enough number to 
            //encompass all entities in all situations!
            int runawayLoopBuster = 100000;
            // The walk is capped at 100000 steps; if the cap is hit, it logs and the method
            // returns false.
            int selectionIndex = 0;
            while (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
            {
                if (runawayLoopBuster-- <= 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("BUG: GetHasSelection runaway loop!", Verbosity.ShowAsError);
                    break;
                }
                squad = World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].GetSquad();
                // Removing with a post-decrement, then incrementing at the loop end, keeps the
                // index on the same slot, so the squad that shifted down is checked next. For a
                // list of a removed squad followed by a live one, index 0 removes the first, drops
                // to -1, returns to 0 and finds the live squad there.
                if (squad == null || squad.ToBeRemovedAtEndOfThisFrame || squad.HasBeenRemovedFromSim)
                {
                    World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex--);
                }
                else
                {
                    bool isOutOfScope = false;
                    if (hasLimitToCurrentPlanet && squad.Planet.PlanetIndex != currentIndex)
                        isOutOfScope = true;
                    if (hasLimitToOtherPlanets && squad.Planet.PlanetIndex == currentIndex)
                        isOutOfScope = true;
                    if (!isOutOfScope)
                        return true;
                }
                selectionIndex++;
            }

            return false;
        }

        /// <summary>
        /// Works like GetHasSelection, but the squad must also carry the given rollup. None applies
        /// no rollup filter.
        /// </summary>
        public bool GetSelectionContains(SelectionCommandScope Scope, EntityRollupType Rollup)
        {
            if (World_AIW2.Instance.LocalPlayerSelectedSquads.Count <= 0)
                return false;

            int currentIndex = NonSim_GetPlanetIndexBeingCurrentlyViewed();
            bool hasLimitToCurrentPlanet = false;
            bool hasLimitToOtherPlanets = false;
            switch (Scope)
            {
                case SelectionCommandScope.OnlyOtherPlanets:
                    hasLimitToOtherPlanets = true;
                    break;
                case SelectionCommandScope.CurrentPlanet:
                    hasLimitToCurrentPlanet = true;
                    break;
                case SelectionCommandScope.CurrentPlanet_UnlessViewingGalaxy:
                    if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                        hasLimitToCurrentPlanet = true;
                    break;
            }

            GameEntity_Squad squad;
            //NOTE: this next 3 lines are how you protect yourself against infinite loops.  set this to a high enough number to 
            //encompass all entities in all situations!
            int runawayLoopBuster = 100000;
            int selectionIndex = 0;
            while (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
            {
                if (runawayLoopBuster-- <= 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("BUG: GetSelectionContains runaway loop!", Verbosity.ShowAsError);
                    break;
                }
                squad = World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].GetSquad();
                if (squad == null || squad.ToBeRemovedAtEndOfThisFrame || squad.HasBeenRemovedFromSim)
                {
                    World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex--);
                }
                else
                {
                    bool isOutOfScope = false;
                    if (hasLimitToCurrentPlanet && squad.Planet.PlanetIndex != currentIndex)
                        isOutOfScope = true;
                    if (hasLimitToOtherPlanets && squad.Planet.PlanetIndex == currentIndex)
                        isOutOfScope = true;
                    if (Rollup != EntityRollupType.None && !squad.TypeData.RollupLookup[Rollup])
                        isOutOfScope = true;
                    if (!isOutOfScope)
                        return true;
                }
                selectionIndex++;
            }

            return false;
        }

        /// <summary>
        /// Works like the rollup overload, but filters by special type instead. None applies no
        /// type filter.
        /// </summary>
        public bool GetSelectionContains(SelectionCommandScope Scope, SpecialEntityType SpecialType)
        {
            if (World_AIW2.Instance.LocalPlayerSelectedSquads.Count <= 0)
                return false;

            int currentIndex = NonSim_GetPlanetIndexBeingCurrentlyViewed();
            bool hasLimitToCurrentPlanet = false;
            bool hasLimitToOtherPlanets = false;
            switch (Scope)
            {
                case SelectionCommandScope.OnlyOtherPlanets:
                    hasLimitToOtherPlanets = true;
                    break;
                case SelectionCommandScope.CurrentPlanet:
                    hasLimitToCurrentPlanet = true;
                    break;
                case SelectionCommandScope.CurrentPlanet_UnlessViewingGalaxy:
                    if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                        hasLimitToCurrentPlanet = true;
                    break;
            }

            GameEntity_Squad squad;
            //NOTE: this next 3 lines are how you protect yourself against infinite loops.  set this to a high enough number to 
            //encompass all entities in all situations!
            int runawayLoopBuster = 100000;
            int selectionIndex = 0;
            while (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
            {
                if (runawayLoopBuster-- <= 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("BUG: GetSelectionContains SpecialType runaway loop!", Verbosity.ShowAsError);
                    break;
                }
                squad = World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].GetSquad();
                if (squad == null || squad.ToBeRemovedAtEndOfThisFrame || squad.HasBeenRemovedFromSim)
                {
                    World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex--);
                }
                else
                {
                    bool isOutOfScope = false;
                    if (hasLimitToCurrentPlanet && squad.Planet.PlanetIndex != currentIndex)
                        isOutOfScope = true;
                    if (hasLimitToOtherPlanets && squad.Planet.PlanetIndex == currentIndex)
                        isOutOfScope = true;
                    if (SpecialType != SpecialEntityType.None && squad.TypeData.SpecialType != SpecialType)
                        isOutOfScope = true;
                    if (!isOutOfScope)
                        return true;
                }
                selectionIndex++;
            }

            return false;
        }
        /// <summary>
        /// True when some in-scope squad is not of the given special type. With None, any in-scope
        /// squad counts.
        /// </summary>
        public bool GetSelectionContainsNon(SelectionCommandScope Scope, SpecialEntityType SpecialType)
        {
            if (World_AIW2.Instance.LocalPlayerSelectedSquads.Count <= 0)
                return false;

            int currentIndex = NonSim_GetPlanetIndexBeingCurrentlyViewed();
            bool hasLimitToCurrentPlanet = false;
            bool hasLimitToOtherPlanets = false;
            switch (Scope)
            {
                case SelectionCommandScope.OnlyOtherPlanets:
                    hasLimitToOtherPlanets = true;
                    break;
                case SelectionCommandScope.CurrentPlanet:
                    hasLimitToCurrentPlanet = true;
                    break;
                case SelectionCommandScope.CurrentPlanet_UnlessViewingGalaxy:
                    if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                        hasLimitToCurrentPlanet = true;
                    break;
            }

            GameEntity_Squad squad;
            //NOTE: this next 3 lines are how you protect yourself against infinite loops.  set this to a high enough number to 
            //encompass all entities in all situations!
            int runawayLoopBuster = 100000;
            int selectionIndex = 0;
            while (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
            {
                if (runawayLoopBuster-- <= 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("BUG: GetSelectionContainsNon runaway loop!", Verbosity.ShowAsError);
                    break;
                }
                squad = World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].GetSquad();
                if (squad == null || squad.ToBeRemovedAtEndOfThisFrame || squad.HasBeenRemovedFromSim)
                {
                    World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex--);
                }
                else
                {
                    bool isOutOfScope = false;
                    if (hasLimitToCurrentPlanet && squad.Planet.PlanetIndex != currentIndex)
                        isOutOfScope = true;
                    if (hasLimitToOtherPlanets && squad.Planet.PlanetIndex == currentIndex)
                        isOutOfScope = true;
                    if (SpecialType != SpecialEntityType.None && squad.TypeData.SpecialType == SpecialType)
                        isOutOfScope = true;
                    if (!isOutOfScope)
                        return true;
                }
                selectionIndex++;
            }

            return false;
        }

        /// <summary>
        /// Calls the processor on each live, in-scope selected squad in list order, pruning dead
        /// ones on the way. Continue moves on, Break stops at once, and
        /// Break_And_Remove_As_Unbuildable_Selection unselects that squad and keeps going. An empty
        /// selection returns before the scope is worked out.
        /// </summary>
        public void DoForSelected(SelectionCommandScope Scope, GameEntity_Squad.ProcessorDelegate Processor)
        {
            if (World_AIW2.Instance.LocalPlayerSelectedSquads.Count <= 0)
                return;

            int currentIndex = NonSim_GetPlanetIndexBeingCurrentlyViewed();
            bool hasLimitToCurrentPlanet = false;
            bool hasLimitToOtherPlanets = false;
            switch (Scope)
            {
                case SelectionCommandScope.OnlyOtherPlanets:
                    hasLimitToOtherPlanets = true;
                    break;
                case SelectionCommandScope.CurrentPlanet:
                    hasLimitToCurrentPlanet = true;
                    break;
                case SelectionCommandScope.CurrentPlanet_UnlessViewingGalaxy:
                    if (Instance.CurrentGameViewMode == GameViewMode.MainGameView)
                        hasLimitToCurrentPlanet = true;
                    break;
            }

            GameEntity_Squad squad;
            //NOTE: this next 3 lines are how you protect yourself against infinite loops.  set this to a high enough number to 
            //encompass all entities in all situations!
            int runawayLoopBuster = 100000;
            int selectionIndex = 0;
            while (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
            {
                if (runawayLoopBuster-- <= 0)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("BUG: DoForSelected runaway loop!", Verbosity.ShowAsError);
                    break;
                }
                squad = World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].GetSquad();
                if (squad == null || squad.ToBeRemovedAtEndOfThisFrame || squad.HasBeenRemovedFromSim)
                {
                    World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex--);
                }
                else
                {
                    bool isOutOfScope = false;
                    if (hasLimitToCurrentPlanet && squad.Planet.PlanetIndex != currentIndex)
                        isOutOfScope = true;
                    if (hasLimitToOtherPlanets && squad.Planet.PlanetIndex == currentIndex)
                        isOutOfScope = true;
                    if (!isOutOfScope)
                    {
                        switch (Processor(squad))
                        {
                            case DelReturn.Continue:
                                //ok
                                break;
                            case DelReturn.Break:
                                //we are done
                                return;
                            // ForceUnselect is called first. The entry at the current slot is
                            // removed only if it still has this squad's key. If the unselect
                            // already took it out, the slot holds the next squad and nothing more
                            // is removed. Either way the index steps back, so that slot is visited
                            // again; when the slot is past the end, the loop simply ends.
                            case DelReturn.Break_And_Remove_As_Unbuildable_Selection:
                                //deselect this one and keep going
                                squad.ForceUnselect(false);
                                if (selectionIndex < World_AIW2.Instance.LocalPlayerSelectedSquads.Count)
                                {
                                    if (World_AIW2.Instance.LocalPlayerSelectedSquads[selectionIndex].PrimaryKeyID == squad.PrimaryKeyID)
                                        World_AIW2.Instance.LocalPlayerSelectedSquads.RemoveAt(selectionIndex);
                                    selectionIndex--;
                                }
                                break;
                        }
                    }
                }
                selectionIndex++;
            }
        }

        /// <summary>
        /// Squads in scope are removed by returning the remove result for each one. Then the local
        /// faction's fleets, of any status, all lose their selected flag, whatever the scope.
        /// </summary>
        public void ClearSelection(SelectionCommandScope Scope, bool ClearSquads, bool ClearFleets)
        {
            if (ClearSquads)
            {
                DoForSelected(Scope, delegate (GameEntity_Squad entity)
                {
                    return DelReturn.Break_And_Remove_As_Unbuildable_Selection;
                });
            }
            Faction playerFaction = World_AIW2.Instance.GetLocalPlayerFaction();
            World_AIW2.Instance.DoForFleets(playerFaction, FleetStatus.AnyStatus, delegate (Fleet fleet)
            {
                fleet.IsConsideredSelected_NonSim = false;
                return DelReturn.Continue;
            });
        }

        /// <summary>
        /// Keeps selected squads and fleets that belong to the given keybind group or are the given
        /// fleet, and clears the rest. The group index is compared only when it is above zero.
        /// </summary>
        public void ClearSelectionIfDoesNotMatch(SelectionCommandScope Scope, int FleetGroupIndexOrNegative, Fleet SpecificFleet)
        {
            this.DoForSelected(Scope, delegate (GameEntity_Squad entity)
            {
                if (FleetGroupIndexOrNegative > 0 && entity.FleetMembership.Fleet.TiedToKeybindIndexOneIndexed == FleetGroupIndexOrNegative)
                    return DelReturn.Continue;
                if (entity.FleetMembership.Fleet == SpecificFleet)
                    return DelReturn.Continue;
                return DelReturn.Break_And_Remove_As_Unbuildable_Selection;
            });
            // Fleet flags follow the same two tests as the squads above.
            Faction playerFaction = World_AIW2.Instance.GetLocalPlayerFaction();
            World_AIW2.Instance.DoForFleets(playerFaction, FleetStatus.AnyStatus, delegate (Fleet fleet)
            {
                if (FleetGroupIndexOrNegative > 0 && fleet.TiedToKeybindIndexOneIndexed == FleetGroupIndexOrNegative)
                    return DelReturn.Continue;
                if (fleet == SpecificFleet)
                    return DelReturn.Continue;
                fleet.IsConsideredSelected_NonSim = false;
                return DelReturn.Continue;
            });
        }

        public void RegisterThatNextMouseUpShouldBeIgnored()
        {
            PresentationLayer.RegisterThatNextMouseUpShouldBeIgnored();
        }

        /// <summary>
        /// Fixed centre used for the grav well distance check.
        /// </summary>
        public readonly ZenmevelPoint CombatCenter = ZenmevelPoint.Create(200000, 200000);

        /// <summary>
        /// A point counts as inside when its distance from CombatCenter is under the grav well
        /// radius constant. A point exactly at the radius counts as outside.
        /// </summary>
        public bool GetIsPointOutsideGravWell_SlowButCorrect(ZenmevelPoint Point)
        {
            if (Mat.DistanceBetweenPointsSIMD(CombatCenter, Point) < ExternalConstants.Instance.DistanceScale_GravwellRadius)
                return false;
            return true;
        }
        /// <summary>
        /// Tries up to 100 random angles on a circle of the given radius around the point and
        /// returns the first result inside the grav well. If every try fails, the original point is
        /// returned unchanged, whether or not it is inside.
        /// </summary>
        public ZenmevelPoint GetRandomPointWithinCircleAndAlsoWithinGravWell(ZenmevelPoint OriginalPoint, int distance, RandomGenerator Random)
        {
            int attempts = 100;
            while (attempts > 0)
            {
                attempts--;

                AngleDegrees pointAngle = AngleDegrees.Create(Random.Next(1, 360)); //random angle for this point
                ZenmevelPoint randompoint = Mat.GetPointFromCircleCenter(OriginalPoint, distance, pointAngle);
                if (GetIsPointOutsideGravWell_SlowButCorrect(randompoint))
                    continue;
                return randompoint;
            }
            return OriginalPoint;
        }

        /// <summary>
        /// Same as the fixed-radius overload, but the distance is also drawn at random between the
        /// two bounds on each try.
        /// </summary>
        public ZenmevelPoint GetRandomPointWithinCircleAndAlsoWithinGravWell(ZenmevelPoint OriginalPoint, int MinDistance, int MaxDistance, RandomGenerator Random)
        {
            int attempts = 100;
            while (attempts > 0)
            {
                attempts--;

                AngleDegrees pointAngle = AngleDegrees.Create(Random.Next(1, 360)); //random angle for this point
                int distance = Random.Next(MinDistance, MaxDistance);
                ZenmevelPoint randompoint = Mat.GetPointFromCircleCenter(OriginalPoint, distance, pointAngle);
                if (GetIsPointOutsideGravWell_SlowButCorrect(randompoint))
                    continue;
                return randompoint;
            }
            return OriginalPoint;
        }

        public readonly ZenmevelPoint GalaxyMapOnly_GalaxyCenter = ZenmevelPoint.Create(0, 0);

        /// <summary>
        /// -1 means the view is not the main game view; set in ProcessSimStep.
        /// </summary>
        int LastViewedPlanetIndex = -1;
        /// <summary>
        /// Cleared at the start of every ProcessSimStep.
        /// </summary>
        public readonly ZenmevelSimContext MainThreadContext = new ZenmevelSimContext(true, "MainThread");
        /// <summary>
        /// Reset to zero by SetCurrentGameViewMode on every mode change.
        /// </summary>
        public int CurrentSimFrameVisualOnly = 0;

        /// <summary>
        /// Tears down in this order: the thread manager's world-clear logic if a manager exists,
        /// then the world reset, the engine clear and the world state clear, and finally the menu
        /// view and main-menu run status.
        /// </summary>
        public void QuitGameAndGoBackToMainMenu()
        {
            if (ZenmevelThreadManagerBase.BaseInstance != null)
                ZenmevelThreadManagerBase.BaseInstance.DoOnWorldClearLogic(false, false);
            World_AIW2.Instance.ResetForNewMapGeneration(null);
            Engine_Universal.ClearAllTraceOfExistingGame();
            World.ClearAllState();
            Instance.SetCurrentGameViewMode(GameViewMode.ModalMenu);
            Engine_Universal.SetRunStatus(RunStatus.OnMainMenu);
        }

        /// <summary>
        /// Rounds a value to a rounder number as long as the result stays within a tolerance
        /// percent of the original. It alternates units of 10, 50, 100, 500 and so on, each time
        /// rounding the previous result to the nearer multiple. It stops at the first unit that
        /// would go past the tolerance, that leaves the result unchanged, or that is larger than
        /// the result.
        /// </summary>
        public int RoundForEasyReading(int inputValue)
        {
            int tolerancePercent = ExternalConstants.Instance.Balance_RoundingPercentToleranceForEasyReading;
            int result = inputValue;
            int step = 10;
            bool useFiveTimesStep = false;
            for (int attempt = 0; attempt < 100; attempt++)
            {
                int unit = step;
                if (useFiveTimesStep)
                    unit *= 5;
                // Zero multiples means the unit is larger than the result. This also ends the loop
                // for inputs under 10 and for zero, before the percent line divides by the input.
                int multiples = result / unit;
                if (multiples == 0)
                    break;
                int roundedDown = multiples * unit;
                if (result == roundedDown)
                    break;
                int roundedUp = (multiples + 1) * unit;
                // Distances are measured from the original input, not from the last result. With a
                // tolerance of 5 and input 1234, unit 10 gives 1230; unit 50 gives 1250 (16 off, 1
                // percent); unit 100 gives 1200 (34 off, 2 percent). Unit 500 would give 1000 or
                // 1500, 18 percent off, so 1200 is returned.
                int distanceDown = Mat.Abs(roundedDown - inputValue);
                int distanceUp = Mat.Abs(roundedUp - inputValue);
                int smallestDistance = Math.Min(distanceDown, distanceUp);
                // Integer percent, truncated toward zero.
                int percentOff = smallestDistance * 100 / inputValue;
                if (percentOff > tolerancePercent)
                    break;
                // Ties round down. The unit then moves from 10 to 50, from 50 to 100, and so on.
                result = distanceDown <= distanceUp ? roundedDown : roundedUp;
                if (useFiveTimesStep)
                    step *= 10;
                useFiveTimesStep = !useFiveTimesStep;
            }
            return result;
        }

        public static bool TraceAtAll = false;

        /// <summary>
        /// Created once with the class; this is the single object reached through
        /// Engine_AIW2.Instance throughout.
        /// </summary>
        public static readonly Engine_AIW2 Instance = new Engine_AIW2();
        public bool QuitRequested = false;
        public bool InHideGimbalMode = false;
        public bool IsTestChamber = false;

        public bool Uniterm_ProcessAssemblyForCommandsAndConVars(Assembly assembly )
        {
            return FrontEnd.Uniterm_ProcessAssemblyForCommandsAndConVars(assembly);
        }

        /// <summary>
        /// Changed only by SetCurrentGameViewMode.
        /// </summary>
        public GameViewMode CurrentGameViewMode { get; private set; }


        Fleet.Membership placingEntityType;
        public Fleet.Membership PlacingEntityType
        {
            get
            {
                return placingEntityType;
            }
            set
            {
                placingEntityType = value;
            }
        }
        public readonly ZenmevelPoint ControllerSpot = ZenmevelPoint.Create(10000, 10000);
        public static ZenmevelTracingFlags TracingFlags;

        public FInt MaximumKnownSafeSingleAxisDistanceFromCenterOfGravWell;
        public FInt MinimumKnownUnsafeSingleAxisDistanceFromCenterOfGravWell;

        public readonly bool DebugDesyncs = false;

        /// <summary>
        /// Static, so the quarter-second selection timer is shared across all uses of the type.
        /// </summary>
        private static float NonSim_TimeSinceLastSelectionUpdate = 0;
        private const float NonSim_TimeBetweenSelectionUpdates = .25f;

        /// <summary>
        /// One entry is picked at random during each late load, for the planet stage label.
        /// </summary>
        string[] somethingAboutDistantPlanetsStringsToRandomlyChooseFrom = new String[]
        {
            "Scanning Distant Planets",
            "Reconstituting Distant Planets",
            "Dissolving Distant Planets",
            "Destroying Distant Planets",
            "Fondly Remembering Distant Planets",
            "Gazing At Distant Planets",
            "Milking Distant Planets",
            "Scouring Distant Planets",
            "Pillaging Distant Planets",
            "Cleaning Distant Planets",
            "Mopping Up Distant Planets",
            "Detecting Distant Planets",
            "Pinpointing Distant Planets",
            "Verifying Distant Planets",
            "Crawling Distant Planets",
            "Digitising Distant Planets",
            "Mapping Distant Planets",
            "Browsing Distant Planets",
            "Screening Distant Planets",
            "Rejecting Distant Planets",
            "Ejecting Distant Planets",
            "Combing Distant Planets",
            "Resizing Distant Planets",
            "Discovering Distant Planets",
            "Breaking Distant Planets",
            "Blowing Up Distant Planets",
        };

        /// <summary>
        /// One entry is picked at random during each late load, for the entity type stage label.
        /// </summary>
        string[] somethingAboutShipPartsStringsToRandomlyChooseFrom = new String[]
        {
            "Scrapping Extra Ship Parts",
            "Disassembling And Reassembling Ship Parts",
            "Fumbling With Ship Parts",
            "Ruining Perfectly Good Ship Parts",
            "Wearing Ship Parts On Head",
            "Breaking In New Ship Parts",
            "Offending Sentient Ship Parts",
            "Collapsing Pile Of Ship Parts",
            "Splitting Ship Parts Into Smaller Parts",
            "Declaring Ship Parts At Customs",
            "Declaring Ship Part Sovereignty",
            "Jailbreaking Favorite Ship Parts",
            "Violating Ship Part Bylaws",
            "Maliciously Weakening Ship Parts",
            "Demoting Insubordinate Ship Parts",
            "Discontinue Your Favorite Ship Parts",
            "Divulge Ship Part Schematics To Enemy",
            "Holding Ship Parts For Comfort",
            "Kicking Ship Parts Down Elevator Shaft",
            "Ejecting Ship Parts Into Space",
            "Developing New Ship Parts",
            "Remembering Lost Ship Parts",
            "Finding Old Ship Parts",
        };
    }
}
