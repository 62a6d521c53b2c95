/*
 * Indexes integer settings: the volume channels, the network port, and window and fullscreen
 * sizes. NonOptimized sits at zero and Length, 23, counts every entry. New entries must go before
 * Length to keep it the count.
 */
namespace IxsaTia {
    public enum ZenmevelIntSetting_Universal {
        NonOptimized = 0,
        MasterVolume,
        MusicVolume,
        SoundVolume,
        VoiceRoutineVolume,
        CombatVolume,

        NetworkPort,
        WindowWidth,
        WindowHeight,
        FullscreenWidth,
        FullscreenHeight,
        AlertVolume,
        DeathsCriticalVolume,
        DeathsOtherPlanetsVolume,
        DeathsOtherPlanetsMinorVolume,
        DeathsRoutineVolume,
        DeathsSubstantialVolume,
        VoiceAndInterfaceMasterVolume,
        InterfaceVolume,
        OtherCombatSoundsVolume,
        WeaponsFiringVolume,
        WeaponsHittingVolume,
        VoiceAIVolume,

        Length
    } //ZenmevelIntSetting_Universal
}
