using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

namespace IxsaTia
{
    /// <summary>
    /// The host of the interface, held by the engine scene: it keeps the scene objects that
    /// windows build their canvases from, and the shared state that windows and elements read
    /// and write while they update.
    /// </summary>
    public class ZenmevelUI : MonoBehaviour
    {
        /// <summary>
        /// Set when the scene's component wakes.
        /// </summary>
        public static ZenmevelUI Instance;

        #region Shared by all windows and elements
        /// <summary>
        /// Shown windows whose controllers let the normal input handlers run. A window adds its
        /// controller while shown and removes it when hidden.
        /// </summary>
        public static readonly List<IZenmevelUI_Window_Controller> CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers = new List<IZenmevelUI_Window_Controller>();
        /// <summary>
        /// Shown windows whose controllers block the normal input handlers (PreventsNormalInputHandlers).
        /// </summary>
        public static readonly List<IZenmevelUI_Window_Controller> CurrentlyShownWindowsWith_PreventsNormalInputHandlers = new List<IZenmevelUI_Window_Controller>();

        /// <summary>
        /// Counts interface updates; hover states compare against it, e.g. an element the pointer
        /// left on cycle 50 still counts as hovered up to cycle 52.
        /// </summary>
        public static int UpdateCycle = 0;
        /// <summary>
        /// The UpdateCycle on which the pointer was last over an element that handles the mouse.
        /// </summary>
        public static int CycleOfLastMouseIsWithinSomeMousehandlingElement = 0;
        /// <summary>
        /// The UpdateCycle on which the pointer was last over a scrollable area, such as the
        /// options of an open dropdown.
        /// </summary>
        public static int CycleOfLastMouseOverAnyScrollableArea = 0;

        /// <summary>
        /// World units per interface unit, for the current screen size: a distance in interface
        /// units times this ratio gives world units, e.g. 10 at a ratio of 0.5 gives 5. 1 until
        /// something sets it.
        /// </summary>
        public static float ratioFromScreenSize = 1f;
        /// <summary>
        /// The screen sizes offered in the resolution setting, as width X and height Y; the
        /// setting stores an index into this list.
        /// </summary>
        public static readonly List<ZenmevelPoint> SupportedResolutions = new List<ZenmevelPoint>();
        #endregion

        #region Scene references
        /// <summary>
        /// The camera that draws the interface canvases.
        /// </summary>
        public Camera guiCamera;
        /// <summary>
        /// Where each window's canvas copy is placed.
        /// </summary>
        public Transform CanvasParentTransform_Main;
        /// <summary>
        /// The canvas that each window copies for itself.
        /// </summary>
        public GameObject CanvasToCopy_Main;
        #endregion

        #region Window visibility
        /// <summary>
        /// Hides every window while true, e.g. during the victory and loss screens.
        /// </summary>
        public bool OverrideHideAllWindows = false;
        /// <summary>
        /// Hides every window while the console is open.
        /// </summary>
        public bool ShowingConsole = false;
        #endregion

        #region Time
        /// <summary>
        /// The clock as taken once for the current update, so every reader in one update sees the
        /// same time; CurrentSecond and CurrentMillisecond are its parts.
        /// </summary>
        public DateTime CurrentNowUTC;
        public int CurrentSecond;
        public int CurrentMillisecond;

        /// <summary>
        /// Takes the clock for the current update.
        /// </summary>
        private void CaptureCurrentTime()
        {
            CurrentNowUTC = DateTime.UtcNow;
            CurrentSecond = CurrentNowUTC.Second;
            CurrentMillisecond = CurrentNowUTC.Millisecond;
        }
        #endregion

        private void Awake()
        {
            Instance = this;
            CaptureCurrentTime();
        }

