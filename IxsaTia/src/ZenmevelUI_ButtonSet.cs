/*
 * Keeps a pool of buttons cloned from ReferenceChildPrefab, where a button whose Controller is
 * DummyButtonController.Instance counts as free. AddButton reuses the first free button or clones
 * a new one, then reapplies size, position, font size, sounds and tab index. ClearButtons only
 * marks every button free; ActuallyPutItemsBackInPoolThatAreStillCleared later deactivates the
 * ones still free, so a button cleared and handed out again in between is never hidden. On each
 * tick the set only runs its own controller's update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia {
  public class ZenmevelUI_ButtonSet : ZenmevelUI_Element {
    private static int CLASS_COUNT = 0;

    /// <summary>
    /// Every button ever created for this set, free or in use; entries are never removed.
    /// </summary>
    public readonly List<ZenmevelUI_Button> Buttons = new List<ZenmevelUI_Button>(); //no allocation accessor

    //Editor
    [NonSerialized]
    public float ButtonWidth;
    [NonSerialized]
    public float ButtonHeight;
    [NonSerialized]
    public string ClickSoundEffect = "ButtonNormal";
    [NonSerialized]
    public string ClickDeniedSoundEffect = "ButtonDenied";

    private bool hasLoggedNull = false;

    public override bool Initialize() {
      Type = ZenmevelUI_ElementType.ButtonSet;

      if ( IsFromCustomUIInsteadOfPrefab == false )
        ElementName = this.name = NonsimName + " " + ( CLASS_COUNT++ );

      // The prefab gets the set's FontSize and goes through SetupForPrefabOnly before
      // base.Initialize, so every later clone starts from that prepared state.
      if ( ReferenceChildPrefab == null ) {
        hasLoggedNull = true;
        ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceChildPrefab! " + ElementName, Verbosity.DoNotShow );
        return false;
      }
      ReferenceChildPrefab.FontSize = FontSize;
      ReferenceChildPrefab.SetupForPrefabOnly();

      return base.Initialize();
    }

    public override void SetupForPrefabOnly() {
    }

    public override void OnUpdate_Subclass( float DeltaTime ) {
      if ( IsConsideredInitialized == false ) {
        return;
      }
      if ( Controller == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
        }
        return;
      }

      Controller.OnUpdate();
    }

    public override void OnUpdateVolatileDataFromMainThread() {
      if ( IsConsideredInitialized == false ) {
        return;
      }
    }

    public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive ) {
      if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 )
        ClickSoundEffect = directive.ClickSoundEffect;
      if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 )
        ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
      // The item width and height are always copied, even when zero, unlike the sound names.
      ButtonWidth = directive.ItemWidth;
      ButtonHeight = directive.ItemHeight;
    }

    public ZenmevelUI_Button AddButton( IZenmevelUI_Button_Controller ButtonController, Vector2 Size, Vector2 UISpacePosition, float ButtonFontSize ) {
      // Without a prefab, no buttons are handed out.
      if ( ReferenceChildPrefab == null )
        return null;

      ZenmevelUI_Button returnThis = null;
      // First-fit search: the earliest free button is reused, and its new controller is told which
      // element it drives.
      for ( int i = 0; i < Buttons.Count; i++ ) {
        ZenmevelUI_Button Child = Buttons[i];
        if ( Child.Controller != DummyButtonController.Instance )
          continue;
        returnThis = Child;
        returnThis.Controller = ButtonController;
        returnThis.Controller.SetElement( returnThis );
        Child.FontSize = ButtonFontSize <= 0 ? FontSize : ButtonFontSize;
        // Clears the pool flag and reactivates the object in case the main-thread pool pass
        // already hid it.
        Child.IsDisabledInPool = false;
        Child.SetActiveIfNeeded( true );
        break;
      }

      bool JustCreated = false;
      if ( returnThis == null ) {
        JustCreated = true;
        // A fresh clone is placed under the window's ParentTForControlAdditions with the new
        // controller.
        returnThis = (ZenmevelUI_Button)ReferenceChildPrefab.CloneExistingObjectIntoNewParent( Window.ParentTForControlAdditions, Window, ButtonController );
        Buttons.Add( returnThis );
      }

      //even if we were recuperating it from the pool, we still have to set all this stuff
      returnThis.FontSize = ButtonFontSize <= 0 ? FontSize : ButtonFontSize;
      returnThis.UISpaceWidth = Size.x;
      returnThis.UISpaceHeight = Size.y;
      returnThis.UISpaceX = UISpacePosition.x;
      returnThis.UISpaceY = UISpacePosition.y;
      returnThis.ClickSoundEffect = ClickSoundEffect;
      returnThis.ClickDeniedSoundEffect = ClickDeniedSoundEffect;
      returnThis.ParentTabIndex = ParentTabIndex;

      // Only fresh clones run Initialize; reused buttons keep their earlier name, text wrapper and
      // onClick hook.
      if ( JustCreated ) {
        returnThis.Initialize();
        returnThis.IsConsideredInitialized = true;
      }

      // Marks layout for recomputation from the newly set UI-space values.
      returnThis.IsPositionOrSizeDirty = true;

      return returnThis;
    }
    /// <summary>
    /// Only swaps controllers; the buttons stay active and visible until the pool pass runs.
    /// </summary>
    public void ClearButtons() {
      for ( int i = 0; i < Buttons.Count; i++ ) {
        ZenmevelUI_Button button = Buttons[i];
        button.Controller = DummyButtonController.Instance;
      }
    }
    /// <summary>
    /// NOTE: This needs to be called from the main thread
    /// </summary>
    public void ActuallyPutItemsBackInPoolThatAreStillCleared() {
      for ( int i = 0; i < Buttons.Count; i++ ) {
        ZenmevelUI_Button button = Buttons[i];
        if ( button.Controller != DummyButtonController.Instance )
          continue;
        // Buttons that are already inactive are skipped, so they are not toggled again.
        if ( !button.IsConsideredActive )
          continue;
        button.IsDisabledInPool = true;
        button.SetActiveIfNeeded( false );
      }
    }

    /// <summary>
    /// Sentinel controller: its identity marks a free button, and its methods do nothing, answering
    /// every query with false or None.
    /// </summary>
    private class DummyButtonController : IZenmevelUI_Button_Controller {
      public static readonly DummyButtonController Instance = new DummyButtonController();
      protected ZenmevelUI_Element Element;
      private DummyButtonController() {
      }
      public void GetTextToShowFromVolatile( ZenmevelDoubleCharacterBuffer Buffer ) {
        //blank
      }
      public void DoAnyCustomButtonStuffFromVolatile( ZenmevelUI_Button Button ) {
        //blank
      }
      public MouseHandlingResult HandleClick( MouseHandlingInput input ) {
        return MouseHandlingResult.None;
      }
      public void HandleMouseover() {
        //blank
      }
      public void OnMainThreadUpdate() {
        //blank
      }
      public void OnUpdate() {
      }
      public void SetElement( ZenmevelUI_Element Element ) {
        this.Element = Element;
      }
      public bool GetShouldBeHidden() {
        return false;
      }
      public bool GetShouldRunUpdatesEvenWhenHidden() {
        return false;
      }
    }
  }
}
