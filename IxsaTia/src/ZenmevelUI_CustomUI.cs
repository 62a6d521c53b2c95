/*
 * A UI element whose Initialize wires up the elements listed in ElementsWithNamesEmbedded: each
 * one without a controller gets this element's Window if it has none, then loads its controller.
 * On each tick it runs its own controller's update and then every Refresher. A Refresher
 * periodically deactivates and reactivates a GameObject, keeping its own countdown.
 */
using System;
using UnityEngine;

namespace IxsaTia {
  public class ZenmevelUI_CustomUI : ZenmevelUI_Element {
    private static int CLASS_COUNT = 0;

    public ZenmevelUI_Element[] ElementsWithNamesEmbedded;
    public Refresher[] Refreshers;

    private bool hasLoggedNull = false;

    public override bool Initialize() {
      Type = ZenmevelUI_ElementType.CustomUI;
      // Unlike the other element types shown, this always renames itself and advances the counter.
      ElementName = this.name = NonsimName + " " + ( CLASS_COUNT++ );

      if ( ReferenceChildPrefab != null ) {
        ReferenceChildPrefab.FontSize = FontSize;
        ReferenceChildPrefab.SetupForPrefabOnly();
      }

      for ( int i = 0; i < ElementsWithNamesEmbedded.Length; i++ ) {
        ZenmevelUI_Element thisElement = ElementsWithNamesEmbedded[i];
        // Null entries and entries that already have a controller are logged and skipped, leaving
        // them untouched.
        if ( thisElement == null ) {
          ZenmevelDebugging.ZenmevelDebugLogWrapper( "Element " + i + " was null!  In " + this.name );
          continue;
        }
        if ( thisElement.Controller != null ) {
          ZenmevelDebugging.ZenmevelDebugLogWrapper( "Element " + i + " skipped due to non-null controller.  In " + this.name );
          continue; //needs to filled in via the mousehandling, which we cannot do in a game-agnostic way
        }
        // The window is assigned first so the controller load runs with a window set.
        thisElement.AssignWindowIfNullForCustom( Window );
        thisElement.LoadControllerFromControllerTypeNameAndWindow();
      }

      return base.Initialize();
    }
    public override void SetupForPrefabOnly() {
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

      Controller.OnUpdate();
      // Refreshers run only when a controller exists, the array may be null, and every entry
      // receives the same DeltaTime.
      if ( Refreshers != null ) {
        for ( int i = 0; i < Refreshers.Length; i++ )
          Refreshers[i].Process( DeltaTime );
      }
    }
    public override void OnUpdateVolatileDataFromMainThread() {
      if ( IsConsideredInitialized == false ) {
        return;
      }
    }

    /// <summary>
    /// No-op controller: every query returns false or None, and only SetElement keeps any state.
    /// </summary>
    private class DummyCustomUIController : IZenmevelUI_CustomUI_Controller {
      public static readonly DummyCustomUIController Instance = new DummyCustomUIController();
      protected ZenmevelUI_Element Element;
      private DummyCustomUIController() {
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

    public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive ) {
    }
  }

  [Serializable]
  public class Refresher {
    public GameObject Object;
    public float RefreshEvery;
    private float RefreshAfter = 0f;
    /// <summary>
    /// Counts down by DeltaTime. Once RefreshAfter is no longer positive, it resets to RefreshEvery
    /// and toggles Object. With RefreshEvery 2 and DeltaTime 0.5, the first call toggles at once,
    /// the next four count down from 2 to 0, and the sixth toggles again, 2.5 seconds later. A
    /// missing object or a nonpositive RefreshEvery turns it off.
    /// </summary>
    public void Process( float DeltaTime ) {
      if ( !Object || RefreshEvery <= 0 )
        return;
      if ( RefreshAfter > 0f ) {
        RefreshAfter -= DeltaTime;
        return;
      }
      RefreshAfter = RefreshEvery;
      // Deactivating and then reactivating makes Unity run the object's disable and enable
      // callbacks.
      Object.SetActive( false );
      Object.SetActive( true );
    }
  }
}
