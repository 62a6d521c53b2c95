using System.Collections.Generic;
using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The scenario a tutorial names: the standard game, except that it is a tutorial (so it is
    /// never won) and that it moves the world's tutorial on to its next step once every condition
    /// of the current step holds.
    /// </summary>
    public class Scenario_Tutorial : Scenario_Standard, IScenarioImplementation
    {
        public new bool IsTutorial()
        {
            return true;
        }

        /// <summary>
        /// The first step begins when play does.
        /// </summary>
        public new void DoOnFirstUnpauseLogic( ZenmevelSimContext Context )
        {
            World_AIW2 world = World_AIW2.Instance;
            if ( world.TutorialOrNull != null && world.TutorialStageIndex < world.TutorialOrNull.Steps.Count )
                world.TutorialOrNull.Steps[world.TutorialStageIndex].ResetAnythingForThisNewStep();
        }

        /// <summary>
        /// Once play has begun, each sim step checks the current step's conditions; when all hold,
        /// the next step begins. Past the last step the tutorial is over.
        /// </summary>
        public new void DoPerSimStepLogic_OnMainThread( ZenmevelSimContext Context )
        {
            World_AIW2 world = World_AIW2.Instance;
            if ( !world.HasEverBeenUnpaused || world.TutorialOrNull == null || world.TutorialStageIndex >= world.TutorialOrNull.Steps.Count )
                return;
            List<Tutorial.ITutorialStepCondition> conditions = world.TutorialOrNull.Steps[world.TutorialStageIndex].Conditions;
            for ( int i = 0; i < conditions.Count; i++ )
            {
                if ( !conditions[i].HasConditionBeenMet() )
                    return;
            }
            world.TutorialStageIndex++;
            if ( world.TutorialStageIndex < world.TutorialOrNull.Steps.Count )
                world.TutorialOrNull.Steps[world.TutorialStageIndex].ResetAnythingForThisNewStep();
        }

        /// <summary>
        /// The console's stand-in for the tutorial menu and the tutorial's step window. With a name
        /// it starts that tutorial as the menu would: a full game from the lobby's last setup, with
        /// the tutorial's scenario and forced setup. Without one it shows the running tutorial's
        /// current step.
        /// </summary>
        [Command( "tutorial", "Starts the named tutorial, or shows the current step of the running one", "[name]" )]
        public static string StartOrShowTutorial( string Name = "" )
        {
            if ( Name.Length > 0 )
            {
                Tutorial tutorial = TutorialTable.Instance.GetRowByName( Name );
                if ( tutorial == null )
                    return "No tutorial named " + Name;
                GameSettings_AIW2.Current.LastSetup.ShouldSeedDetailsYet = true;
                Engine_AIW2.Instance.InnerDoStartNewWorldOKLogic( tutorial.Scenario, tutorial, true );
                return "Starting tutorial " + tutorial.InternalName;
            }
            World_AIW2 world = World_AIW2.Instance;
            if ( world.TutorialOrNull == null )
                return "No tutorial is running";
            if ( world.TutorialStageIndex >= world.TutorialOrNull.Steps.Count )
                return "The tutorial is finished";
            return "Step " + ( world.TutorialStageIndex + 1 ) + ": " + world.TutorialOrNull.Steps[world.TutorialStageIndex].CalculateTextToShow();
        }
    }
}
