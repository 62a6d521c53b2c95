using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Makes the conditions of tutorial steps from their XML and the text each step shows.
    /// </summary>
    public class TutorialStepConditionGenerator : Tutorial.ITutorialStepConditionGenerator
    {
        public Tutorial.ITutorialStepCondition ParseStepConditionFromXml( ZenmevelXMLElement node, Tutorial.TutorialStep step )
        {
            // Kinds of step condition: the tutorials job (issue 12). No tutorial has steps yet.
            return null;
        }

        public string ParseFinalTextToShowFromTutorialStep( Tutorial.TutorialStep step )
        {
            return step.TextToShow;
        }
    }
}
