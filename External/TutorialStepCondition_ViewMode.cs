using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// A tutorial step condition met while the player looks at the given view (the planet view or
    /// the galaxy map).
    /// </summary>
    public class TutorialStepCondition_ViewMode : Tutorial.ITutorialStepCondition
    {
        public GameViewMode ViewMode;

        public bool HasConditionBeenMet()
        {
            return Engine_AIW2.Instance.CurrentGameViewMode == this.ViewMode;
        }

        public void ResetAnythingForThisStepStarting()
        {
            // Nothing is counted from the step's start.
        }
    }
}