        #region Per frame
        /// <summary>
        /// The interface's work for one frame, which the engine's frame routine calls once loading
        /// has finished: a new update cycle and clock, the pointer routed to the element under it,
        /// then every window's update (which shows or hides it and updates the elements of a shown
        /// one).
        /// </summary>
        public void DoPerFrameUpdate()
        {
            UpdateCycle++;
            CaptureCurrentTime();
            RouteMouse();

            List<ZenmevelUI_Window> windows = ZenmevelUI_WindowTable.Instance.Rows;
            for ( int i = 0; i < windows.Count; i++ )
            {
                ZenmevelUI_Window window = windows[i];
                // The controllers write their data first, so the elements show it in the same
                // frame.
                window.OnUpdateVolatileDataFromMainThread();
                window.OnUpdateWindow( Time.deltaTime );
                if ( GetIsShown( window ) )
                    window.OnMainThreadUpdate();
            }
        }

        /// <summary>
        /// True while the window's controller is in one of the shown-window lists, as its last
        /// update left it.
        /// </summary>
        private static bool GetIsShown( ZenmevelUI_Window Window )
        {
            return CurrentlyShownWindows_ThatAllowNormalNormalInputHandlers.Contains( Window.Controller ) ||
                CurrentlyShownWindowsWith_PreventsNormalInputHandlers.Contains( Window.Controller );
        }

        /// <summary>
        /// The element the pointer was over at the last routing; it gets the exit when the pointer
        /// leaves it.
        /// </summary>
        private ZenmevelUI_Element elementUnderMouse;

        /// <summary>
        /// Does the engine's event system's part for the interface: the element under the pointer
        /// gets the enter and exit events, a press of the left button selects it if it is
        /// selectable (else nothing is selected), so an input clicked takes the typed text, and a
        /// release of the left button over it is its click, which a clickable element hands to
        /// its controller as a MouseHandlingInput.
        /// </summary>
        private void RouteMouse()
        {
            PointerEventData eventData = new PointerEventData( EventSystem.current );
            eventData.position = Input.mousePosition;
            ZenmevelUI_Element found = FindElementAt( eventData.position );
            if ( found != elementUnderMouse )
            {
                if ( elementUnderMouse )
                    elementUnderMouse.OnPointerExit( eventData );
                elementUnderMouse = found;
                if ( found )
                    found.OnPointerEnter( eventData );
            }
            if ( Input.GetKeyDown( KeyCode.Mouse0 ) )
                EventSystem.current.SetSelectedGameObject( found && found.GetComponent<Selectable>() ? found.gameObject : null );
            if ( found && Input.GetKeyUp( KeyCode.Mouse0 ) && found is IPointerClickHandler clickHandler )
                clickHandler.OnPointerClick( eventData );
        }

        /// <summary>
        /// The shown element whose box holds the screen position, or null. Interface space starts
        /// at the top left of the screen with Y growing downward, one unit a pixel; an element's
        /// box is offset by its window's position.
        /// </summary>
        private static ZenmevelUI_Element FindElementAt( Vector2 ScreenPosition )
        {
            float x = ScreenPosition.x;
            float y = Screen.height - ScreenPosition.y;
            List<ZenmevelUI_Window> windows = ZenmevelUI_WindowTable.Instance.Rows;
            for ( int i = 0; i < windows.Count; i++ )
            {
                ZenmevelUI_Window window = windows[i];
                if ( !GetIsShown( window ) )
                    continue;
                for ( int j = 0; j < window.Elements.Count; j++ )
                {
                    ZenmevelUI_Element element = window.Elements[j];
                    if ( !element.IsConsideredActive || !element.IsConsideredInitialized )
                        continue;
                    float left = window.UISpaceX + element.UISpaceX;
                    float top = window.UISpaceY + element.UISpaceY;
                    if ( x >= left && x < left + element.UISpaceWidth && y >= top && y < top + element.UISpaceHeight )
                        return element;
                }
            }
            return null;
        }
        #endregion

        /// <summary>
        /// The height the text needs at this width: its line count times its font size. Lines are
        /// counted at line breaks only; no wrapping at Width is measured.
        /// </summary>
        public float CalculatePreferredHeightOfTextMeshProUGUIText( TextMeshProUGUI Text, float Width )
        {
            string content = Text.text;
            int lineCount = 1;
            for ( int i = 0; i < content.Length; i++ )
            {
                if ( content[i] == '\n' )
                    lineCount++;
            }
            return lineCount * Text.fontSize;
        }
    }
}
