/*
 * Keeps a pool of ZenmevelUI_Image children cloned from ReferenceChildPrefab, with the same rules
 * as the button set. An image whose controller is the private DummyImageController singleton is
 * free; AddImage reuses the first free one or clones a new one, then sets its UI-space size,
 * position and tab index. ClearImages frees all of them without hiding, and
 * ActuallyPutItemsBackInPoolThatAreStillCleared hides those still free afterwards, so images
 * re-added in between stay shown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelUI_ImageSet : ZenmevelUI_Element
	{
		/// <summary>
		/// Shared by every image set and bumped in Initialize to give each set a numbered name.
		/// </summary>
		private static int CLASS_COUNT = 0;
		/// <summary>
		/// Every image ever cloned by this set; this class never removes entries, so freed images
		/// wait here for reuse.
		/// </summary>
		public readonly List<ZenmevelUI_Image> Images = new List<ZenmevelUI_Image>();

		private bool hasLoggedNull = false;
        [NonSerialized]
		public float ImageWidth;
        [NonSerialized]
		public float ImageHeight;

		public override bool Initialize()
		{
			Type = ZenmevelUI_ElementType.ImageSet;
			ElementName = base.name = NonsimName + " " + (++CLASS_COUNT);

			if ( ReferenceChildPrefab == null )
			{
				hasLoggedNull = true;
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceChildPrefab! " + ElementName, Verbosity.DoNotShow );
				return false;
			}

			// The prefab is prepared once, before any clone exists, so each clone inherits the
			// set's font size.
			ReferenceChildPrefab.FontSize = FontSize;
			ReferenceChildPrefab.SetupForPrefabOnly( );
			return base.Initialize();
		}
		public override void SetupForPrefabOnly()
		{
		}
		/// <summary>
		/// Only the set's own controller is ticked; the child images are not updated from here.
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
            // Stored from the directive but not read by AddImage, which takes its size as an
            // argument.
            ImageWidth = directive.ItemWidth;
            ImageHeight = directive.ItemHeight;
        }

        /// <summary>
        /// Returns null only when the prefab is missing. Example: if Images holds two entries and
        /// the first holds the dummy controller, that first image is rebound and shown again
        /// instead of cloning.
        /// </summary>
        public ZenmevelUI_Image AddImage( IZenmevelUI_Image_Controller ImageController, Vector2 Size, Vector2 Position )
		{
			if ( ReferenceChildPrefab == null )
				return null;

			ZenmevelUI_Image NewImage = null;
			bool WasNull = false;
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_Image oldButton = Images[i];
				// Reference equality with the dummy singleton is the only way an image counts as
				// free.
				if ( oldButton.Controller != DummyImageController.Instance )
					continue;

				NewImage = oldButton;
				NewImage.Controller = ImageController;
				NewImage.Controller.SetElement( NewImage );
				// Reverses the hiding done by ActuallyPutItemsBackInPoolThatAreStillCleared on a
				// previously freed image.
				oldButton.IsDisabledInPool = false;
				oldButton.SetActiveIfNeeded( true );
				break;
			}

			if ( NewImage == null )
			{
				WasNull = true;
				// The clone goes under the window's control parent and gets the new controller at
				// creation.
				NewImage = (ZenmevelUI_Image)ReferenceChildPrefab.CloneExistingObjectIntoNewParent( Window.ParentTForControlAdditions, Window, ImageController );
                Images.Add( NewImage );
            }

            NewImage.UISpaceWidth = Size.x;
			NewImage.UISpaceHeight = Size.y;
			NewImage.UISpaceX = Position.x;
			NewImage.UISpaceY = Position.y;

			NewImage.ParentTabIndex = ParentTabIndex;

			// Initialize runs only for a fresh clone; reused images keep their earlier setup.
			if ( WasNull )
			{
				NewImage.Initialize();
				NewImage.IsConsideredInitialized = true;
			}
			// Set on both paths so the new size and position take effect.
			NewImage.IsPositionOrSizeDirty = true;

			return NewImage;
		}
		public void ClearImages()
		{
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_Image Image = Images[i];
				// Images remain active and visible; they only fall back to the no-op controller.
				Image.Controller = DummyImageController.Instance;
			}
		}
		public void ActuallyPutItemsBackInPoolThatAreStillCleared( )
		{
			for ( int i = 0; i < Images.Count; i++ )
			{
				ZenmevelUI_Image Image = Images[i];

				// Images rebound by AddImage since the last clear are skipped.
				if ( Image.Controller != DummyImageController.Instance )
					continue;
				if ( Image.IsConsideredActive )
				{
                    Image.IsDisabledInPool = true;
                    Image.SetActiveIfNeeded( false );
                }
			}
		}


		/// <summary>
		/// No-op controller; its single instance is what marks an image as free in the pool.
		/// </summary>
		private class DummyImageController : IZenmevelUI_Image_Controller
		{
			public static readonly DummyImageController Instance = new DummyImageController();

			protected ZenmevelUI_Element Element;
			
			private DummyImageController() {
			}
			#region IZenmevelUI_Image_Controller
			public void UpdateImagesFromVolatile( ZenmevelUIWrapperedUnityImage Image,
				ZenmevelUI_Image.SubImageGroup SubImages)
			{
			}
            public void HandleClick()
            {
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
			/// Never asks to hide; hiding of free images is done by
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

            #endregion
        }

    }
}
