using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A tutorial step condition met once the given number of game seconds have passed since its
    /// step began.
    /// </summary>
    public class TutorialStepCondition_GameSecondsPassed : Tutorial.ITutorialStepCondition
    {
        public int Seconds;
        private int stepStartSecond;

        public bool HasConditionBeenMet()
        {
            return World_AIW2.Instance.GameSecond - this.stepStartSecond >= this.Seconds;
        }

        public void ResetAnythingForThisStepStarting()
        {
            this.stepStartSecond = World_AIW2.Instance.GameSecond;
        }
    }
}
