/*
 * Looks up a fixed set of named sound entries in SFXItemTable once, when the application starts,
 * and keeps each result in a public static field. Game code can then reach a sound through a field
 * instead of a string lookup. OnApplicationInitialization must run before any field is read,
 * because until then every field holds its default null. Each field is filled by one GetItemByName
 * call. Most keys equal the field name, but two do not, so renaming a field never changes which
 * entry it gets, and renaming a table entry means changing the matching string below.
 */
using IxsaTia;

/// <summary>
/// This is used strictly for the sake of holding references to all of the sounds that the game may want to play.
/// It's done as a big dump table because this allows some interesting interface connections and swapping out of unused
/// items
/// </summary>
public static class ZenmevelSFXOrganizer
{
    /// <summary>
    /// General combat and map event sounds. Like every field here, this stays null until
    /// OnApplicationInitialization assigns it. The fields are public and not readonly, so any code
    /// can also replace an entry later with another sound item.
    /// </summary>
    public static ZenmevelSFXItemBase WormholeTransit;
    public static ZenmevelSFXItemBase ForcefieldAbsorbsShot;
    public static ZenmevelSFXItemBase AnyEnemiesAlarm;
    public static ZenmevelSFXItemBase ArkTakingDamage;
    public static ZenmevelSFXItemBase ArkDestroyed;
    public static ZenmevelSFXItemBase PlanetLost;

    /// <summary>
    /// Fourteen ArkChiefOfStaff_ fields follow. Each is resolved from a key spelled exactly like
    /// its field name, so adding one means adding both a field here and a matching lookup line in
    /// OnApplicationInitialization.
    /// </summary>
    public static ZenmevelSFXItemBase ArkChiefOfStaff_ArkHullDamage;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_CPADetected;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_FuelLow;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_HackingDone;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_HackingFail;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_HackingStart;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_LargeEnemiesInAlliedTerritory;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_LostPlanet;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_PowerLow;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_ScienceExhausted;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_UnderAttack_BorderTerritory;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_UnderAttack_EnemyTerritory;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_UnderAttack_NeutralTerritory;
    public static ZenmevelSFXItemBase ArkChiefOfStaff_WaveArrival;

    /// <summary>
    /// Seven order sounds. Each is looked up by a key identical to its field name.
    /// </summary>
    public static ZenmevelSFXItemBase AttackOrder;
    public static ZenmevelSFXItemBase ConstructionOrder_Calm;
    public static ZenmevelSFXItemBase ConstructionOrder_UnderFire;
    public static ZenmevelSFXItemBase FRDMoveOrder;
    public static ZenmevelSFXItemBase MoveOrder;
    public static ZenmevelSFXItemBase SetWaypoint;
    public static ZenmevelSFXItemBase WormholeMoveOrder;

    /// <summary>
    /// Interface action sounds. All are keyed by their own names except CannotDoThatThing, which
    /// closes the group.
    /// </summary>
    public static ZenmevelSFXItemBase AlterBuildQueue;
    public static ZenmevelSFXItemBase FleetAlterations;
    public static ZenmevelSFXItemBase GeneralTweak;
    public static ZenmevelSFXItemBase LaunchWarhead;
    public static ZenmevelSFXItemBase ScrapUnits;
    public static ZenmevelSFXItemBase SetActiveHack;
    public static ZenmevelSFXItemBase SetHoldFireMode;
    public static ZenmevelSFXItemBase TogglePause;
    public static ZenmevelSFXItemBase UnlockTech;
    /// <summary>
    /// Filled from the table key ButtonDenied, not from its own name, so searching the code for
    /// that key string will not turn up this field name.
    /// </summary>
    public static ZenmevelSFXItemBase CannotDoThatThing;

    /// <summary>
    /// Declared here apart from the taunts but assigned last in OnApplicationInitialization. The
    /// position has no effect, because no lookup reads another field.
    /// </summary>
    public static ZenmevelSFXItemBase ShipInSquadOnOtherPlanet_Explosion;

