using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Changes one galaxy setting of the game being played. The related string says whether the
    /// new value is the first related integer or the third related string; the second related
    /// string names the setting.
    /// </summary>
    public class GameCommand_RequestGalaxySettingChanges : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            AIWar2GalaxySetting setting = AIWar2GalaxySettingTable.Instance.GetRowByName( Command.RelatedString2, false, null );
            if ( Command.RelatedString == "AIWar2GalaxySettingChanged_Int" )
                World_AIW2.Instance.SetupStoredLongTerm.SetIntBySetting( setting, Command.RelatedIntegers[0] );
            else if ( Command.RelatedString == "AIWar2GalaxySettingChanged_String" )
                World_AIW2.Instance.SetupStoredLongTerm.SetStringBySetting( setting, Command.RelatedString3 );
        }
    }
}
