using IxsaTia;
using IxsaTia.UnitermData;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The example window (GameData/Configuration/UIWindow): a text that greets the name typed into
    /// the input and counts the clicks on the button. Its element controllers are nested here,
    /// where the element rows' type_name finds them. Hidden until the examplewindow command shows
    /// it.
    /// </summary>
    public class ExampleWindow : IZenmevelUI_Window_Controller
    {
        public static bool IsShown = false;

        private ZenmevelUI_Window window;
        private string name = "nobody";
        private int clicks = 0;

        [Command( "examplewindow", "Shows or hides the example window" )]
        public static string ToggleExampleWindow()
        {
            IsShown = !IsShown;
            return IsShown ? "Example window shown" : "Example window hidden";
        }

        private static ExampleWindow GetWindowController( ZenmevelUI_Element Element )
        {
            return (ExampleWindow)Element.Window.Controller;
        }

        public bool GetShouldDrawThisFrame()
        {
            return IsShown;
        }

        public void SetWindow( ZenmevelUI_Window Window )
        {
            window = Window;
        }

        public void PopulateFreeFormControls( ZenmevelUI_SetOfCreateElementDirectives Set )
        {
            // Every element comes from the window's row, none from code.
        }

        public bool PreventsNormalInputHandlers
        {
            get { return false; }
        }

        public void CheckIfCanvasSizeUpdateNeeded()
        {
            // The window keeps its size.
        }

        public void SetAdjustedWorldSpaceSize()
        {
            // The window keeps its size.
        }

        public void PositionWindow()
        {
            // The window stays where its row puts it.
        }

        /// <summary>
        /// What every element controller of this window does the same way: always shown, no
        /// tooltip, no work of its own each frame.
        /// </summary>
        public abstract class ElementController : IZenmevelUI_Element_Controller
        {
            protected ZenmevelUI_Element Element;

            public void SetElement( ZenmevelUI_Element Element )
            {
                this.Element = Element;
            }

            public void OnUpdate()
            {
            }

            public bool GetShouldBeHidden()
            {
                return false;
            }

            public bool GetShouldRunUpdatesEvenWhenHidden()
            {
                return false;
            }

            public void HandleMouseover()
            {
            }

            public void OnMainThreadUpdate()
            {
            }
        }

        public class tGreeting : ElementController, IZenmevelUI_Text_Controller
        {
            public void GetTextToShowFromVolatile( ZenmevelDoubleCharacterBuffer Buffer )
            {
                ExampleWindow controller = GetWindowController( Element );
                Buffer.Add( "Hello, " ).Add( controller.name ).Add( ". Clicks: " ).Add( controller.clicks.ToString() );
            }

            public MouseHandlingResult HandleClick( MouseHandlingInput Input )
            {
                // A click on the text does nothing, so no click sound either.
                return MouseHandlingResult.DoNotPlayClickSound;
            }
        }

        public class bCount : ElementController, IZenmevelUI_Button_Controller
        {
            public void GetTextToShowFromVolatile( ZenmevelDoubleCharacterBuffer Buffer )
            {
                Buffer.Add( "Count" );
            }

            public void DoAnyCustomButtonStuffFromVolatile( ZenmevelUI_Button Button )
            {
            }

            public MouseHandlingResult HandleClick( MouseHandlingInput Input )
            {
                GetWindowController( Element ).clicks++;
                return MouseHandlingResult.None;
            }
        }

        public class iName : ElementController, IZenmevelUI_Input_Controller
        {
            public void HandleChangeInValue( string NewValue )
            {
                GetWindowController( Element ).name = NewValue;
            }

            public void OnEnterOrReturnPressed()
            {
                // The name is taken as it is typed, so Enter adds nothing.
            }

            public char ValidateInput( string input, int charIndex, char addedChar )
            {
                return addedChar;
            }
        }
    }
}
