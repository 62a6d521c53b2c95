namespace LanriMex
{
    /// <summary>
    /// Both hooks run only when the setting has a non-zero int or a non-empty string.
    /// </summary>
    public interface IAIWar2GalaxySettingImplementation
    {
        void DoGameStartLogic( ZenmevelSimContext Context, int IntValue, string StringValue );
        void DoAfterSavegameLoadLogic( ZenmevelSimContext Context, int IntValue, string StringValue );
    }
}
