/*
 * Indexes engine-wide boolean settings; Length, seven, counts them including the NonOptimized slot
 * at zero.
 */
namespace IxsaTia {
    public enum ZenmevelBoolSetting_Universal {
        NonOptimized = 0,
        EnableSound,
        EnableMusic,
        EnableVoice,
        AutomaticallyCheckForUpdates,
        ReduceVisualStimulation,
        UseFullscreen,

        Length
    } //ZenmevelBoolSetting_Universal
}
