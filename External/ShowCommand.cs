using System.Collections.Generic;
using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the objectives window, the main menu's tips, the notification
    /// bar and the screen, none of which is drawn here.
    /// </summary>
    public class ShowCommand
    {
        /// <summary>
        /// Prints one line each: the objectives by category, built in full as the objectives window
        /// asks for them while it is open (not only their count); the main menu's tips; the
        /// notifications as NotificationNonSim.BuildListsForDisplay built them, newest first; the
        /// view mode and the texts of the windows shown.
        /// </summary>
        [Command( "show", "Shows the objectives, the main menu's tips, the notifications, or the view and the texts of the windows shown",
            "objectives | tips | notifications | screen" )]
        public static string Show( string What )
        {
            if ( ( What == "objectives" || What == "notifications" ) && Engine_Universal.RunStatus != RunStatus.Running )
                return "No game is running";
            List<string> lines = new List<string>();
            switch ( What )
            {
                case "objectives":
                    ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount = false;
                    ObjectiveGeneratorTable.Instance.RegenerateAllObjectives( Engine_AIW2.Instance.MainThreadContext );
                    ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount = true;
                    foreach ( ObjectiveCategory category in ObjectiveCategoryTable.SortedCategories )
                        foreach ( ActualObjective objective in category.ActualObjectives_Display )
                            lines.Add( category.DisplayName + ": " + objective.DisplayName );
                    break;
                case "tips":
                    foreach ( Tip tip in TipCategoryTable.MainMenuTips )
                        lines.Add( tip.FullText );
                    break;
                case "notifications":
                    foreach ( NotificationNonSim notification in Engine_AIW2.NonSimNotificationList_Display.GetInUseList() )
                        lines.Add( notification.StringForComparison1 );
                    break;
                case "screen":
                    lines.Add( "View: " + Engine_AIW2.Instance.CurrentGameViewMode );
                    foreach ( ZenmevelUI_Window window in ZenmevelUI_WindowTable.Instance.Rows )
                        foreach ( ZenmevelUI_Element element in window.Elements )
                            if ( window.Canvas.enabled && element is ZenmevelUI_Text text )
                                lines.Add( window.InternalName + ": " + text.ReferenceText.text );
                    break;
                default:
                    return "Unknown list: " + What;
            }
            return lines.Count > 0 ? string.Join( "\n", lines ) : "None";
        }
    }
}
