/*
 * Keeps a pool of ZenmevelUI_ImageButton children, each cloned from ReferenceChildPrefab. A button
 * counts as free when its controller is the private DummyButtonController singleton.
 * AddImageButton reuses the first free button or clones a new one, then stamps size, position,
 * sound names and tab index on it. ClearButtons marks every button free while leaving it visible,
 * and ActuallyPutItemsBackInPoolThatAreStillCleared later hides the ones still free, so a caller
 * can clear, re-add what it still needs and hide only the leftovers.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using static IxsaTia.Engine_Universal;

namespace IxsaTia
{
    public class ZenmevelUI_ImageButtonSet : ZenmevelUI_Element
	{
		/// <summary>
		/// Shared by every set of this type and bumped in Initialize to number element names, so
		/// the third set initialized becomes NonsimName + " 3".
		/// </summary>
		private static int CLASS_COUNT = 0;
        [NonSerialized]
		public string ClickSoundEffect = "ButtonNormal";
		[NonSerialized]
		public string ClickDeniedSoundEffect = "ButtonDenied";
		/// <summary>
		/// Every button this set has ever cloned; this class only adds to it, so it grows to the
		/// most buttons in use at once and freed buttons stay here for reuse.
		/// </summary>
		public readonly List<ZenmevelUI_ImageButton> Images = new List<ZenmevelUI_ImageButton>();

		/// <summary>
		/// Keeps the "Null controller!" message to a single log; Initialize also sets it, so a set
		/// whose prefab was missing never logs that message.
		/// </summary>
		private bool hasLoggedNull = false;
        /// <summary>
        /// Filled from the directive's item size; AddImageButton takes its size as an argument and
        /// does not read these.
        /// </summary>
        [NonSerialized]
		public float ButtonWidth;
        [NonSerialized]
		public float ButtonHeight;

		public override bool Initialize()
		{
			Type = ZenmevelUI_ElementType.ButtonSet;
			ElementName = base.name = NonsimName + " " + (++CLASS_COUNT);

			// A missing prefab makes every later AddImageButton return null.
			if ( ReferenceChildPrefab == null )
			{
				hasLoggedNull = true;
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceChildPrefab! " + ElementName, Verbosity.DoNotShow );
				return false;
			}

			// The prefab gets the set's font size and is prepared once, before any clone is made,
			// so every clone starts from the prepared prefab.
			ReferenceChildPrefab.FontSize = FontSize;
			ReferenceChildPrefab.SetupForPrefabOnly( );
			return base.Initialize();
		}
		public override void SetupForPrefabOnly()
		{
		}
		/// <summary>
		/// Only the set's own controller is ticked here; the pooled buttons are not updated from
		/// this method.
		/// </summary>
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
		}
		
		public override void OnUpdateVolatileDataFromMainThread()
		{
			if ( !IsConsideredInitialized )
				return;
		}
        public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive )
        {
            // A null or empty name in the directive keeps the current sound name; buttons copy
            // these names each time AddImageButton hands them out.
            if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 )
                ClickSoundEffect = directive.ClickSoundEffect;
            if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 )
                ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;

            ButtonWidth = directive.ItemWidth;
            ButtonHeight = directive.ItemHeight;
        }

        /// <summary>
        /// Example: with three buttons where only the second holds the dummy controller, that
        /// second button is reused; if none does, a clone is appended. Returns null only when the
        /// prefab is missing.
        /// </summary>
        public ZenmevelUI_ImageButton AddImageButton( IZenmevelUI_ImageButton_Controller ImageButtonController, Vector2 Size, Vector2 Position )
		{
			if ( ReferenceChildPrefab == null )
				return null;

			ZenmevelUI_ImageButton NewButton = null;
			bool WasNull = false;
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_ImageButton oldImageButton = Images[i];
				// The reference match against the dummy singleton is the only free marker, so a
				// button that was never cleared is never handed out again.
				if ( oldImageButton.Controller != DummyButtonController.Instance )
					continue;

				NewButton = oldImageButton;
				NewButton.Controller = ImageButtonController;
				// The controller is told which button it now drives before the button is
				// reactivated.
				NewButton.Controller.SetElement( NewButton );
				// Undoes what ActuallyPutItemsBackInPoolThatAreStillCleared did, in case the
				// button was hidden after being cleared.
				oldImageButton.IsDisabledInPool = false;
				oldImageButton.SetActiveIfNeeded( true );
				break;
			}

			if ( NewButton == null )
			{
				WasNull = true;
				NewButton = (ZenmevelUI_ImageButton)ReferenceChildPrefab.CloneExistingObjectIntoNewParent( Window.ParentTForControlAdditions, Window, ImageButtonController );
                // Set before Initialize runs on the new clone.
                NewButton.SetTransformScaleInsteadOfRectSize = true;
                Images.Add( NewButton );
            }

            NewButton.UISpaceWidth = Size.x;
			NewButton.UISpaceHeight = Size.y;
			NewButton.UISpaceX = Position.x;
			NewButton.UISpaceY = Position.y;

			NewButton.ClickSoundEffect = ClickSoundEffect;
			NewButton.ClickDeniedSoundEffect = ClickDeniedSoundEffect;
			NewButton.ParentTabIndex = ParentTabIndex;

			// Only fresh clones run Initialize; a reused button keeps the setup it got when first
			// cloned.
			if ( WasNull )
			{
				NewButton.Initialize();
				NewButton.IsConsideredInitialized = true;
			}
			// Set on both paths so the new size and position are applied.
			NewButton.IsPositionOrSizeDirty = true;

			return NewButton;
		}
		public void ClearButtons()
		{
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_ImageButton Image = Images[i];
				// The buttons stay active and visible here; they only swap to the no-op
				// controller.
				Image.Controller = DummyButtonController.Instance;
			}
		}
		public void ActuallyPutItemsBackInPoolThatAreStillCleared( )
		{
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_ImageButton Image = Images[i];

				// Buttons re-added since ClearButtons hold a real controller and are skipped.
				if ( Image.Controller != DummyButtonController.Instance )
					continue;
				if ( Image.IsConsideredActive )
				{
                    Image.IsDisabledInPool = true;
                    Image.SetActiveIfNeeded( false );
                }
			}
		}


		/// <summary>
		/// No-op controller whose single instance marks free pool slots; a cleared button gets None
		/// from clicks and does nothing on updates.
		/// </summary>
		private class DummyButtonController : IZenmevelUI_ImageButton_Controller
		{
			public static readonly DummyButtonController Instance = new DummyButtonController();

			protected ZenmevelUI_Element Element;
			
			private DummyButtonController() {
			}
			#region IZenmevelUI_Image_Controller
			public void UpdateContentFromVolatile( ZenmevelUIWrapperedUnityImage Image,
				ZenmevelUI_Image.SubImageGroup SubImages,
                SubTextGroup Texts )
			{
			}
            public MouseHandlingResult HandleClick( MouseHandlingInput input )
            {
                return MouseHandlingResult.None;
            }
            public void HandleMouseover()
            {
            }
            #endregion
            #region IZenmevelUI_Element_Controller

            public void OnMainThreadUpdate()
			{
			}
			public void OnUpdate()
			{
			}
			public void SetElement( ZenmevelUI_Element Element ) {
				this.Element = Element;
			}
			/// <summary>
			/// Cleared buttons are not hidden through the controller; hiding is done by
			/// ActuallyPutItemsBackInPoolThatAreStillCleared.
			/// </summary>
			public bool GetShouldBeHidden()
			{
				return false;
			}
			public bool GetShouldRunUpdatesEvenWhenHidden()
            {
				return false;
            }

            public void HandleSubImageMouseover( ZenmevelUI_Image.SubImage SubImage )
            {
            }
            public void HandleSubTextMouseover( SubText SubText )
            {
            }

            #endregion
        }

    }
}