    /// <summary>
    /// Nineteen AITaunt_ fields. Eighteen use keys equal to their names.
    /// AITaunt_DysonSphereLiberatedFromAI is the exception.
    /// </summary>
    public static ZenmevelSFXItemBase AITaunt_AIDestroysPlayerCommandStation;
    public static ZenmevelSFXItemBase AITaunt_AIDestroysPlayerGolem;
    public static ZenmevelSFXItemBase AITaunt_AIRecapturesPlanet;
    public static ZenmevelSFXItemBase AITaunt_AISendsWave;
    /// <summary>
    /// Its table key is the shorter AITaunt_DysonSphere, so a table entry spelled like this field
    /// would not be picked up.
    /// </summary>
    public static ZenmevelSFXItemBase AITaunt_DysonSphereLiberatedFromAI;
    public static ZenmevelSFXItemBase AITaunt_HunterFleetArrives;
    public static ZenmevelSFXItemBase AITaunt_OverlordTransforms;
    public static ZenmevelSFXItemBase AITaunt_PlayerClaimsFlagship;
    public static ZenmevelSFXItemBase AITaunt_PlayerClaimsGolem;
    public static ZenmevelSFXItemBase AITaunt_PlayerDestroysAICommandStationHard;
    public static ZenmevelSFXItemBase AITaunt_PlayerDestroysAICommandStationNormal;
    public static ZenmevelSFXItemBase AITaunt_PlayerDestroysWardenFleetBase;
    public static ZenmevelSFXItemBase AITaunt_PlayerFindsAIOverlord;
    public static ZenmevelSFXItemBase AITaunt_PlayerFortressDestroyed;
    public static ZenmevelSFXItemBase AITaunt_PlayerHomeCommandStationUnderAttack;
    public static ZenmevelSFXItemBase AITaunt_PlayerStationaryConstructorDestroyed;
    public static ZenmevelSFXItemBase AITaunt_PlayerTriesAndFailsToDoSomethingBig;
    public static ZenmevelSFXItemBase AITaunt_WardenFleetArrives;
    public static ZenmevelSFXItemBase AITaunt_WardenFleetRetreats;



