using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Records which planet a player account is viewing: the account's ID is the first related
    /// integer, the planet's index the first of the second list. The planet lists the account
    /// among its viewers, and the planet it left no longer does.
    /// </summary>
    public class GameCommand_SetPlanetViewedByPlayerAccount : IGameCommandTypeImplementation
    {
        public void LoadCustomData( GameCommandType TypeData )
        {
            // This command reads no data of its own.
        }

        public void Execute( GameCommand Command, ZenmevelSimContext Context )
        {
            for ( int i = 0; i < World.Instance.AllPlayerAccounts.Count; i++ )
            {
                PlayerAccount account = World.Instance.AllPlayerAccounts[i];
                if ( account.PlayerPrimaryKeyID == Command.RelatedIntegers[0] )
                    ( (PlayerAccount_AIW2)account.GameSpecificSubObject ).ViewingPlanetIndex = Command.RelatedIntegers2[0];
            }
            List<Planet> planets = World_AIW2.Instance.Galaxies[0].Planets;
            for ( int i = 0; i < planets.Count; i++ )
            {
                planets[i].ViewedByPlayerAccounts_DuringGame.Remove( Command.RelatedIntegers[0] );
                if ( i == Command.RelatedIntegers2[0] )
                    planets[i].ViewedByPlayerAccounts_DuringGame.Add( Command.RelatedIntegers[0] );
            }
        }
    }
}
