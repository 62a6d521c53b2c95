/*
 * Declares the keys for the game's bool, int, float and FInt settings. It also declares enums for
 * AI ownership layouts, input flags, mouse event kinds, galaxy setting widget types and the
 * reasons an action is rejected, plus a static class of switches for showing ship orders and
 * ranges. Members take implicit values counting up from zero, so in each enum that ends with
 * Length, Length equals the number of members before it.
 */
using System;
using UnityEngine;
using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// Length is 24; because values come from position, inserting a member anywhere but the end
    /// renumbers every later member and Length, which is why retired entries stay in their slots.
    /// </summary>
    public enum ZenmevelBoolSetting_AIW2
    {
        NonOptimized,
        EnableReinforcementLogging,
        Discarded_DisableShipFlameTrails,
        DisableCameraBloom_Old,                 //No longer used
        ShowMarkLevelsOnShipIcons,
        DisableFlairOnShipIcons,
        Deprecated_UseShapesInsteadOfShipIcons,
        ZoomInMovesTowardsCursor,
        ShowSidebarUnityStuff,
        DebugNonPlayable_SuppressNormalMultithreading,
        Debug_DrawAllRadiiAtAllTimes,
        Debug_DrawTrueLocationOfShotsInsteadOfLerps,
        Debug_DrawShotDebuggingData,
        SFXMuteShipExplosions,
        SFXMuteShotsFiring,
        SFXMuteShotsHitting,
        CameraMain_AllowScreenEdgePanning,
        CameraGalaxy_AllowScreenEdgePanning,
        Debug_DrawTrueLocationOfSquadsInsteadOfLerps,
        CameraMain_AllowFreelookEdgeRotation,
        CameraGalaxy_AllowFreelookEdgeRotation,
        MusicPlayClassicTracks,
        ShowPlanetNamesAboveWormholesByDefault,
        InvertMouseZoom,
        Length
    }
    /// <summary>
    /// Length is 10.
    /// </summary>
    public enum ZenmevelIntSetting_AIW2
    {
        NonOptimized,
        Performance_ShotRemovalChecksToAttemptPerSecond,
        Performance_ShotRemovalChecksMinPerFrame,
        Performance_ShotMovementsToAttemptPerSecond,
        Performance_ShotMovementsMinPerFrame,
        CameraMain_CameraTypeClass,
        CameraGalaxy_CameraTypeClass,
        FramerateType,
        Deprecated_PlanetBackgroundType,
        SaveLoadSortType,
        Length
    }
    /// <summary>
    /// Length is 38; the Main entries 1 to 11 and Galaxy entries 12 to 22 mirror each other in
    /// order, while the later freelook and multiplier entries are grouped differently, so match by
    /// name rather than by offset.
    /// </summary>
    public enum ZenmevelFloatSetting_AIW2
    {
        NonOptimized,
        CameraMain_PanSpeedMultiplierFast,
        CameraMain_SpeedMultiplierSlow,
        CameraMain_KeyboardMoveSpeed,
        CameraMain_MouseEdgeMoveSpeed,
        CameraMain_MouseGrabDragSpeed,
        CameraMain_KeyboardRotateSpeed,
        CameraMain_KeyboardZoomSpeed,
        CameraMain_MouseZoomSpeed,
        CameraMain_MovementLerpSpeed,
        CameraMain_RotationLerpSpeed,
        CameraMain_ZoomLerpSpeed,
        CameraGalaxy_PanSpeedMultiplierFast,
        CameraGalaxy_SpeedMultiplierSlow,
        CameraGalaxy_KeyboardMoveSpeed,
        CameraGalaxy_MouseEdgeMoveSpeed,
        CameraGalaxy_MouseGrabDragSpeed,
        CameraGalaxy_KeyboardRotateSpeed,
        CameraGalaxy_KeyboardZoomSpeed,
        CameraGalaxy_MouseZoomSpeed,
        CameraGalaxy_MovementLerpSpeed,
        CameraGalaxy_RotationLerpSpeed,
        CameraGalaxy_ZoomLerpSpeed,
        CameraMain_FreelookMoveSpeed,
        CameraGalaxy_FreelookMoveSpeed,
        CameraMain_FreelookRotationSpeed,
        CameraGalaxy_FreelookRotationSpeed,
        CameraMain_FreelookEdgeRotationSpeed,
        CameraGalaxy_FreelookEdgeRotationSpeed,
        CameraMain_FreelookMouseZoomAmount,
        CameraGalaxy_FreelookMouseZoomAmount,
        CameraMain_FreelookKeyboardZoomSpeed,
        CameraGalaxy_FreelookKeyboardZoomSpeed,
        CameraMain_ZoomSpeedMultiplierFast,
        CameraMain_RotateSpeedMultiplierFast,
        CameraGalaxy_ZoomSpeedMultiplierFast,
        CameraGalaxy_RotateSpeedMultiplierFast,
        CameraRotationAndTiltSensitivity,
        Length
    }
    /// <summary>
    /// Holds only NonOptimized, so Length is 1.
    /// </summary>
    public enum ZenmevelFIntSetting_AIW2
    {
        NonOptimized,
        Length
    }
    /// <summary>
    /// None is 0 and Length is 5.
    /// </summary>
    public enum AIOwnershipLayout
    {
        None,
        SingleAI,
        Random,
        LargeClusters,
        SmallClusters,
        Length
    }


    /// <summary>
    /// Each value is a single bit, so Additive and Subtractive combine to 3; None is the empty set,
    /// and Length is 64, a bit that does not overlap the three flags.
    /// </summary>
    [Flags]
    public enum ZenmevelInputFlags
    {
        None = 0,
        Additive = 1,
        Subtractive = 2,
        WormholeInteraction = 4,
        Length = 64
    }

    /// <summary>
    /// Length is 6.
    /// </summary>
    public enum ZenmevelMouseEventType
    {
        None,
        Hover,
        PrimaryUp,
        PrimaryDoubleDown,
        SecondaryUp,
        SecondaryDoubleDown,
        Length
    }
    /// <summary>
    /// Length is 9.
    /// </summary>
    public enum AIWar2GalaxySettingType
    {
        None,
        BoolToggle,     
        IntTextbox,     
        IntSlider,
        CustomDropdownArbitraryOptions,
        CustomDropdownSurrogateTable,
        CustomDropdownCoreTable,
        FloatSlider,
        Length
    }
    /// <summary>
    /// Has no Length member; Unknown is 0, so a default-initialized reason reads as Unknown.
    /// </summary>
    public enum ZenmevelRejectionReason
    {
        Unknown,
        SystemIsStillOnCooldown,
        SystemIsToggledOff,
        FactionDoesNotHaveEnoughEnergy,
        FactionDoesNotHaveCapForThisFleet,
        FactionDoesNotHaveEnoughCap,
        FactionDoesNotHaveEnoughScience,
        FactionDoesNotControlThisPlanet,
        ShipPassedInWasNull,
        ForMarkOfGameEntityTypeDataIsNull,
        EntityIsInHoldFireMode,
        EntityIsSelfBuilding,
        EntityHasNotYetBeenFullyClaimed,
        EntityIsParalyzed,
        EntityIsUnrebuiltRemains,
        FactionDoesNotHaveEnoughArkUpgradePoints,
        FactionDoesNotHaveEnoughDestructionPoints,
        SystemNotFunctionalAtThisMarkLevel,
        MetalIsZero,
        FleetDoesNotContainThisType,
        FactionIsNotAPlayerType,
        TechIsNotForUnlockingBecauseInvisibleOnMenus,
        TechIsAlreadyFullyUnlocked,
        NoFleetsOfMineWouldUseThis,
        CrippledInseadOfDead,
        FleetCenterpieceIsMissing,
        InUnexploredSpace,
        CloakingNotFunctionalForUnOwnedShips,
        CloakingNotFunctionalForGuardPostsOnNonAIPlanets,
        GalaxyWideCapForPlayersHasBeenHit,
    }
    public static class ZenmevelInput_AIW2
    {
        /// <summary>
        /// These static switches start false and are shared by every reader in the process.
        /// </summary>
        public static bool ShouldShowShipOrders = false;
        public static bool ShouldShowShipRanges_All = false;
        public static bool ShouldShowShipRanges_Selected = false;
        public static bool ShouldShowShipRanges_Hovered = false;
    }
}
