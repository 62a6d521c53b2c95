using IxsaTia;
using IxsaTia.UnitermData;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the profile window, which is not part of the game yet.
    /// </summary>
    public class ProfileCommands
    {
        /// <summary>
        /// Switches to the named profile as start-up does with the last one: loads it, or creates
        /// and saves it when there is none. Either way it becomes the profile loaded next start.
        /// </summary>
        [Command( "profile", "Switches to the named profile, creating it if there is none", "name" )]
        public static string Profile( string Name )
        {
            PlayerProfile profile = PlayerProfile.LoadFromDisk( Engine_Universal.MakeValidFilename( Name ), false );
            if ( profile == null )
            {
                profile = PlayerProfile.CreateBrandNew( Name );
                profile.WasCreatedByPlayer = true;
                profile.SaveToDisk();
            }
            PlayerProfile.Local = profile;
            return "Profile: " + profile.DisplayName;
        }
    }
}
