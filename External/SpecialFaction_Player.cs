using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A human player's faction: at war with the AI factions and allied with the other players.
    /// </summary>
    public class SpecialFaction_Player : SpecialFaction_NaturalObject
    {
        public override void SetStartingFactionRelationships( Faction faction )
        {
            for ( int i = 0; i < World_AIW2.Instance.Factions.Count; i++ )
            {
                Faction other = World_AIW2.Instance.Factions[i];
                if ( other == faction )
                    continue;
                if ( other.Type == FactionType.AI )
                    faction.FactionIndicesIAmHostileTo.Add( other.FactionIndex );
                else if ( other.Type == FactionType.Player )
                    faction.FactionIndicesIAmAlliedWith.Add( other.FactionIndex );
            }
            faction.UpdateHostileToAndAlliedWithArrays();
        }

        public override string GetSpecialFactionName()
        {
            return "Human";
        }
    }
}
