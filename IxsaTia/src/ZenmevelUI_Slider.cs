/*
 * Wraps a Unity Slider and connects it to an IZenmevelUI_Slider_Controller. Initialize hooks
 * onValueChanged so each new value goes to the controller's OnChange, and sets onClick so pointer
 * clicks reach HandleClick and then pick a sound from the result flags. Updates tick the
 * controller, report mouseover to it and stamp ZenmevelUI's mouse cycle, while the volatile pass
 * hands the element to the controller for any custom slider work.
 */
using static IxsaTia.Engine_Universal;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxsaTia
{
    /// <summary>
    /// An extended version of the basic Unity slider UI object
    /// </summary>
    public class ZenmevelUI_Slider : ZenmevelUI_Element, IPointerClickHandler
    {
        /// <summary>
        /// Shared by every slider and bumped in Initialize to number the names of prefab-built
        /// sliders.
        /// </summary>
        private static int CLASS_COUNT = 0;

        public Slider ReferenceSlider;

        /// <summary>
        /// Not serialized, so the defaults come from these initializers and can only be changed by
        /// the directive.
        /// </summary>
        [System.NonSerialized]
        public string ClickSoundEffect = "ButtonNormal";
        [System.NonSerialized]
        public string ClickDeniedSoundEffect = "ButtonDenied";

        /// <summary>
        /// Once any null has been logged, later null controllers on this slider are not logged
        /// again.
        /// </summary>
        private bool hasLoggedNull = false;

        public override bool Initialize()
        {
            Type = ZenmevelUI_ElementType.Slider;

            // Sliders from custom UI keep their existing name and do not advance CLASS_COUNT.
            if ( !IsFromCustomUIInsteadOfPrefab )
                ElementName = base.name = NonsimName + " " + (++CLASS_COUNT);

            if ( ReferenceSlider == null )
                return false;

            onClick = OnClick;

            // Removing first means repeated Initialize calls leave OnChange registered exactly
            // once.
            ReferenceSlider.onValueChanged.RemoveListener( OnChange );
            ReferenceSlider.onValueChanged.AddListener( OnChange );

            return base.Initialize();
        }
        /// <summary>
        /// Runs on every value change, including setting Slider.value from code; the controller is
        /// cast without a null check.
        /// </summary>
        private void OnChange( float NewValue )
        {
            IZenmevelUI_Slider_Controller controllerTyped = (IZenmevelUI_Slider_Controller)Controller;
            controllerTyped.OnChange( NewValue );
        }
        public override void SetupForPrefabOnly()
        {
            if ( ReferenceSlider == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null ReferenceSlider! " + NonsimName, Verbosity.DoNotShow);
                return;
            }
        }

        public override void OnUpdate_Subclass( float DeltaTime )
        {
            if ( !IsConsideredInitialized )
                return;

            if ( Controller == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
                }
                return;
            }
            Controller.OnUpdate();

            // Stamping the cycle tells ZenmevelUI that the mouse was over some mouse-handling
            // element on this cycle.
            if ( LastHadMouseWithin )
            {
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;
                IZenmevelUI_Slider_Controller controllerTyped = (IZenmevelUI_Slider_Controller)Controller;
                controllerTyped.HandleMouseover();
            }
        }

        /// <summary>
        /// Unlike OnUpdate_Subclass, this stamps the cycle without needing a controller.
        /// </summary>
        public override void OnUpdateNonThrottled_Subclass()
        {
            if ( !IsConsideredInitialized )
                return;

            if ( LastHadMouseWithin )
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;
        }

        public override void OnUpdateVolatileDataFromMainThread()
        {
            if ( !IsConsideredInitialized )
                return;

            if ( Controller == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
                }
                return;
            }

            IZenmevelUI_Slider_Controller controllerTyped = (IZenmevelUI_Slider_Controller)Controller;
            // Passes the element itself so the controller can reach ReferenceSlider.
            controllerTyped.DoAnyCustomSliderStuffFromVolatile( this );
        }

        public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive )
        {
            // Null or empty names in the directive keep the defaults.
            if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 )
                ClickSoundEffect = directive.ClickSoundEffect;
            if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 )
                ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
        }

        /// <summary>
        /// A null controller yields None; a controller of another type fails at the cast.
        /// </summary>
        private MouseHandlingResult OnClick( PointerEventData eventData )
        {
            GameSpecificEngine.RegisterThatNextMouseUpShouldBeIgnored(); //only applies on mobile
            IZenmevelUI_Slider_Controller controllerTyped = (IZenmevelUI_Slider_Controller)Controller;
            MouseHandlingResult result = MouseHandlingResult.None;
            if ( controllerTyped != null )
                result = controllerTyped.HandleClick( MouseHandlingInput.CreateFromUnityInput(eventData) );

            return result;
        }


        /// <summary>
        /// Assigned in Initialize, so clicks before that are ignored by OnPointerClick.
        /// </summary>
        public MouseHandlingDelegate onClick;
        // referenced by sliders when they get a click event
        public void OnPointerClick( PointerEventData eventData )
        {
            if ( onClick == null )
                return;

            MouseHandlingResult result = onClick( eventData );
            // Example: DoNotPlayClickSound | PlayClickDeniedSound plays the denied sound,
            // DoNotPlayClickSound alone plays nothing, and PlayClickDeniedSound alone still plays
            // the normal click.
            if ( ( result & MouseHandlingResult.DoNotPlayClickSound ) != MouseHandlingResult.DoNotPlayClickSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickSoundEffect );
            else if ( ( result & MouseHandlingResult.PlayClickDeniedSound ) == MouseHandlingResult.PlayClickDeniedSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickDeniedSoundEffect );
        }

    }
}
