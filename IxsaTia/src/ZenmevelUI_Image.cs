/*
 * Image element. Initialize names the element, wraps ReferenceImage and each SubImage, then binds
 * mouse handling through the base class. On each update the controller's OnUpdate runs before the
 * main and sub-image wrappers update. On the main-thread volatile pass the controller receives the
 * main image wrapper and the SubImageGroup so it can change images. A single hasLoggedNull flag
 * limits null logging: once any null problem on the element has been logged, later ones are not.
 */
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxsaTia
{
    public class ZenmevelUI_Image : ZenmevelUI_Element
    {
        public Image ReferenceImage;

        private ZenmevelUIWrapperedUnityImage Image;

        /// <summary>
        /// One extra image with cached active state and sprite, so repeated calls reach Unity only
        /// when something changes.
        /// </summary>
        [System.Serializable]
        public class SubImage
        {
            /// <summary>
            /// Assigned in the inspector; Init derives Object and WrapperedImage from it.
            /// </summary>
            public Image Img;
            [System.NonSerialized]
            public GameObject Object;
            public ZenmevelUIWrapperedUnityImage WrapperedImage;

            private bool hasLoggedNull = false;

            private bool IsActiveStatusKnown = false;
            [System.NonSerialized]
            public bool IsConsideredActive = true;
            [System.NonSerialized]
            public Sprite LastKnownSprite = null;
            /// <summary>
            /// A null Img fails and sets hasLoggedNull, which afterwards makes SetSpriteIfNeeded do
            /// nothing.
            /// </summary>
            public bool Init( ZenmevelUI_Element Parent, int Index )
            {
                if ( Img == null )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Img! " + Parent.ElementName + " subImage " + Index, Verbosity.DoNotShow );
                    return false;
                }
                this.Object = Img.gameObject;
                WrapperedImage = ZenmevelUIWrapperedUnityImage.Create( Img );

                return true;
            }
            /// <summary>
            /// The first call always applies, since the state is unknown until then; later calls
            /// apply only a change.
            /// </summary>
            public void SetActiveIfNeeded( bool shouldBeActive )
            { 
                if ( IsConsideredActive == shouldBeActive && IsActiveStatusKnown )
                    return;

                IsActiveStatusKnown = true;
                IsConsideredActive = shouldBeActive;
                Object.SetActive( shouldBeActive );
            }
            /// <summary>
            /// Example: passing the same sprite twice assigns it only once.
            /// </summary>
            public void SetSpriteIfNeeded( Sprite newSprite )
            {
                if ( LastKnownSprite == newSprite || hasLoggedNull )
                    return;

                LastKnownSprite = newSprite;

                Img.sprite = newSprite;
            }
        }
        public SubImage[] SubImages;
        public Sprite[] ExtraSpriteDict;

        /// <summary>
        /// Init stops at the first failing entry, and the indexer throws with the element name on a
        /// bad index. A null array passes Init but not the indexer, IndexOf or Length.
        /// </summary>
        public class SubImageGroup
        {
            private SubImage[] array;
            private ZenmevelUI_Element parent;

            public SubImageGroup( ZenmevelUI_Element Parent )
            {
                this.parent = Parent;
            }
            public bool Init( SubImage[] Array )
            {
                this.array = Array;
                if ( array != null )
                {
                    for ( int i = 0; i < array.Length; i++ )
                    {
                        if ( !array[i].Init( parent, i ) )
                            return false;
                    }
                }
                return true;
            }
            public SubImage this[int index]
            {
                get
                {
                    if ( index < 0 )
                        throw new System.IndexOutOfRangeException("Index was less than zero: "+index+" on element: "+parent.ElementName);

                    if ( index >= array.Length )
                        throw new System.IndexOutOfRangeException("Index was "+index +", but SubImage array length is only " +array.Length + " on element: "+parent.ElementName);

                    return array[index];
                }
            }
            public int IndexOf( SubImage image )
            {
                for ( int i = 0; i < array.Length; i++ )
                    if ( image == array[i] )
                        return i;
                return -1;
            }
            public int Length { get { return array.Length; } }
        }
        private SubImageGroup SubImagesWrapper;

        /// <summary>
        /// Shared across all image elements; each Initialize takes the next number. Example:
        /// NonsimName Icon gives the name Icon 0, then Icon 1 for the next image initialized.
        /// </summary>
        private static int CLASS_COUNT = 0;
        /// <summary>
        /// Any early false return skips base.Initialize, so the pointer delegates stay unbound and
        /// hover is never tracked. DoAfterCreationOrDuplicate still marks the element initialized.
        /// </summary>
        public override bool Initialize()
        {
            this.Type = ZenmevelUI_ElementType.Image;
            // Sets ElementName and the GameObject name together.
            this.ElementName = base.name = this.NonsimName + " "+(CLASS_COUNT++);
            this.Image = ZenmevelUIWrapperedUnityImage.Create( ReferenceImage );
            if ( this.Image == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image! " + ElementName, Verbosity.DoNotShow );
                return false;
            }
            // The group keeps the element reference so its index errors can name the element.
            this.SubImagesWrapper = new SubImageGroup( this );
            if ( !SubImagesWrapper.Init( this.SubImages ) )
                return false;


            return base.Initialize();
        }
        public override void SetupForPrefabOnly()
        {
            if ( this.ReferenceImage == null )
            {
                hasLoggedNull = true;
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Null ReferenceImage! "+this.NonsimName, Verbosity.DoNotShow);
            }
        }
        /// <summary>
        /// Shared by every null check in this class, so only the first null problem is logged. A
        /// problem logged in SetupForPrefabOnly or Initialize also suppresses the update-time ones.
        /// </summary>
        private bool hasLoggedNull = false;
        /// <summary>
        /// Controller is checked before Image, so when both are missing only the controller is
        /// reported.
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
            }
            else if ( Image == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image!" + this.name, Verbosity.DoNotShow );
                }
            }
            else
            {
                Controller.OnUpdate(); //do this before the image, that way the controller gets to decide the showing as well

                Image.OnUpdate();

                // Walks SubImages directly rather than SubImagesWrapper; null entries and entries
                // without a wrapper are skipped.
                if ( this.SubImages != null )
                {
                    SubImage subImage;
                    for ( int i = 0; i < this.SubImages.Length; i++ )
                    {
                        subImage = this.SubImages[i];
                        if ( subImage != null )
                        {
                            if ( subImage.WrapperedImage != null )
                                subImage.WrapperedImage.OnUpdate();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Unlike OnUpdate_Subclass, an allowed null controller returns here before any logging.
        /// </summary>
        public override void OnUpdateVolatileDataFromMainThread()
        {
            if ( !IsConsideredInitialized )
                return;

            if ( this.Controller == null )
            {
                if ( IsOkayHavingNullController )
                    return;
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
                }
            }
            else if ( this.Image == null )
            {
                if ( !hasLoggedNull )
                {
                    hasLoggedNull = true;
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image!" + this.name, Verbosity.DoNotShow );
                }
            }
            else
            {
                // Casts directly, so a controller that does not implement
                // IZenmevelUI_Image_Controller throws here.
                IZenmevelUI_Image_Controller withImage = (IZenmevelUI_Image_Controller)Controller;
                withImage.UpdateImagesFromVolatile( Image, SubImagesWrapper );
            }
        }
    }
}
