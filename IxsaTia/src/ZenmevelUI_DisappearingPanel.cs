/*
 * A panel element that registers as DisappearingPanel and names itself with an increasing counter
 * unless it comes from a custom UI. It gives its optional child prefab its own FontSize and
 * prepares it before base initialization. Once initialized, each tick only runs its controller's
 * update.
 */
using System;
using UnityEngine;

namespace IxsaTia {
  public class ZenmevelUI_DisappearingPanel : ZenmevelUI_Element {
    private static int CLASS_COUNT = 0;

    public GameObject ObjectToShowOrHide;

    private bool hasLoggedNull = false;

    public override bool Initialize() {
      Type = ZenmevelUI_ElementType.DisappearingPanel;

      if ( IsFromCustomUIInsteadOfPrefab == false )
        ElementName = this.name = NonsimName + " " + ( CLASS_COUNT++ );

      // The child prefab is optional here; without one, initialization simply continues.
      if ( ReferenceChildPrefab != null ) {
        ReferenceChildPrefab.FontSize = FontSize;
        ReferenceChildPrefab.SetupForPrefabOnly();
      }

      return base.Initialize();
    }
    public override void SetupForPrefabOnly() {
    }
    public override void OnUpdate_Subclass( float DeltaTime ) {
      if ( IsConsideredInitialized == false )
        return;
      // hasLoggedNull limits the missing-controller message to one per panel, while each later
      // update keeps returning early.
      if ( Controller == null ) {
        if ( !hasLoggedNull ) {
          hasLoggedNull = true;
          ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
        }
        return;
      }

      Controller.OnUpdate();
    }
    /// <summary>
    /// There is no volatile data to read, so this returns at once in every case.
    /// </summary>
    public override void OnUpdateVolatileDataFromMainThread() {
      if ( IsConsideredInitialized == false ) {
        return;
      }
    }

    /// <summary>
    /// Private no-op controller: every query returns false or None, and only SetElement stores
    /// state.
    /// </summary>
    private class DummyDisappearingPanelController : IZenmevelUI_DisappearingPanel_Controller {
      public static readonly DummyDisappearingPanelController Instance = new DummyDisappearingPanelController();
      protected ZenmevelUI_Element Element;
      private DummyDisappearingPanelController() {
      }
      public void UpdateContentFromVolatile( ZenmevelUIWrapperedUnityImage Image, ZenmevelUI_Image.SubImageGroup SubImages, SubTextGroup Texts ) {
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
      public void HandleSubImageMouseover( ZenmevelUI_Image.SubImage SubImage ) {
        //blank
      }
      public void HandleSubTextMouseover( SubText SubText ) {
        //blank
      }
    }
    /// <summary>
    /// The directive carries nothing this panel reads.
    /// </summary>
    public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive ) {
    }
  }
}
