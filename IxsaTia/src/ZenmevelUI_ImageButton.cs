using static IxsaTia.Engine_Universal;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace IxsaTia
{
    /// <summary>
    /// Generates a variety of UI images or text with alpha channel / etc, possibly with the ability to interact with the mouse in different ways
    /// </summary>
    public class ZenmevelUI_ImageButton : ZenmevelUI_Element, IPointerClickHandler
	{
		/// <summary>
		/// Shared by every image button; each Initialize bumps it so element names stay distinct,
		/// e.g. the third button set up gets "&lt;NonsimName&gt; 3".
		/// </summary>
		private static int CLASS_COUNT = 0;
		public string ClickSoundEffect = "ButtonNormal";
		public string ClickDeniedSoundEffect = "ButtonDenied";

		public Image ReferenceImage; //this is just the main image, the one dominating the image button
		private ZenmevelUIWrapperedUnityImage Image;

		public ZenmevelUI_Image.SubImage[] SubImages; //these will be lined up in a grid.  This allows you to, for example, have a picture of the unit on the button with a background frame, and a star overlaid on top of it
        private ZenmevelUI_Image.SubImageGroup SubImagesWrapper;

        public SubText[] SubTexts;
        public Sprite[] ExtraSpriteDict;
        private SubTextGroup SubTextsWrapper;

		private bool hasLoggedNull = false;
		/// <summary>
		/// Returns false and leaves the button unusable if the main image cannot be wrapped or
		/// either sub-group fails to init; later updates then bail out on the initialized check or
		/// the null guards.
		/// </summary>
		public override bool Initialize()
		{
			Type = ZenmevelUI_ElementType.Button;
			// Sets the Unity object name and ElementName together so log lines and the scene
			// hierarchy match.
			ElementName = base.name = NonsimName + " " + (++CLASS_COUNT);

			Image = ZenmevelUIWrapperedUnityImage.Create( ReferenceImage, this );
			if ( Image == null )
			{
				// Marks the null as already logged so the update loops don't log it again every
				// frame.
				hasLoggedNull = true;
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image! " + ElementName, Verbosity.DoNotShow );
				return false;
			}

            SubImagesWrapper = new ZenmevelUI_Image.SubImageGroup( this );
            if ( !SubImagesWrapper.Init( SubImages ) )
                return false;

            SubTextsWrapper = new SubTextGroup( this );
            if ( !SubTextsWrapper.Init( SubTexts ) )
                return false;

            // Routes pointer clicks through OnClick; until Initialize gets here, OnPointerClick
            // does nothing because onClick is still null.
            onClick = OnClick;

            return base.Initialize();
		}
		public override void SetupForPrefabOnly()
		{
			if ( ReferenceImage == null )
			{
				hasLoggedNull = true;
				ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null ReferenceImage! " + NonsimName, Verbosity.DoNotShow );
				return;
			}
            if ( SubTexts != null )
                for ( int i = 0; i < SubTexts.Length; i++ )
                    SubTexts[i].SetupForPrefabOnly();
		}

        /// <summary>
        /// Runs every frame, unlike the throttled update, so the "mouse is over some element" cycle
        /// stays current between throttled ticks.
        /// </summary>
        public override void OnUpdateNonThrottled_Subclass()
        {
            if ( !IsConsideredInitialized )
                return;

            if ( LastHadMouseWithin )
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;
        }

        public override void OnUpdate_Subclass( float DeltaTime )
		{
			if ( !IsConsideredInitialized )
				return;

			if ( Controller == null )
			{
				// hasLoggedNull is one flag for every null case, so only the first problem found
				// is ever logged.
				if ( !hasLoggedNull )
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null controller! " + ElementName, Verbosity.DoNotShow );
				}
				return;
			}
			if ( Image == null )
			{
				if ( !hasLoggedNull )
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image!" + name, Verbosity.DoNotShow );
				}
				return;
			}

			// The controller updates before the images and texts so changes it makes show up in
			// the same pass.
			Controller.OnUpdate();
			Image.OnUpdate( );
            if ( SubImages != null )
            {
                for ( int i = 0; i < SubImages.Length; i++ )
                {
                    ZenmevelUI_Image.SubImage Sub = SubImages[i];
                    if ( Sub == null )
                        continue;
                    if (Sub.WrapperedImage != null )
                        Sub.WrapperedImage.OnUpdate();
                }
            }
			if ( SubTexts != null )
			{
                for ( int i = 0; i < SubTexts.Length; i++ )
                {
                    SubText Sub = SubTexts[i];
                    if ( Sub == null || Sub.Text == null )
                        continue;
                    Sub.Text.OnUpdate();
                }
			}

            if ( LastHadMouseWithin )
            {
                ZenmevelUI.CycleOfLastMouseIsWithinSomeMousehandlingElement = ZenmevelUI.UpdateCycle;
                // Assumes any controller on this element implements the image-button interface;
                // another type would throw here.
                IZenmevelUI_ImageButton_Controller controller = (IZenmevelUI_ImageButton_Controller)Controller;
                controller.HandleMouseover();

                //This vs doing it in the controller only requires two raycasts, which makes some assumptions about the structure of the world
                //If you want to do it in the controller, you'll need to handle it yourself
                //so in the UI setting, the masks are by default subtext (on top), devtextures, then the regular ReferenceImage (on the bottom).  This allows us to distinguish a click!
                //You may be thinking, "If the colors are set to not be interactable," and so forth, in which case, I guess do that second element raycast yourself then perhaps
                if (UnityEngine.EventSystems.EventSystem.current != null &&
                    UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject() ) //Did the mouse hit some piece of UI that is a mask of some kind?
                {
                    PointerEventData ped = new PointerEventData(UnityEngine.EventSystems.EventSystem.current);
                    ped.position = Input.mousePosition;
                    List<RaycastResult> raysHit = new List<RaycastResult>();
                    UnityEngine.EventSystems.EventSystem.current.RaycastAll(ped, raysHit);

                    //enhance the masks with button specific data
                    if ( raysHit.Count > 0 )
                    {
                        // Each hit object is checked against subtexts first, because they are
                        // drawn above subimages and should win the mouseover.
                        foreach (RaycastResult rayHit in raysHit)
                        {
                            GameObject objAffected = rayHit.gameObject;
                            bool handled = false;
                            //reminder: subtexts are on TOP of subimages, so check those first
                            if ( SubTexts != null )
                            foreach (SubText subText in SubTexts)
                            {
                                if ( subText != null && subText.Obj == objAffected )
                                {
                                    controller.HandleSubTextMouseover( subText );
                                    handled = true;
                                    break;
                                }
                            }
                            if ( !handled && SubImages != null )
                            {
                                // No break here, so one object matching several subimages reports
                                // each of them.
                                foreach ( ZenmevelUI_Image.SubImage image in SubImages )
                                {
                                    if ( image != null && image.Object == objAffected )
                                    {
                                        controller.HandleSubImageMouseover( image );
                                        handled = true;
                                    }
                                }
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Hands the wrapped image and both groups to the controller so it can write new content;
        /// nothing here reads the result.
        /// </summary>
        public override void OnUpdateVolatileDataFromMainThread()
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
			if ( Image == null )
			{
				if ( !hasLoggedNull )
				{
					hasLoggedNull = true;
					ZenmevelDebugging.ZenmevelDebugLogSingleLine( "Null Image!" + name, Verbosity.DoNotShow );
				}
				return;
			}

            IZenmevelUI_ImageButton_Controller ControllerTyped = (IZenmevelUI_ImageButton_Controller)Controller;
            ControllerTyped.UpdateContentFromVolatile( Image, SubImagesWrapper, SubTextsWrapper );
		}
        /// <summary>
        /// Blank or null sound names in the directive keep the defaults.
        /// </summary>
        public override void ReadSubclassFieldsFromDirective( ZenmevelUI_CreateElementDirective directive )
        {
            if ( directive.ClickSoundEffect != null && directive.ClickSoundEffect.Length > 0 )
                ClickSoundEffect = directive.ClickSoundEffect;
            if ( directive.ClickDeniedSoundEffect != null && directive.ClickDeniedSoundEffect.Length > 0 )
                ClickDeniedSoundEffect = directive.ClickDeniedSoundEffect;
        }

        private MouseHandlingResult OnClick( PointerEventData eventData )
        {
            // Called before the controller sees the click, even if the controller turns out to be
            // null.
            GameSpecificEngine.RegisterThatNextMouseUpShouldBeIgnored(); //only applies on mobile
            IZenmevelUI_ImageButton_Controller controller = (IZenmevelUI_ImageButton_Controller)Controller;
            MouseHandlingResult result = MouseHandlingResult.None;
            if ( controller != null )
                result = controller.HandleClick( MouseHandlingInput.CreateFromUnityInput(eventData) );

            return result;
        }


        public MouseHandlingDelegate onClick;
        public void OnPointerClick( PointerEventData eventData )
        {
            if ( onClick == null )
                return;

            MouseHandlingResult result = onClick( eventData );
            // The normal click sound plays unless the controller sets DoNotPlayClickSound; the
            // denied sound is only checked when that flag is set, so denying a click needs both
            // flags.
            if ( ( result & MouseHandlingResult.DoNotPlayClickSound ) != MouseHandlingResult.DoNotPlayClickSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickSoundEffect );
            else if ( ( result & MouseHandlingResult.PlayClickDeniedSound ) == MouseHandlingResult.PlayClickDeniedSound )
                SFXItemTable.TryPlayItemByName_GUIOnly( ClickDeniedSoundEffect );
        }
    }
}
