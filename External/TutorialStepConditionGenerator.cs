using IxsaTia;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Makes the conditions of tutorial steps from their XML and the text each step shows.
    /// </summary>
    public class TutorialStepConditionGenerator : Tutorial.ITutorialStepConditionGenerator
    {
        /// <summary>
        /// A condition's type names its kind: ViewMode (met while the view named by view_mode
        /// shows) or GameSecondsPassed (met once seconds game seconds have passed in the step).
        /// An unknown kind is logged as an error.
        /// </summary>
        public Tutorial.ITutorialStepCondition ParseStepConditionFromXml( ZenmevelXMLElement node, Tutorial.TutorialStep step )
        {
            string type = node.GetStringAndComplainIfMissing( "type" );
            switch ( type )
            {
                case "ViewMode":
                    TutorialStepCondition_ViewMode viewMode = new TutorialStepCondition_ViewMode();
                    node.FillEnum<GameViewMode>( "view_mode", ref viewMode.ViewMode, true );
                    return viewMode;
                case "GameSecondsPassed":
                    TutorialStepCondition_GameSecondsPassed seconds = new TutorialStepCondition_GameSecondsPassed();
                    node.Fill( "seconds", ref seconds.Seconds, true );
                    return seconds;
            }
            ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Unknown tutorial step condition type '" + type + "'", Verbosity.ShowAsError );
            return null;
        }

        /// <summary>
        /// The step's text with each {InputActionName} replaced by the keys bound to that action,
        /// so the text follows the player's bindings.
        /// </summary>
        public string ParseFinalTextToShowFromTutorialStep( Tutorial.TutorialStep step )
        {
            string text = step.TextToShow;
            for ( int i = 0; i < InputActionTypeDataTable.Instance.Rows.Count; i++ )
            {
                InputActionTypeData action = InputActionTypeDataTable.Instance.Rows[i];
                text = text.Replace( "{" + action.InternalName + "}", action.GetHumanReadableKeyCombo() );
            }
            return text;
        }
    }
}
