/*
 * Runs one on-screen window that has no drawing of its own. DoInit clones a canvas and caches its
 * parts. Each OnUpdateWindow asks the controller whether to show and enables the canvas to match.
 * It then keeps the controller in one of two static lists of shown windows, depending on whether
 * it blocks normal input. While visible, it runs a directive pass: reset the flags, let the
 * controller declare its controls, then create and destroy elements to match, before updating
 * every element. The mouseover pass reuses the visibility from the last OnUpdateWindow. The
 * volatile-data pass asks the controller directly.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Xml.Schema;

namespace IxsaTia
{
    /// <summary>
    /// This class can represent a window shown on screen, but it does NOT have a TextMeshPro bit drawing things... instead, it chews up updates every so often and populates real actual UI elements
    /// It's expected that real actual UI elements are ones that use TextMeshPro or unity UI, and specifically NOT Text.
    /// </summary>
    public class ZenmevelUI_Window: ZenmevelDynamicTableRow
    {
        /// <summary>
        /// These canvas fields are null until DoInit runs.
        /// </summary>
        public Canvas Canvas;
        public GameObject CanvasGO;
        public Transform CanvasT;
        /// <summary>
        /// Starts as the canvas transform, so controls are parented there unless something changes
        /// it.
        /// </summary>
        public Transform ParentTForControlAdditions;
        public RectTransform CanvasRT;
        /// <summary>
        /// While this is null the update passes return early, and the volatile pass logs one error.
        /// </summary>
        public IZenmevelUI_Window_Controller Controller;

        /// <summary>
        /// Used together with TypeName when building directives from XML, to load the type that
        /// controller type names are resolved against.
        /// </summary>
        public string DllName = string.Empty;
        public string TypeName = string.Empty;

        private bool hasDoneInit = false;
        /// <summary>
        /// Starts true, so a first SetActiveIfNeeded(true) leaves Canvas.enabled untouched and a
        /// first call with false disables it.
        /// </summary>
        public bool IsConsideredActive = true;
        /// <summary>
        /// Ensures the null-controller error is logged only once per window.
        /// </summary>
        private bool IsWindowConsideredDead = false;
        /// <summary>
        /// Visibility from the most recent OnUpdateWindow. The mouseover pass reads it, so that
        /// pass follows the update pass.
        /// </summary>
        private bool lastShouldShow;

        /// <summary>
        /// Holds elements created from directives as well as manual ones. Manual ones have no
        /// CreatedByCodeDirective and the directive pass ignores them.
        /// </summary>
        public readonly List<ZenmevelUI_Element> Elements = new();
        /// <summary>
        /// Persists across frames, so a directive with the same identifier maps back to the same
        /// element instead of creating a new one.
        /// </summary>
        public ZenmevelUI_SetOfCreateElementDirectives FreeFormDirectives = new();
        /// <summary>
        /// A non-zero value is added to the canvas's local z once, in DoInit. Changing it later has
        /// no effect on an existing canvas.
        /// </summary>
        public float CanvasZOffset = 0;
        /// <summary>
        /// Used only as a name prefix in DoInit, which gives names like "100_" followed by the
        /// internal name.
        /// </summary>
        public int CanvasSortOrder = 100;
        public readonly List<string> Tabs = new();

        public float RemainingTimeBeforeNextUpdate = 0;
        public float MinDeltaTimeBeforeUpdates = 0.05f;
        public float MaxDeltaTimeBeforeUpdates = 0.1f;
        /// <summary>
        /// -1 means no tab is selected.
        /// </summary>
        public int CurrentTabIndex = -1;
        public Rect CurrentWorldBounds;
        public bool IsXOrYDirty = false;
        public bool IsWidthOrHeightDirty = false;

        public readonly ZenmevelUI_AxisAlignment XAlignment;
        public readonly ZenmevelUI_AxisAlignment YAlignment;

        private float uiSpaceX;
        /// <summary>
        /// Setting the same value does nothing. Any change marks the position dirty.
        /// </summary>
        public float UISpaceX
        {
            get => uiSpaceX;
            set
            {
                if ( uiSpaceX == value ) return;
                uiSpaceX = value;

                IsXOrYDirty = true;
            }
        }

        private float uiSpaceY;

        public bool IsAutomaticPositioningDisabled = false;

        public float UISpaceY
        {
            get => uiSpaceY;
            set
            {
                if ( uiSpaceY == value ) return;
                uiSpaceY = value;

                IsXOrYDirty = true;
            }
        }

        private float uiSpaceWidth;
        /// <summary>
        /// A size change marks both flags, because a new size can move the window as well.
        /// </summary>
        public float UISpaceWidth
        {
            get => uiSpaceWidth;
            set
            {
                if ( uiSpaceWidth == value ) return;
                uiSpaceWidth = value;

                IsWidthOrHeightDirty = true;
                IsXOrYDirty = true;
            }
        }

        private float uiSpaceHeight;
        public float UISpaceHeight
        {
            get => uiSpaceHeight;
            set
            {
                if ( uiSpaceHeight == value ) return;
                uiSpaceHeight = value;

                IsWidthOrHeightDirty = true;
                IsXOrYDirty = true;
            }
        }

        /// <summary>
        /// Both axes start aligned to the minimum of the screen.
        /// </summary>
        public ZenmevelUI_Window()
        {
            XAlignment = new ZenmevelUI_AxisAlignment( ZenmevelUI_Axis.X );
            XAlignment.Type = ZenmevelUI_AxisAlignmentType.MinimumOfScreen;

            YAlignment = new ZenmevelUI_AxisAlignment( ZenmevelUI_Axis.Y );
            YAlignment.Type = ZenmevelUI_AxisAlignmentType.MinimumOfScreen;
        }

        #region Initializing
        /// <summary>
        /// Calls Object.Instantiate on the canvas that we made to copy, in order to populate the fields in this class
        /// </summary>
        public void DoInit()
        {
            // Guarded so the canvas is cloned only once, however often this is called.
            if ( hasDoneInit ) return;

            hasDoneInit = true;

            CanvasGO = UnityEngine.Object.Instantiate( ZenmevelUI.Instance.CanvasToCopy_Main, ZenmevelUI.Instance.CanvasParentTransform_Main );
            Canvas = CanvasGO.GetComponent<Canvas>();

            CanvasT = CanvasGO.transform;
            ParentTForControlAdditions = CanvasT;
            // Skipped when the offset is zero, so the copied canvas keeps its original z.
            if ( CanvasZOffset != 0 )
            {
                Vector3 localPos = CanvasT.localPosition;
                localPos.z += CanvasZOffset;
                CanvasT.localPosition = localPos;
            }
            CanvasRT = (RectTransform)CanvasT;
            // Takes the cloned canvas's rect as the starting bounds.
            CurrentWorldBounds = CanvasRT.rect;

            CanvasGO.name = CanvasSortOrder + "_" + InternalName;
            Canvas.worldCamera = ZenmevelUI.Instance.guiCamera;
            if ( Canvas.worldCamera == null )
                Debug.LogError( "Blank worldcamera on canvas!" );
        }

        /// <summary>
        /// Changes Canvas.enabled only on transitions. It needs DoInit to have run first, so that
        /// Canvas exists.
        /// </summary>
        public void SetActiveIfNeeded( bool shouldBeActive )
        {
            if ( IsConsideredActive == shouldBeActive ) return;
            IsConsideredActive = shouldBeActive;

            Canvas.enabled = shouldBeActive;
        }
        #endregion

        #region Updating
        /// <summary>
        /// Updates all the time, even if nothing there is visible.  Update volatile data on the main thread.
        /// </summary>
        public void OnUpdateWindow( float AddedDeltaTime )
        {
            float deltaTimeToUse = AddedDeltaTime;

            if ( Controller == null )
                return; //Just wait

            // The console or the global hide override also hides the window, even when the
            // controller wants it drawn.
            bool shouldShow = Controller.GetShouldDrawThisFrame() && !ZenmevelUI.Instance.ShowingConsole && !ZenmevelUI.Instance.OverrideHideAllWindows;
            lastShouldShow = shouldShow;
            SetActiveIfNeeded( shouldShow );

            // Each controller is kept in exactly one of the two shown lists while visible and
            // removed once hidden. The Contains checks keep it from being added twice.
            if ( Controller.PreventsNormalInputHandlers )
            {
                if ( shouldShow )
                {
                    if ( !ZenmevelUI.CurrentlyShownWindowsWith_PreventsNormalInputHandlers.Contains( Controller ) )
                        ZenmevelUI.CurrentlyShownWindowsWith_PreventsNormalInputHandlers.Add( Controller );
                }
                else
                {
                    if ( ZenmevelUI.CurrentlyShownWindowsWith_PreventsNormalInputHandlers.Contains( Controller ) )
                        ZenmevelUI.CurrentlyShownWindowsWith_PreventsNormalInputHandlers.Remove( Controller );
                }
            }
            else
            {
                if ( shouldShow )
                {
                    if ( !ZenmevelUI.CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers.Contains( Controller ) )
                        ZenmevelUI.CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers.Add( Controller );
                }
                else
                {
                    if ( ZenmevelUI.CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers.Contains( Controller ) )
                        ZenmevelUI.CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers.Remove( Controller );
                }
            }

            if ( !shouldShow )
            {
                //We are not visible, and should not update the UI.  If we were visible this would mean that we should process updates on the main thread, but we aren't, so downtime!
                return;
            }

            // Order matters. Flags are reset, the controller re-populates the directives it still
            // wants, and ApplyChanges destroys elements whose directive was not re-populated and
            // creates the new ones.
            FreeFormDirectives.PrepareForNewWritePass();
            Controller.PopulateFreeFormControls( FreeFormDirectives );
            FreeFormDirectives.ApplyChanges( this );

            // Runs after ApplyChanges, so newly created elements get their first update in the
            // same frame.
            for ( int i = 0; i < Elements.Count; i++ )
            {
                ZenmevelUI_Element element = Elements[i];
                element.UpdateFromUI( true, deltaTimeToUse );
            }
        }

        public void OnWindowHandleMouseoverchecksOnly()
        {
            if ( Controller == null )
                return; //Just wait

            // Hidden windows skip mouseover checks for their elements.
            if ( !lastShouldShow )
                return; //So do no processing if it is invisible

            for ( int i = 0; i < Elements.Count; i++ )
            {
                ZenmevelUI_Element element = Elements[i];
                element.HandleMouseoverchecksOnly();
            }
        }

        /// <summary>
        /// Pushes main-thread data into elements. It checks GetShouldDrawThisFrame directly, so a
        /// window hidden only by the console or the override still updates here.
        /// </summary>
        public void OnUpdateVolatileDataFromMainThread()
        {
            if ( Controller == null )
            {
                if ( !IsWindowConsideredDead )
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Controller was null for window.  DllName: "+DllName+"   TypeName: "+TypeName, Verbosity.ShowAsError);
                    IsWindowConsideredDead = true;
                }
            }
            else
            {
                if ( !Controller.GetShouldDrawThisFrame() )
                    return; //No need to update then

                for ( int i = 0; i < Elements.Count; i++ )
                {
                    ZenmevelUI_Element element = Elements[i];
                    element.OnUpdateVolatileDataFromMainThread();
                }
            }
        }

        /// <summary>
        /// Runs for every element with no visibility or controller check.
        /// </summary>
        public void OnMainThreadUpdate()
        {
            for ( int i = 0; i < Elements.Count; i++ )
            {
                ZenmevelUI_Element element = Elements[i];
                element.OnMainThreadUpdate();
            }
        }
        #endregion
    }
}