    /// <summary>
    /// Runs one GetItemByName call per field and stores each result straight into its field with no
    /// check. Whatever the table returns for a key, including a key it does not hold, is exactly
    /// what the field will contain. The method has to run only after SFXItemTable can answer these
    /// lookups. Calling it again repeats every lookup and overwrites any value another part of the
    /// program has since assigned to these fields.
    /// </summary>
    public static void OnApplicationInitialization()
    {
        // Each assignment names the class explicitly even though the method is inside it. The
        // lines are independent, so their order among themselves does not matter.
        ZenmevelSFXOrganizer.WormholeTransit = SFXItemTable.GetItemByName("WormholeTransit");
        ZenmevelSFXOrganizer.ForcefieldAbsorbsShot = SFXItemTable.GetItemByName("ForcefieldAbsorbsShot");
        ZenmevelSFXOrganizer.AnyEnemiesAlarm = SFXItemTable.GetItemByName("AnyEnemiesAlarm");
        ZenmevelSFXOrganizer.ArkTakingDamage = SFXItemTable.GetItemByName("ArkTakingDamage");
        ZenmevelSFXOrganizer.ArkDestroyed = SFXItemTable.GetItemByName("ArkDestroyed");
        ZenmevelSFXOrganizer.PlanetLost = SFXItemTable.GetItemByName("PlanetLost");

        // The ArkChiefOfStaff_ lookups mirror the field declarations one to one, in the same
        // order, which makes a missing pair easy to spot when lines are added.
        ZenmevelSFXOrganizer.ArkChiefOfStaff_ArkHullDamage = SFXItemTable.GetItemByName("ArkChiefOfStaff_ArkHullDamage");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_CPADetected = SFXItemTable.GetItemByName("ArkChiefOfStaff_CPADetected");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_FuelLow = SFXItemTable.GetItemByName("ArkChiefOfStaff_FuelLow");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingDone = SFXItemTable.GetItemByName("ArkChiefOfStaff_HackingDone");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingFail = SFXItemTable.GetItemByName("ArkChiefOfStaff_HackingFail");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_HackingStart = SFXItemTable.GetItemByName("ArkChiefOfStaff_HackingStart");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_LargeEnemiesInAlliedTerritory = SFXItemTable.GetItemByName("ArkChiefOfStaff_LargeEnemiesInAlliedTerritory");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_LostPlanet = SFXItemTable.GetItemByName("ArkChiefOfStaff_LostPlanet");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_PowerLow = SFXItemTable.GetItemByName("ArkChiefOfStaff_PowerLow");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_ScienceExhausted = SFXItemTable.GetItemByName("ArkChiefOfStaff_ScienceExhausted");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_BorderTerritory = SFXItemTable.GetItemByName("ArkChiefOfStaff_UnderAttack_BorderTerritory");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_EnemyTerritory = SFXItemTable.GetItemByName("ArkChiefOfStaff_UnderAttack_EnemyTerritory");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_UnderAttack_NeutralTerritory = SFXItemTable.GetItemByName("ArkChiefOfStaff_UnderAttack_NeutralTerritory");
        ZenmevelSFXOrganizer.ArkChiefOfStaff_WaveArrival = SFXItemTable.GetItemByName("ArkChiefOfStaff_WaveArrival");

        // Order sounds are resolved by their own names.
        ZenmevelSFXOrganizer.AttackOrder = SFXItemTable.GetItemByName("AttackOrder");
        ZenmevelSFXOrganizer.ConstructionOrder_Calm = SFXItemTable.GetItemByName("ConstructionOrder_Calm");
        ZenmevelSFXOrganizer.ConstructionOrder_UnderFire = SFXItemTable.GetItemByName("ConstructionOrder_UnderFire");
        ZenmevelSFXOrganizer.FRDMoveOrder = SFXItemTable.GetItemByName("FRDMoveOrder");
        ZenmevelSFXOrganizer.MoveOrder = SFXItemTable.GetItemByName("MoveOrder");
        ZenmevelSFXOrganizer.SetWaypoint = SFXItemTable.GetItemByName("SetWaypoint");
        ZenmevelSFXOrganizer.WormholeMoveOrder = SFXItemTable.GetItemByName("WormholeMoveOrder");

        // Interface action sounds are resolved by their own names up to UnlockTech. The denial
        // sound that follows uses a different key.
        ZenmevelSFXOrganizer.AlterBuildQueue = SFXItemTable.GetItemByName("AlterBuildQueue");
        ZenmevelSFXOrganizer.FleetAlterations = SFXItemTable.GetItemByName("FleetAlterations");
        ZenmevelSFXOrganizer.GeneralTweak = SFXItemTable.GetItemByName("GeneralTweak");
        ZenmevelSFXOrganizer.LaunchWarhead = SFXItemTable.GetItemByName("LaunchWarhead");
        ZenmevelSFXOrganizer.ScrapUnits = SFXItemTable.GetItemByName("ScrapUnits");
        ZenmevelSFXOrganizer.SetActiveHack = SFXItemTable.GetItemByName("SetActiveHack");
        ZenmevelSFXOrganizer.SetHoldFireMode = SFXItemTable.GetItemByName("SetHoldFireMode");
        ZenmevelSFXOrganizer.TogglePause = SFXItemTable.GetItemByName("TogglePause");
        ZenmevelSFXOrganizer.UnlockTech = SFXItemTable.GetItemByName("UnlockTech");

        // One of two lookups whose key differs from the field name. The table entry named
        // ButtonDenied becomes CannotDoThatThing, so a change to that key must be made on this
        // line.
        ZenmevelSFXOrganizer.CannotDoThatThing = SFXItemTable.GetItemByName("ButtonDenied");

        // Taunt lookups follow the field order except for the Dyson sphere entry, whose key is
        // shortened.
        ZenmevelSFXOrganizer.AITaunt_AIDestroysPlayerCommandStation = SFXItemTable.GetItemByName("AITaunt_AIDestroysPlayerCommandStation");
        ZenmevelSFXOrganizer.AITaunt_AIDestroysPlayerGolem = SFXItemTable.GetItemByName("AITaunt_AIDestroysPlayerGolem");
        ZenmevelSFXOrganizer.AITaunt_AIRecapturesPlanet = SFXItemTable.GetItemByName("AITaunt_AIRecapturesPlanet");
        ZenmevelSFXOrganizer.AITaunt_AISendsWave = SFXItemTable.GetItemByName("AITaunt_AISendsWave");
        // Second of the two mismatched keys. The field carries the longer LiberatedFromAI name,
        // but the table is queried with AITaunt_DysonSphere.
        ZenmevelSFXOrganizer.AITaunt_DysonSphereLiberatedFromAI = SFXItemTable.GetItemByName("AITaunt_DysonSphere");
        ZenmevelSFXOrganizer.AITaunt_HunterFleetArrives = SFXItemTable.GetItemByName("AITaunt_HunterFleetArrives");
        ZenmevelSFXOrganizer.AITaunt_OverlordTransforms = SFXItemTable.GetItemByName("AITaunt_OverlordTransforms");
        ZenmevelSFXOrganizer.AITaunt_PlayerClaimsFlagship = SFXItemTable.GetItemByName("AITaunt_PlayerClaimsFlagship");
        ZenmevelSFXOrganizer.AITaunt_PlayerClaimsGolem = SFXItemTable.GetItemByName("AITaunt_PlayerClaimsGolem");
        ZenmevelSFXOrganizer.AITaunt_PlayerDestroysAICommandStationHard = SFXItemTable.GetItemByName("AITaunt_PlayerDestroysAICommandStationHard");
        ZenmevelSFXOrganizer.AITaunt_PlayerDestroysAICommandStationNormal = SFXItemTable.GetItemByName("AITaunt_PlayerDestroysAICommandStationNormal");
        ZenmevelSFXOrganizer.AITaunt_PlayerDestroysWardenFleetBase = SFXItemTable.GetItemByName("AITaunt_PlayerDestroysWardenFleetBase");
        ZenmevelSFXOrganizer.AITaunt_PlayerFindsAIOverlord = SFXItemTable.GetItemByName("AITaunt_PlayerFindsAIOverlord");
        ZenmevelSFXOrganizer.AITaunt_PlayerFortressDestroyed = SFXItemTable.GetItemByName("AITaunt_PlayerFortressDestroyed");
        ZenmevelSFXOrganizer.AITaunt_PlayerHomeCommandStationUnderAttack = SFXItemTable.GetItemByName("AITaunt_PlayerHomeCommandStationUnderAttack");
        ZenmevelSFXOrganizer.AITaunt_PlayerStationaryConstructorDestroyed = SFXItemTable.GetItemByName("AITaunt_PlayerStationaryConstructorDestroyed");
        ZenmevelSFXOrganizer.AITaunt_PlayerTriesAndFailsToDoSomethingBig = SFXItemTable.GetItemByName("AITaunt_PlayerTriesAndFailsToDoSomethingBig");
        ZenmevelSFXOrganizer.AITaunt_WardenFleetArrives = SFXItemTable.GetItemByName("AITaunt_WardenFleetArrives");
        ZenmevelSFXOrganizer.AITaunt_WardenFleetRetreats = SFXItemTable.GetItemByName("AITaunt_WardenFleetRetreats");
        // Assigned after the taunts although declared before them. Moving this line anywhere in
        // the method changes nothing, because each lookup depends only on its own string key.
        ZenmevelSFXOrganizer.ShipInSquadOnOtherPlanet_Explosion = SFXItemTable.GetItemByName("ShipInSquadOnOtherPlanet_Explosion");
    }
}
