/*
 * Base component for a planet's galaxy-map object. It keeps the related Planet, its link lines, a
 * selection flag and three cached label strings, and leaves the drawing to subclass hooks. Each
 * text setter stores the new value and calls its Internal hook only when the value differs, so
 * subclasses redraw labels only on change and read the cached fields. The pool members record
 * which pool handed the object out, and return it there or destroy it when no pool is set.
 */
using UnityEngine;

using IxsaTia;
using System;
using System.Collections.Generic;

namespace LanriMex
{
    /// <summary>
    /// This class is the one for the objects to show up on the galaxy map.
    /// </summary>

    public abstract class GalaxyMapPlanetBase : MonoBehaviour, IZenmevelGameObjectResourcePoolable
    {
        [NonSerialized]
        public Planet RelatedPlanet = null;
        [NonSerialized]
        public readonly List<GalaxyMapPlanetLinkBase> GalaxyMapLines = new List<GalaxyMapPlanetLinkBase>();
        [NonSerialized]
        public ZenmevelGameObjectResourcePool Pool = null;

        public bool lastWasDarkened = false;
        protected bool amISelected = false;

        protected string currentPlanetNameText = string.Empty;
        protected string currentLeftText = string.Empty;
        protected string currentRightText = string.Empty;

        /// <summary>
        /// This only records the flag; subclasses read amISelected when they update their visuals.
        /// </summary>
        public void SetSelectionRingShown( bool ShouldBeShown )
        {
            amISelected = ShouldBeShown;
        }

        public void UpdateGalaxyMapVisualsIfNeeded( bool IsTextHidden, bool AreIconsHidden )
        {
            if ( RelatedPlanet == null )
                return;
            UpdateEntitiesShownAtPlanet( IsTextHidden, AreIconsHidden );
        }

        private void UpdateEntitiesShownAtPlanet( bool IsTextHidden, bool AreIconsHidden )
        {
            Planet planet = RelatedPlanet;
            if ( planet == null )
                return;
            UpdateEntitiesShownAtPlanetInternal( planet, IsTextHidden, AreIconsHidden );
        }
        protected abstract void UpdateEntitiesShownAtPlanetInternal( Planet planet, bool IsTextHidden, bool AreIconsHidden );

        public string GetPlanetNameText()
        {
            return currentPlanetNameText;
        }
        public void SetPlanetNameText( string Text )
        {
            // Unchanged text returns here, so the subclass hook runs only on a real change. A null
            // input compared with the initial empty string counts as a change.
            if ( this.currentPlanetNameText == Text )
                return;
            this.currentPlanetNameText = Text;
            SetPlanetNameTextInternal();
        }
        protected abstract void SetPlanetNameTextInternal();

        public string GetLeftText()
        {
            return currentLeftText;
        }
        public void SetLeftText( string Text )
        {
            if ( this.currentLeftText == Text )
                return;
            this.currentLeftText = Text;
            SetLeftTextInternal();
        }
        protected abstract void SetLeftTextInternal();

        public string GetRightText()
        {
            return currentRightText;
        }
        public void SetRightText( string Text )
        {
            if ( this.currentRightText == Text )
                return;
            this.currentRightText = Text;
            SetRightTextInternal();
        }
        protected abstract void SetRightTextInternal();

        #region IZenmevelGameObjectResourcePoolable
        public void Activate( ZenmevelGameObjectResourcePool fromPool )
        {
            this.Pool = fromPool;
        }
        public void DeactivateAndReturnToPool()
        {
            // Because Pool is cleared after the put-back, a second call without a new Activate
            // takes the else branch and destroys the GameObject.
            if ( this.Pool != null )
            {
                this.Pool.PutBackInPoolRightAway( this );
                this.Pool = null;
            }
            else
                GameObject.Destroy( this.gameObject );
        }
        public GameObject GetGameObject()
        {
            return this.gameObject;
        }
        public bool GetIsToUseSharedPool()
        {
            return false;
        }
        /// <summary>
        /// This is empty, so a pool's prototype preprocessing step changes nothing for planet
        /// objects.
        /// </summary>
        public void DoPrototypeOnlyPreprocessing( GameEntityTypeData RelatedTypeData )
        {

        }
        #endregion
    }
}
