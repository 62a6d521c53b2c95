using System;
using System.Linq;
using IxsaTia;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The interface through the example window (GameData/Configuration/UIWindow): its elements,
    /// made from the row's directives, follow their controllers each frame and pass clicks and
    /// typed text to them. Each test shows the window and hides it again.
    /// </summary>
    [Collection( "Started game" )]
    public class UiTests
    {
        private readonly ZenmevelUI_Window window = ZenmevelUI_WindowTable.Instance.GetRowByName( "ExampleWindow" );

        private ZenmevelUI_Text Greeting { get { return window.Elements.OfType<ZenmevelUI_Text>().Single(); } }
        private ZenmevelUI_Input NameInput { get { return window.Elements.OfType<ZenmevelUI_Input>().Single(); } }
        private ZenmevelUI_Button CountButton { get { return window.Elements.OfType<ZenmevelUI_Button>().Single(); } }

        private string GreetingText { get { return Greeting.ReferenceText.text; } }

        private int ClicksShown()
        {
            return int.Parse( GreetingText.Substring( GreetingText.LastIndexOf( ' ' ) + 1 ) );
        }

        /// <summary>
        /// Presses and releases the left button at a point in interface space (from the top left
        /// of the screen, Y downward).
        /// </summary>
        private static void ClickAt( float X, float Y )
        {
            Uniterm.Execute( FormattableString.Invariant( $"click {X} {Screen.height - Y}" ) );
        }

        internal static void ClickOn( ZenmevelUI_Element Element )
        {
            ClickAt( Element.UISpaceX + Element.UISpaceWidth / 2, Element.UISpaceY + Element.UISpaceHeight / 2 );
        }

        private void SetShown( bool Shown )
        {
            if ( window.Canvas.enabled != Shown )
                Uniterm.Execute( "examplewindow" );
            StartTests.StartedGame.RunFrames( 1 );
        }

        [Fact]
        public void TheExampleWindowShowsItsControllersTextAndPassesClicksAndTypingToThem()
        {
            Assert.Equal( new[] { "bCount", "iName", "tGreeting" }, window.Elements.Select( Element => Element.Controller.GetType().Name ) );
            Assert.Equal( new Rect( 230, 60, 90, 30 ), new Rect( CountButton.UISpaceX, CountButton.UISpaceY, CountButton.UISpaceWidth, CountButton.UISpaceHeight ) );
            SetShown( true );
            try
            {
                Assert.True( window.Canvas.enabled );
                Assert.StartsWith( "Hello, ", GreetingText );
                int clicks = ClicksShown();

                ClickOn( CountButton );
                ClickOn( NameInput );
                Uniterm.Execute( "type Ada" );
                StartTests.StartedGame.RunFrames( 1 );

                Assert.Equal( "Hello, Ada. Clicks: " + ( clicks + 1 ), GreetingText );
            }
            finally
            {
                SetShown( false );
                // A click on nothing takes the focus from the input, so keys reach the game again.
                Uniterm.Execute( "click 0 0" );
            }
        }

        [Fact]
        public void AHiddenWindowIsNotUpdatedNorClicked()
        {
            SetShown( true );
            try
            {
                NameInput.ReferenceInputField.text = string.Empty;
                ClickOn( NameInput );
                Uniterm.Execute( "type Bo" );
                StartTests.StartedGame.RunFrames( 1 );
                int clicks = ClicksShown();
                SetShown( false );
                Assert.False( window.Canvas.enabled );

                // The input keeps the focus while hidden; the click beside it takes it away.
                Uniterm.Execute( "type b" );
                ClickOn( CountButton );
                Assert.Equal( "No input is focused", Uniterm.Execute( "type c" ) );
                StartTests.StartedGame.RunFrames( 2 );
                Assert.Equal( "Hello, Bo. Clicks: " + clicks, GreetingText );

                // Shown again, it takes up what was typed meanwhile; the click made while hidden
                // is lost.
                SetShown( true );
                StartTests.StartedGame.RunFrames( 2 );
                Assert.Equal( "Hello, Bob. Clicks: " + clicks, GreetingText );
            }
            finally
            {
                SetShown( false );
            }
        }

        [Fact]
        public void AClickBesideTheButtonIsNotRouted()
        {
            SetShown( true );
            try
            {
                int clicks = ClicksShown();
                ClickAt( CountButton.UISpaceX + CountButton.UISpaceWidth + 1, CountButton.UISpaceY + 1 );
                StartTests.StartedGame.RunFrames( 1 );
                Assert.Equal( clicks, ClicksShown() );
            }
            finally
            {
                SetShown( false );
            }
        }
    }
}
