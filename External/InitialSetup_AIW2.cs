using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Runs once when this DLL first loads: it puts the rules' planner, entity logic and tutorial
    /// step conditions into the static slots the game core calls through.
    /// </summary>
    public class InitialSetup_AIW2 : IInitialSetupForDLL
    {
        public void RunInitialSetup()
        {
            SimPlanner.Instance = new SimPlanner_AIW2();
            EntitySimLogic.Instance = new EntitySimLogic_AIW2();
            Tutorial.StepConditionGenerator = new TutorialStepConditionGenerator();
        }
    }
}
