using UnityEngine;

using IxsaTia;

namespace LanriMex
{
    /// <summary>
    /// Base for a drawn link between two planets.
    /// </summary>
    public abstract class GalaxyMapPlanetLinkBase
    {
        public enum WarningLevel : int
        {
            None = 0,
            WarpGateActive = 1,
            IncomingWave = 2,
            // The link visual reads these names: an active warp gate means waves may come.
            PotentialWaves = WarpGateActive,
            IncomingWaves = IncomingWave
        }

        public Planet PlanetOne;
        public Planet PlanetTwo;

        #region general functions
        /// <summary>
        /// Hover state is kept alive by setting it every frame; reading it after more than two
        /// missed update cycles yields null.
        /// </summary>
        private static GalaxyMapPlanetLinkBase _CurrentlyHoveredOver;
        private static int RealtimeLastSet_CurrentlyHoveredOver;
        public static GalaxyMapPlanetLinkBase CurrentlyHoveredOver
        {
            get
            {
                if ( ZenmevelUI.UpdateCycle - RealtimeLastSet_CurrentlyHoveredOver > 2 )
                    _CurrentlyHoveredOver = null; //if it hasn't been refreshed in two update cycles, just clear it out
                return _CurrentlyHoveredOver;
            }
            set
            {
                // Only a non-null value clears other tooltips, but setting null still refreshes
                // the timestamp.
                if ( value != null )
                    Engine_AIW2.InvokeOnClearTooltips(); //Clears all other tooltips whenever a new tooltip comes up.
                RealtimeLastSet_CurrentlyHoveredOver = ZenmevelUI.UpdateCycle;
                _CurrentlyHoveredOver = value;
            }
        }

        public abstract void RenderLink();
        protected GalaxyMapPlanetLinkBase() { }
        public bool HumansHaveAnyKnowledgeOf
        {
            get
            {
                // A link missing either planet counts as known, so it is always shown.
                if ( PlanetOne == null || PlanetTwo == null )
                    return true;//the exploration galaxy doesn't have this set, so can't know. It is only visualization
                return ( PlanetOne.IntelLevel >= PlanetIntelLevel.Discovered ) && ( PlanetTwo.IntelLevel >= PlanetIntelLevel.Discovered );
            }
        }
        private void SetVisibilityToHumans( bool ShouldBeVisible )
        {
            //this isn't needed for this version
        }
        #endregion
        public abstract void SetColor( Color color );
        public abstract void SetThicknessMultiplier( float multiplier );
        public abstract void SetShouldPlanetLinkBeDottedStyle( bool YesDotted );
        public abstract void SetWarningMode( WarningLevel value, bool forwardDirection );
        public abstract void SetWaveLaunchTime( int waveLaunchTime );
    }
}
