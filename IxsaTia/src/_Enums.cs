using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace IxsaTia
{
    /// <summary>
    /// NOTE: All enums without explicit values set will have implicit values set by the
    /// order they appear in the file, and therefore these values can not change without
    /// breaking things.  Do not reorder enums or insert or delete entries.
    /// </summary>
    public enum Verbosity {
        /// <summary>
        /// Should display as an error, as in a real actual error in the code.
        /// Will be sent to the Unity Error Log
        /// </summary>
        ShowAsError,

        /// <summary>
        /// This should not be treated as an actual error.  Something weird happened in XML,
        /// or the device is just really weird, but this was not really a problem in the code.
        /// These will be sent to the Unity error log as well.
        /// </summary>
        ShowAsInfo,

        /// <summary>
        /// Debug or other info that is not important enough to show outside
        /// of development, but that we want people who are playing the game
        /// to be able to see if they messed with things.
        /// </summary>
        DoNotShow,

        /// <summary>
        /// A very verbose log record that is so early in the game that it is not even safe
        /// to record anything.  This never appears anywhere - it is 100% stripped out by the
        /// static logging delegate writers, and no one is ever allowed to use this besides them!
        /// </summary>
        DoNotShowAndAlsoDoNotSendToUnityLog,

        /// <summary>
        /// Other names for ShowAsInfo: startup detail, essential notes and brief warnings are
        /// logged as information, not as errors.
        /// </summary>
        GameStartupDetail = ShowAsInfo,
        Resolution_Essential = ShowAsInfo,
        WarningBrief = ShowAsInfo,
    }
    /// <summary>
    /// Values here are implicit by position, so per the note above, entries must not be reordered,
    /// inserted or removed.
    /// </summary>
    public enum RunStatus {
        GameStart,
        Running,
        OnMainMenu,
        Shutdown
    }
    public enum ShouldWriteToSerializationTester {
        No,
        Yes
    }
    /// <summary>
    /// Names give the sample count, but the stored values are the positions 0 to 3, not 1, 2, 4 or
    /// 8.
    /// </summary>
    public enum VisAntiAliasing {
        Off,
        x2,
        x4,
        x8
    }
    public enum VisAnisotropic {
        Disable,
        Enable,
        ForceEnable
    }
    /// <summary>
    /// Values rise as quality drops, so Full is 0 and Quarter is 2.
    /// </summary>
    public enum VisTextureQuality {
        Full,
        Half,
        Quarter
    }
    public enum StatisticsSetType {
        PerInstallation,
        PerWorld
    }
    /// <summary>
    /// Ordered from least to most detail; a comparison against a chosen level only works while this
    /// order holds.
    /// </summary>
    public enum ProfilingLevel {
        None,
        TechTree,
        BasicPerStepStuff,
        AdvancedPerStepStuff,
        BasicPerMainEntityStuff,
        AdvancedPerMainEntityStuff,
        InnerLoopStuff
    }
    /// <summary>
    /// LoadBaseOnly is 0, so a zero or default value means only base data is loaded.
    /// </summary>
    public enum XmlLoadType {
        LoadBaseOnly,
        LoadBaseAndExpansionsAndMods,
        /// <summary>
        /// Another name for LoadBaseAndExpansionsAndMods: a table loaded from its XML directory
        /// also takes rows from expansions and mods.
        /// </summary>
        Directory = LoadBaseAndExpansionsAndMods
    }
	/// <summary>
	/// Names nest by underscore to mirror how timing sections sit inside one another,
	/// World_Combat_Ship_System_Fire_Spawn lying inside World_Combat_Ship_System_Fire.
	/// </summary>
	public enum PerformanceSegment
    {
        /// <summary>
        /// None is 0, so a default value means no section.
        /// </summary>
        None,
        Update,
        Update_FromEndToBeginningOfNext,
        SimFrame,
        UpdateVisuals,
        World,
        World_Second,
        World_Side,
        World_Combat,
        World_Combat_Prefix,
        World_Combat_Side,
        World_Combat_NaturalObject,
        World_Combat_Ship,
        World_Combat_Ship_Prefix,
        World_Combat_Ship_System,
        World_Combat_Ship_System_DisabledCheck,
        World_Combat_Ship_System_TryFiringStepCheck,
        World_Combat_Ship_System_CanBeFiredCheck,
        World_Combat_Ship_System_Fire,
        World_Combat_Ship_System_Fire_Prefix,
        World_Combat_Ship_System_Fire_Spawn,
        World_Combat_Ship_System_Fire_Suffix,
        World_Combat_Ship_System_Activation,
        World_Combat_Ship_WormholeCheck,
        World_Combat_Ship_Move,
        World_Combat_Shot,
        World_Combat_Visuals,
        World_Cleanup,
        World_EntityAI,
        World_Suffix,
        ZenmevelUI,
        
        /// <summary>
        /// Always last, so it equals the count of real sections and can size one array slot per
        /// section; new sections go before it.
        /// </summary>
        Length,

        /// <summary>
        /// Other names for the world step sections above, as the game core's step logic calls them.
        /// </summary>
        WorldOnlyStuff = World_Second,
        FactionStep = World_Side,
        PlanetAndSystemStep = World_Combat,
        EntityCleanup = World_Cleanup,
        UnitAIStep = World_EntityAI,
        GlobalSuffixWork = World_Suffix
	}
}
