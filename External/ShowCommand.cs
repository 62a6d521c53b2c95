using System;
using System.Collections.Generic;
using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the objectives window, the main menu's tips, the notification
    /// bar and the screen, none of which is drawn here, and for a click on an objective or a
    /// notification.
    /// </summary>
    public class ShowCommand
    {
        /// <summary>
        /// Prints one line each: the objectives by category, built in full as the objectives window
        /// asks for them while it is open (not only their count); the main menu's tips; the
        /// notifications as NotificationNonSim.BuildListsForDisplay built them, newest first; the
        /// view mode and the texts of the windows shown. Objectives and notifications are numbered,
        /// and "objective N" or "notification N" clicks the one of that number.
        /// </summary>
        [Command( "show", "Shows the objectives, the main menu's tips, the notifications, or the view and the texts of the windows shown; clicks an objective or notification by its number",
            "objectives | objective N | tips | notifications | notification N | screen" )]
        public static string Show( string What )
        {
            if ( ( What.StartsWith( "objective" ) || What.StartsWith( "notification" ) ) && Engine_Universal.RunStatus != RunStatus.Running )
                return "No game is running";
            string[] words = What.Split( new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
            string clicked = words.Length == 2 ? words[1] : null;
            List<string> lines = new List<string>();
            List<Action> clicks = new List<Action>();
            switch ( clicked != null ? words[0] + " N" : What )
            {
                case "objectives":
                case "objective N":
                    ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount = false;
                    ObjectiveGeneratorTable.Instance.RegenerateAllObjectives( Engine_AIW2.Instance.MainThreadContext );
                    ObjectiveGenerator.ShouldOnlyGenerateObjectiveCount = true;
                    foreach ( ObjectiveCategory category in ObjectiveCategoryTable.SortedCategories )
                    {
                        foreach ( ActualObjective objective in category.ActualObjectives_Display )
                        {
                            lines.Add( lines.Count + 1 + ". " + category.DisplayName + ": " + objective.DisplayName );
                            clicks.Add( delegate () { Click( objective ); } );
                        }
                    }
                    break;
                case "tips":
                    foreach ( Tip tip in TipCategoryTable.MainMenuTips )
                        lines.Add( tip.FullText );
                    break;
                case "notifications":
                case "notification N":
                    foreach ( NotificationNonSim notification in Engine_AIW2.NonSimNotificationList_Display.GetInUseList() )
                    {
                        lines.Add( lines.Count + 1 + ". " + notification.StringForComparison1 );
                        clicks.Add( delegate () { notification.HandleClick(); } );
                    }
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
            if ( clicked != null )
            {
                int number;
                if ( !int.TryParse( clicked, out number ) || number < 1 || number > clicks.Count )
                    return "No " + words[0] + " " + clicked;
                clicks[number - 1]();
                return "Clicked " + lines[number - 1];
            }
            return lines.Count > 0 ? string.Join( "\n", lines ) : "None";
        }

        /// <summary>
        /// What the objectives window does on a click: the objective's own handler, or centring
        /// on the entity or planet its click behaviour names.
        /// </summary>
        private static void Click( ActualObjective Objective )
        {
            switch ( Objective.ClickBehavior )
            {
                case ObjectiveClickBehavior.UseClickHandler:
                    Objective.ClickHandler( Objective );
                    break;
                case ObjectiveClickBehavior.CenterOnRelatedEntity1:
                    ObjectiveGenerator.CenteringHelper( Objective.RelatedEntity1.Planet, Objective.RelatedEntity1 );
                    break;
                case ObjectiveClickBehavior.CenterOnRelatedEntity1Planet:
                    ObjectiveGenerator.CenteringHelper( Objective.RelatedEntity1.Planet, null );
                    break;
                case ObjectiveClickBehavior.CenterOnRelatedEntity2:
                    ObjectiveGenerator.CenteringHelper( Objective.RelatedEntity2.Planet, Objective.RelatedEntity2 );
                    break;
                case ObjectiveClickBehavior.CenterOnRelatedEntity2Planet:
                    ObjectiveGenerator.CenteringHelper( Objective.RelatedEntity2.Planet, null );
                    break;
                case ObjectiveClickBehavior.CenterOnRelatedPlanet1:
                    ObjectiveGenerator.CenteringHelper( Objective.RelatedPlanet1, null );
                    break;
            }
        }
    }
}
