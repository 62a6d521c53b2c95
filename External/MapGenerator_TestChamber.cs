using System.Collections.Generic;
using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A test chamber: one planet, no links and no homeworlds, holding exactly the units of the
    /// test chamber row named as the map type. With no homeworld no faction seeds units of its
    /// own; a map type marked is_test_chamber also gives full vision and skips the victory check.
    /// </summary>
    public class MapGenerator_TestChamber : MapGenerator_Base
    {
        /// <summary>
        /// Each spawn row puts one unit of its type, at its mark level, for the first faction of
        /// its faction type, at its offset from the centre of the planet's gravity well.
        /// </summary>
        public override void Generate( Galaxy galaxy, ZenmevelSimContext Context, MapConfiguration MapConfig, MapTypeData MapType )
        {
            Planet planet = galaxy.AddPlanet( PlanetType.Normal, ZenmevelPoint.ZeroZeroPoint, Context );
            List<TestChamberInstruction> instructions = TestChamberTable.Instance.GetRowByName( MapType.InternalName ).Instructions;
            for ( int i = 0; i < instructions.Count; i++ )
            {
                TestChamberInstruction instruction = instructions[i];
                PlanetFaction planetFaction = planet.GetFirstFactionOfType( instruction.FactionType );
                if ( planetFaction == null )
                    continue;
                ZenmevelPoint location = Engine_AIW2.Instance.CombatCenter + ZenmevelPoint.Create( instruction.SpawnXOffset, instruction.SpawnYOffset );
                planetFaction.Faction.SpawnNewUnit( Context, planet, location, instruction.EntityType, instruction.MarkLevel, planetFaction.FleetUsedAtPlanet,
                    0, instruction.EntityType.StartingBehavior, -1, null );
            }
            LogPlanets( galaxy );
        }
    }
}
