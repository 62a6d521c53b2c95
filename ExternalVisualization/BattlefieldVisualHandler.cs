using IxsaTia;
using IxsaTia.UnitermData;
using LanriMex;
using UnityEngine;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// Shows the victory or loss scene once the game has concluded, until the player clicks
    /// continue; a new game shows it again when that one concludes.
    /// </summary>
    public class BattlefieldVisualHandler : IBattlefieldVisualHandler
    {
        private bool hasClickedContinue;

        public void Init()
        {
            hasClickedContinue = false;
        }

        public void RunUpdate()
        {
            CampaignConclusionType conclusion = World.Instance.ConclusionType;
            if ( conclusion == CampaignConclusionType.None )
                hasClickedContinue = false;
            SetShown( ZenmevelVisualOrganizer.Instance.VictorySceneParent, conclusion == CampaignConclusionType.Victory && !hasClickedContinue );
            SetShown( ZenmevelVisualOrganizer.Instance.LossSceneParent, conclusion == CampaignConclusionType.Loss && !hasClickedContinue );
        }

        public void ClickContinueAfterLossOrVictory()
        {
            hasClickedContinue = true;
            SetShown( ZenmevelVisualOrganizer.Instance.VictorySceneParent, false );
            SetShown( ZenmevelVisualOrganizer.Instance.LossSceneParent, false );
        }

        /// <summary>
        /// The console's stand-in for the scene's continue button.
        /// </summary>
        [Command( "continue", "Goes on from the victory or loss scene" )]
        public static string Continue()
        {
            ZenmevelVisualOrganizer.Instance.ClickContinueAfterLossOrVictory();
            return "Continued";
        }

        private static void SetShown( Transform SceneParent, bool ShouldShow )
        {
            if ( SceneParent && SceneParent.gameObject.activeSelf != ShouldShow )
                SceneParent.gameObject.SetActive( ShouldShow );
        }
    }
}
