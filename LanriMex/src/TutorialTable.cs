/*
 * Loads tutorial rows and links them to their categories. For each tutorial node, NodeProcessor
 * first calls Tutorial.ParseXml for the scalar fields. It then builds four lists from child
 * elements in a fixed order: faction initial setups, tutorial planets, planet ownership and
 * spawning entries, and steps. Each section sets the error-log sub-row name to its element name
 * while parsing and resets it to empty afterwards. DoPostInitializationLogic then appends every
 * loaded tutorial that has a category to that category's Tutorials list.
 */
using System.Collections.Generic;

namespace LanriMex
{
    public class TutorialTable : IxsaTia.ZenmevelDynamicTable<Tutorial>
    {
        public static readonly TutorialTable Instance = new TutorialTable();
        public TutorialTable()
            : base( "Tutorials", IxsaTia.ZenmevelDynamicTableType.ComplexConstantTable, true, false )
        {
        }

        public override IxsaTia.DelReturn NodeProcessor(IxsaTia.ZenmevelXMLElement Data, Tutorial TypeDataObject)
        {
            TypeDataObject.ParseXml(Data);

            // Each faction_initial_setup must have a name, and the other fields are optional. The
            // special faction type and both team colors are resolved through their tables, and
            // custom fields are parsed last.
            List<IxsaTia.ZenmevelXMLElement> FactionInitialSetupNodes = Data.GetChildrenOfType("faction_initial_setup");
            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = "faction_initial_setup";
            for (int i = 0; i < FactionInitialSetupNodes.Count; i++)
            {
                IxsaTia.ZenmevelXMLElement element = FactionInitialSetupNodes[i];
                Tutorial.FactionInitialSetup Setup = new Tutorial.FactionInitialSetup();
                element.Fill("name", ref Setup.NameToMatch, true);
                element.Fill("starting_planet_index", ref Setup.StartingPlanetIndex, false);
                element.Fill("do_not_add_faction", ref Setup.DoNotAddFaction, false);
                element.Fill("add_new_with_type", SpecialFactionDataTable.Instance, ref Setup.AddNewWithType, false );
                element.Fill("team_center_color", TeamColorDefinitionTable.Instance, ref Setup.CenterColor, false );
                element.Fill("team_border_color", TeamColorDefinitionTable.Instance, ref Setup.BorderColor, false );
                Setup.ParseCustomFieldValuesIfAny( element );
                TypeDataObject.FactionInitialSetups.Add( Setup );
            }

            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;

            List<IxsaTia.ZenmevelXMLElement> PlanetSetupNodes = Data.GetChildrenOfType("tutorial_planet");
            // Each tutorial_planet must have a name. x and y are optional offsets from the galaxy
            // center, followed by any link children.
            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = "tutorial_planet";
            for (int i = 0; i < PlanetSetupNodes.Count; i++)
            {
                IxsaTia.ZenmevelXMLElement element = PlanetSetupNodes[i];
                Tutorial.TutorialPlanet Setup = new Tutorial.TutorialPlanet();
                element.Fill("name", ref Setup.Name, true);
                element.Fill("x", ref Setup.OffsetXFromGalaxyCenter, false);
                element.Fill("y", ref Setup.OffsetYFromGalaxyCenter, false);
                Setup.ParseLinksIfAny( element );
                TypeDataObject.PlanetSetups.Add( Setup );
            }

            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;

            List<IxsaTia.ZenmevelXMLElement> PlanetOwnershipAndAssistantSpawningNodes = Data.GetChildrenOfType("planet_ownership_and_spawning");
            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = "planet_ownership_and_spawning";
            for (int i = 0; i < PlanetOwnershipAndAssistantSpawningNodes.Count; i++)
            {
                IxsaTia.ZenmevelXMLElement element = PlanetOwnershipAndAssistantSpawningNodes[i];
                Tutorial.TutorialPlanetOwnershipAndSpawning Setup = new Tutorial.TutorialPlanetOwnershipAndSpawning();
                // Each ownership entry parses itself, including its fleet template lookups and
                // ship placements.
                Setup.ParseXml( element );
                TypeDataObject.PlanetOwnershipsAndSpawning.Add( Setup );
            }

            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;

            // Steps keep their XML order in Steps. Parsing them calls StepConditionGenerator, so
            // the generator must already be assigned.
            List<IxsaTia.ZenmevelXMLElement> CommandStationPointNodes = Data.GetChildrenOfType("tutorial_step");
            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = "tutorial_step";
            for (int i = 0; i < CommandStationPointNodes.Count; i++)
            {
                IxsaTia.ZenmevelXMLElement element = CommandStationPointNodes[i];
                Tutorial.TutorialStep Step = new Tutorial.TutorialStep();
                Step.ParseXml( element );
                TypeDataObject.Steps.Add( Step );
            }

            IxsaTia.ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;

            return IxsaTia.DelReturn.Continue;
        }

        /// <summary>
        /// Walks rows in table order, skipping null rows and rows without a category. The
        /// category's own sort reorders its tutorials later.
        /// </summary>
        public override void DoPostInitializationLogic()
        {
            for ( int i = 0; i < this.Rows.Count; i++ )
            {
                Tutorial Row = this.Rows[i];
                if ( Row == null )
                    continue;
                if ( Row.Category == null )
                    continue;
                Row.Category.Tutorials.Add( Row );
            }
        }
    }
}
