/*
 * Shows controller-supplied text through a wrapper around a TextMeshPro component. Initialize
 * builds the wrapper and hooks clicks. The main-thread volatile pass has the controller write
 * characters into the wrapper's buffer. The update pass then runs the controller and the wrapper
 * and can refit the rect's height to the text, hiding the rect while the text is empty. Clicks go
 * to the controller, and the flags in its result decide which click sound plays.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro; //need this for TextMeshPro

namespace IxsaTia
{
    /// <summary>
    /// This allows for displaying a piece of text that will be re-sent to TMPro only when the text changes, with most handling handled generically
    /// </summary>
    public class ZenmevelUI_Text : ZenmevelUI_Element
        , IPointerClickHandler
    {
        #region Initialization
        #region Instance field declarations
        /// <summary>
        /// Null until Initialize creates it around ReferenceText. The update methods check it
        /// before use.
        /// </summary>
        private ZenmevelUIWrapperedTMProText Text;
        public TextMeshProUGUI ReferenceText;
        public UnityEngine.UI.Image ReferenceBackgroundImageOptional;
        /// <summary>
        /// These defaults are replaced by directive values only when the directive's strings are
        /// non-empty.
        /// </summary>
        public string ClickSoundEffect = "ButtonNormal";
        public string ClickDeniedSoundEffect = "ButtonDenied";
        /// <summary>
        /// When true, every update pass with a controller and a wrapper calls
        /// DoSizingOfRelevantRectHeightToText.
        /// </summary>
        public bool SizeRelevantRectHeightToText = false;
        /// <summary>
        /// When true, the volatile pass never pulls new text from the controller.
        /// </summary>
        public bool SkipGetText = false;
        /// <summary>
        /// Copied from the directive. Initialize applies it to ReferenceText only for elements
        /// built from a prefab.
        /// </summary>
        private TextAlignmentOptions TextAlignment;
        /// <summary>
        /// With this set, sizing also writes the new height to this element's UISpaceHeight.
        /// </summary>
        [System.NonSerialized]
        public bool SizeRelevantRectHeightToText_SetMyUISpaceHeightAlso = false;
        /// <summary>
        /// With this set, sizing also copies this element's UISpaceHeight to the window's
        /// UISpaceHeight.
        /// </summary>
        [System.NonSerialized]
        public bool SizeRelevantRectHeightToText_SetWindowUISpaceHeightAlso = false;
        // The string that SizeRelevantRectHeightToText was last based upon
        private string lastTextForSizing = "glorble";
        /// <summary>
        /// Tracks whether RelevantRect's game object was deactivated for empty text, so SetActive
        /// is called only on transitions.
        /// </summary>
        private bool wasDisabled = false;

        #endregion
        /// <summary>
        /// Limits the null messages to one per instance. Failures in Initialize and
        /// SetupForPrefabOnly also set it, which then silences the later update messages.
        /// </summary>
        private bool hasLoggedNull = false;
        /// <summary>
        /// Shared by all instances. It gives each prefab-built text element a distinct number in
        /// its name. The first gets 1, because of the pre-increment below.
        /// </summary>
        private static int CLASS_COUNT = 0;

        /// <summary>
        /// Assigned in Initialize. Until then OnPointerClick returns without doing anything.
        /// </summary>
        public MouseHandlingDelegate onClick;
        #endregion
        #region Utility
        /// <summary>
        /// Returns false without calling the base Initialize when no wrapper is produced. Otherwise
        /// the element ends up with its type set, a wrapper, a click handler and the base setup.
        /// </summary>
        public override bool Initialize()
        {
            Type = ZenmevelUI_ElementType.TextLabel;

            if ( !IsFromCustomUIInsteadOfPrefab )
            { //if we are not using custom code to generate the UI, then we need to do standard setup
                ElementName = name = NonsimName + " " + ( ++CLASS_COUNT ); //set this up.
                // A font size of zero or less keeps the size already set on the prefab.
                if ( FontSize > 0 ) ReferenceText.fontSize = FontSize;
                ReferenceText.alignment = TextAlignment;
            }

            // The wrapper gets this element and the TextMeshPro component, and the background
            // image is passed on to it right after.
            Text = ZenmevelUIWrapperedTMProText.Create( ReferenceText, this );
            Text.ReferenceImage = ReferenceBackgroundImageOptional;

            if ( Text == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text! " + ElementName, Verbosity.DoNotShow );
                return false;
            }

            onClick = OnClick;

            return base.Initialize();
        }
        /// <summary>
        /// Empty sound names keep the defaults above. Alignment is always overwritten, which
        /// includes the directive's default of Left.
        /// </summary>
        public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive )
        {
            if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 ) ClickSoundEffect = directive.ClickSoundEffect;
            if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 ) ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
            TextAlignment = directive.TextAlignment;
        }
        private MouseHandlingResult OnClick( PointerEventData eventData )
        {
            // Registered before the controller is consulted, so the mouse-up after this click is
            // ignored even when there is no controller.
            Engine_Universal.GameSpecificEngine.RegisterThatNextMouseUpShouldBeIgnored();

            // This cast throws if Controller is not an IZenmevelUI_Text_Controller, so the null
            // check that follows only covers a missing controller.
            IZenmevelUI_Text_Controller typedController = (IZenmevelUI_Text_Controller)Controller;
            // Stays None when there is no controller. With None the default click sound plays.
            MouseHandlingResult retVal = MouseHandlingResult.None;
            if ( typedController != null )
                retVal = typedController.HandleClick( MouseHandlingInput.CreateFromUnityInput( eventData ) );

            return retVal;
        }
        public void OnPointerClick( PointerEventData eventData )
        {
            if ( onClick == null ) return;

            MouseHandlingResult result = onClick( eventData );

            // The normal sound plays unless DoNotPlayClickSound is set. The denied sound needs
            // both DoNotPlayClickSound and PlayClickDeniedSound. PlayClickDeniedSound alone still
            // plays the normal sound.
            if ( ( result & MouseHandlingResult.DoNotPlayClickSound ) != MouseHandlingResult.DoNotPlayClickSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickSoundEffect );
            else if ( ( result & MouseHandlingResult.PlayClickDeniedSound ) == MouseHandlingResult.PlayClickDeniedSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickDeniedSoundEffect );
        }
        #endregion
        #region Initialization from Prefab
        /// <summary>
        /// Blanks the prefab's text so nothing shows before the first buffer write. A missing
        /// ReferenceText is logged once.
        /// </summary>
        public override void SetupForPrefabOnly()
        {
            if ( ReferenceText == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceText! " + NonsimName, Verbosity.DoNotShow );
            }
            else
            {
                ReferenceText.text = string.Empty; //but keep it blank when doing the managed window approach
            }
        }
        #endregion
        #region Updating
        public override void OnUpdate_Subclass( float DeltaTime )
        {
            // ApplyChanges sets IsConsideredInitialized right after Initialize. Elements without
            // it skip this pass.
            if ( !IsConsideredInitialized ) return;

            if ( Controller == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
                }
            }
            else if ( Text == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text!" + ElementName, Verbosity.DoNotShow );
                }
            }
            else
            {
                // The controller updates first and then the wrapper, so the sizing below reads the
                // text as the wrapper holds it after this frame's update.
                Controller.OnUpdate();
                Text.OnUpdate();

                if ( SizeRelevantRectHeightToText )
                    DoSizingOfRelevantRectHeightToText();
            }
        }
        public string GetCurrentText()
        {
            return Text.GetCurrentText();
        }
        /// <summary>
        /// Does work only when the text differs from the text it last sized for. Empty text
        /// deactivates the rect and sets UISpaceHeight to 0. Otherwise the rect is reactivated if
        /// needed and its height is fitted to the text at its current width.
        /// </summary>
        public void DoSizingOfRelevantRectHeightToText()
        {
            string currentText = GetCurrentText();
            if ( lastTextForSizing == currentText ) return;

            lastTextForSizing = currentText;

            if ( currentText.Length == 0 )
            {
                if ( !wasDisabled )
                {
                    wasDisabled = true;
                    ( (Transform)RelevantRect ).gameObject.SetActive( false );
                    // Done only on the transition to empty, so an element that stays empty is not
                    // set again.
                    UISpaceHeight = 0;
                }
            }
            else
            {
                if ( wasDisabled )
                {
                    wasDisabled = false;
                    ( (Transform)RelevantRect ).gameObject.SetActive( true );
                }

                Vector2 newSizing = RelevantRect.sizeDelta;
                // Width is kept and only height is recalculated. A rect 300 wide gets the
                // preferred height of the text wrapped at 300.
                newSizing.y = ZenmevelUI.Instance.CalculatePreferredHeightOfTextMeshProUGUIText( ReferenceText,
                    newSizing.x );

                RelevantRect.sizeDelta = newSizing;
                if ( SizeRelevantRectHeightToText_SetMyUISpaceHeightAlso )
                {
                    //We want to avoid the guaranteed IsPositionOrSizeDirty thing
                    bool oldFlag = IsPositionOrSizeDirty;

                    // The UISpaceHeight setter marks the position or size dirty, so the previous
                    // flag value is restored after it.
                    UISpaceHeight = newSizing.y;

                    //this will be set to TRUE by the above, but it is technically a bug if we get that... so let's suppress it
                    IsPositionOrSizeDirty = oldFlag;
                }
                // This copies this element's UISpaceHeight, which holds the new height only when
                // SetMyUISpaceHeightAlso is also set.
                if ( SizeRelevantRectHeightToText_SetWindowUISpaceHeightAlso )
                    Window.UISpaceHeight = UISpaceHeight;
            }
        }

        /// <summary>
        /// True when the text has changed since the last sizing pass, meaning
        /// DoSizingOfRelevantRectHeightToText would still do work.
        /// </summary>
        public bool GetDoesHaveSizingLeftToDo()
        {
            string currentText = GetCurrentText();
            if ( lastTextForSizing == currentText ) return false;

            return true;
        }

        /// <summary>
        /// Pulls fresh text from the controller, but only once the element is initialized, both
        /// controller and wrapper exist, SkipGetText is off and SkipGetTextUntilTime has passed.
        /// </summary>
        public override void OnUpdateVolatileDataFromMainThread()
        {
            if ( !IsConsideredInitialized ) return;

            if ( Controller == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
                }
            }
            else if ( Text == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text! " + ElementName, Verbosity.DoNotShow );
                }
            }
            else if ( !SkipGetText && ZenmevelTime.TimeSinceStartF > SkipGetTextUntilTime )
            {
                // The start, controller write and finish steps must run in this order. Start hands
                // out the buffer, the controller fills all of it, and finish completes the write
                // to the wrapper.
                ZenmevelDoubleCharacterBuffer CharsArray =
                    Text.StartWritingToBuffer(); //we are about to overwrite the entire previous buffer, so let's go ahead and clear it out.
                // The cast requires the controller to implement the text controller interface.
                IZenmevelUI_Text_Controller typedController = (IZenmevelUI_Text_Controller)Controller;
                typedController.GetTextToShowFromVolatile( CharsArray );

                Text.FinishWritingToBuffer();
            }
        }
        #endregion
    }
}
