/*
 * A button element that, once Initialize has wrapped its text and hooked up OnClick, is driven
 * through three update calls. OnUpdate_Subclass runs the controller's update, flushes the text
 * wrapper and applies a pending color. OnUpdateVolatileDataFromMainThread lets the controller fill
 * the text buffer and do its own button work, and OnUpdateNonThrottled_Subclass reports mouse
 * hover to ZenmevelUI. Unity's OnPointerClick forwards a click through onClick to the controller
 * and picks a sound from the returned flags. The update methods do nothing until
 * IsConsideredInitialized is set.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace IxsaTia {
  public class ZenmevelUI_Button : ZenmevelUI_Element, IPointerClickHandler {
    /// <summary>
    /// Shared by every button instance; gives generated names an increasing suffix after
    /// NonsimName, such as "NonsimName 3".
    /// </summary>
    private static int CLASS_COUNT = 0;

    //Dynamic Scripting Population
    public Button ReferenceButton; //zero allocation accessor
    public TextMeshProUGUI ReferenceText; //zero allocation accessor

    //Editor
    public bool UseGetTextToShowFromAnyThread = false; //if this is off, then OnUpdateVolatileDataFromMainThread can be empty and it'll happen in the main thread "update loop" instead
    public string ClickSoundEffect = "ButtonNormal";
    public string ClickDeniedSoundEffect = "ButtonDenied";
    public bool SkipHavingAnyText = false;

    //Internal
    [SerializeField]
    private ZenmevelUIWrapperedTMProText Text;
    public MouseHandlingDelegate onClick;
    private Color LastColor = Color.white;
    private Color NextColor = Color.white;
    /// <summary>
    /// Set once any null condition is logged, so each button logs at most one such message; because
    /// Initialize and SetupForPrefabOnly also set it, a failure there silences the later
    /// update-loop messages.
    /// </summary>
    private bool hasLoggedNull = false;

    public override bool Initialize() {
      Type = ZenmevelUI_ElementType.Button;

      // Buttons coming from a custom UI keep their existing name and do not advance the counter.
      if ( IsFromCustomUIInsteadOfPrefab == false )
        ElementName = this.name = NonsimName + " " + ( CLASS_COUNT++ );

      if ( ReferenceButton == null )
        return false;

      if ( SkipHavingAnyText == false ) {
        Text = ZenmevelUIWrapperedTMProText.Create( ReferenceText, this );
        if ( Text == null ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text! (" + ElementName + ")  " + ( ReferenceButton == null ? "null button" : ReferenceButton.name ), Verbosity.DoNotShow );
          return false;
        }
      }

      // Assigned only after the button and text checks pass; while onClick is null, OnPointerClick
      // ignores clicks.
      onClick = OnClick;

      return base.Initialize();
    }

    /// <summary>
    /// Blanks the prefab's text and applies FontSize only when it is positive, so clones start
    /// empty; a missing button or text stops the method before either change.
    /// </summary>
    public override void SetupForPrefabOnly() {
      if ( ReferenceButton == null ) {
        hasLoggedNull = true;
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceButton! " + NonsimName, Verbosity.DoNotShow );
        return;
      }

      if ( ReferenceText == null ) {
        hasLoggedNull = true;
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceText! " + NonsimName, Verbosity.DoNotShow );
        return;
      }

      ReferenceText.text = string.Empty;
      if ( FontSize > 0 )
        ReferenceText.fontSize = FontSize;
    }

    public override void OnUpdate_Subclass( float DeltaTime ) {
      if ( IsConsideredInitialized == false )
        return;
      if ( Controller == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
        }
        return;
      }
      if ( SkipHavingAnyText == false && Text == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text!" + ElementName, Verbosity.DoNotShow );
        }
        return;
      }

      Controller.OnUpdate();

      if ( SkipHavingAnyText == false && Text != null ) {
        Text.OnUpdate();
      }

      // Color goes through Next/Last so that SetColor is applied here, and only when the value
      // differs; both start white, so SetColor(white) never writes.
      if ( NextColor != LastColor ) {
        LastColor = NextColor;
        ReferenceButton.image.color = LastColor;
      }


    }

    /// <summary>
    /// Stamps ZenmevelUI with the current UpdateCycle while the mouse is inside this button,
    /// marking that some mouse-handling element is under the cursor in this cycle.
    /// </summary>
    public override void OnUpdateNonThrottled_Subclass() {
      if ( IsConsideredInitialized == false )
        return;
      //non-threaded reference data should only be touched here
      //interactions with the unity frontend should only be put
      //in this in-between zone

      if ( LastHadMouseWithin == true )
        ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;

    }

    public override void OnUpdateVolatileDataFromMainThread() {
      if ( IsConsideredInitialized == false )
        return;
      if ( Controller == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
        }
        return;
      }
      if ( SkipHavingAnyText == false && Text == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Text!" + ElementName, Verbosity.DoNotShow );
        }
        return;
      }

      IZenmevelUI_Button_Controller Buttoncontroller = (IZenmevelUI_Button_Controller)Controller;

      // Text is pulled from the controller only when UseGetTextToShowFromAnyThread is on and the
      // time since startup is past SkipGetTextUntilTime. The controller call must sit between
      // StartWritingToBuffer and FinishWritingToBuffer.
      if ( SkipHavingAnyText == false && ( UseGetTextToShowFromAnyThread && ZenmevelTime.TimeSinceStartF > SkipGetTextUntilTime ) ) {
        ZenmevelDoubleCharacterBuffer Buffer = Text.StartWritingToBuffer();
        Buttoncontroller.GetTextToShowFromVolatile( Buffer );
        Text.FinishWritingToBuffer();
      }
      
      // Runs on every pass, even when the text step is skipped or SkipHavingAnyText is set.
      Buttoncontroller.DoAnyCustomButtonStuffFromVolatile( this );



    }

    /// <summary>
    /// A null or empty sound name in the directive keeps the current default.
    /// </summary>
    public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive ) {
      if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 )
        ClickSoundEffect = directive.ClickSoundEffect;
      if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 )
        ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
    }

    private MouseHandlingResult OnClick( PointerEventData eventData ) {

      Engine_Universal.GameSpecificEngine.RegisterThatNextMouseUpShouldBeIgnored(); //because we enforce mouse-down for actions and the onclick comes as the button is released

      IZenmevelUI_Button_Controller Buttoncontroller = (IZenmevelUI_Button_Controller)Controller;

      MouseHandlingResult result = MouseHandlingResult.None;

      // With no controller the result stays None, which OnPointerClick treats as a normal click
      // sound.
      if ( Buttoncontroller != null )
        result = Buttoncontroller.HandleClick( MouseHandlingInput.CreateFromUnityInput( eventData ) );

      return result;
    }

    //called by Unity
    public void OnPointerClick( PointerEventData eventData ) {
      if ( onClick == null )
        return;

      MouseHandlingResult result = onClick( eventData );
      // Flags are tested bitwise, and PlayClickDeniedSound counts only when DoNotPlayClickSound is
      // also set. None plays ClickSoundEffect, DoNotPlayClickSound alone plays nothing, and both
      // flags together play ClickDeniedSoundEffect.
      if ( (result & MouseHandlingResult.DoNotPlayClickSound) == MouseHandlingResult.DoNotPlayClickSound ) {
        if ( (result & MouseHandlingResult.PlayClickDeniedSound) == MouseHandlingResult.PlayClickDeniedSound ) {
          SFXItemTable.TryPlayItemByName_GUIOnly( ClickDeniedSoundEffect );
        }
      } else {
        SFXItemTable.TryPlayItemByName_GUIOnly( ClickSoundEffect );
      }
    }

    /// <summary>
    /// Whether the image sprite and the pressed sprite are currently swapped.
    /// </summary>
    bool isPressedSpriteCurrentlyOn = false;
    public void SetPressedSpritePermanentlyOn( bool NewState ) {
      if ( isPressedSpriteCurrentlyOn == NewState )
        return;
      isPressedSpriteCurrentlyOn = NewState;
      //we could just do this basically how the "highlight" thing on mousever works, but this is probably cheaper
      //since a lot of the buttons in this game have this pressed state
      Sprite current = ReferenceButton.image.sprite;
      // Swaps the displayed sprite with the state's pressed sprite. SpriteState is a struct, so
      // the changed copy must be assigned back. The early return blocks repeat calls, so turning
      // the state on and then off swaps twice and restores the original pair.
      SpriteState spriteState = ReferenceButton.spriteState;
      ReferenceButton.image.sprite = spriteState.pressedSprite;
      spriteState.pressedSprite = current;
      ReferenceButton.spriteState = spriteState;
    }

    /// <summary>
    /// Deferred: applied to the button image on the next OnUpdate_Subclass.
    /// </summary>
    public void SetColor( Color NewColor ) {
      NextColor = NewColor;
    }
  }
}
