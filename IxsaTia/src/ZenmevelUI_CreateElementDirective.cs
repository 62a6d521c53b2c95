/*
 * Describes one UI element that should exist in a window. A small identifier struct (prefab name,
 * controller type, two integer tags and a string tag) is the key that tells directives apart. A
 * directive can be filled from an XML element, which also resolves its controller type through the
 * window's DLL and type names, or created blank and filled in by code. Two flags, HasBeenPopulated
 * and ElementAlreadyExists, are reset and set by the directive pass that decides which elements to
 * create and which to destroy.
 */
using System;
using TMPro;
using UnityEngine;

namespace IxsaTia
{
    /// <summary>
    /// Two identifiers are equal only when all five fields match, so any one of the two tags or the
    /// string tag can tell apart two elements that use the same prefab and controller type.
    /// </summary>
    public struct ZenmevelUI_IdentifierForCreateElementDirective
    {
        public string prefabName;
        public Type ControllerType; //Used to differentiate e.g. two separate sliders
                                    //using an enum for the next two could be nice too, but obfuscation in C# messes up enum-usage
        public int CodeDirectiveTag1;
        public int CodeDirectiveTag2;
        public string CodeDirectiveTagString;

        /// <summary>
        /// A boxed value that is not this struct type is never equal; otherwise the typed overload
        /// below decides.
        /// </summary>
        public override bool Equals( object Other )
        {
            if ( !( Other is ZenmevelUI_IdentifierForCreateElementDirective ) ) return false;
            return Equals( (ZenmevelUI_IdentifierForCreateElementDirective)Other );
        }

        public bool Equals( ZenmevelUI_IdentifierForCreateElementDirective Other )
        {
            // The prefab name is compared with string.Equals, which is an ordinal value comparison
            // and needs a non-null prefabName on this side.
            if ( !prefabName.Equals( Other.prefabName ) )
                return false;
            // Types are compared with the Type inequality operator, so both sides must refer to
            // the same runtime type.
            if ( ControllerType != Other.ControllerType )
                return false;
            if ( CodeDirectiveTag1 != Other.CodeDirectiveTag1 )
                return false;
            if ( CodeDirectiveTag2 != Other.CodeDirectiveTag2 )
                return false;
            if ( CodeDirectiveTagString != Other.CodeDirectiveTagString )
                return false;

            return true;
        }

        /// <summary>
        /// Every field used here is also compared in Equals, so equal identifiers always hash
        /// alike. The string tag is left out, so identifiers that differ only there share a hash
        /// and are told apart by Equals.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 0;
            hash ^= prefabName.GetHashCode() << 3 * 8;
            hash ^= ControllerType.GetHashCode() << 2 * 8;
            // The two tags are XORed without shifting, so the pairs (1,1) and (2,2) both add 0 to
            // the hash and collide. Equals still separates them.
            hash ^= CodeDirectiveTag1.GetHashCode();
            hash ^= CodeDirectiveTag2.GetHashCode();

            return hash;
        }
    }

    /// <summary>
    /// One element request. Layout is kept in UI-space units, and the sound and tab settings are
    /// copied to the element when it is built.
    /// </summary>
    public class ZenmevelUI_CreateElementDirective
    {
        /// <summary>
        /// Set to true by ClearForNewPopulation and cleared by PrepareForNewWritePass. Elements
        /// whose directive is still false when ApplyChanges runs are destroyed.
        /// </summary>
        public bool HasBeenPopulated;
        /// <summary>
        /// ApplyChanges sets this when an existing element still points at a populated directive,
        /// so a second element is not created for it.
        /// </summary>
        public bool ElementAlreadyExists;
        public ZenmevelUI_IdentifierForCreateElementDirective Identifier;
        public string RawControllerTypeName = string.Empty;
        public Rect UISpaceBounds;
        public float FontSize;
        public float ItemWidth;
        public float ItemHeight;
        public string ClickSoundEffect = string.Empty;
        public string ClickDeniedSoundEffect = string.Empty;
        public string ParentTabName = string.Empty;
        public TextAlignmentOptions TextAlignment = TextAlignmentOptions.Left;

        /// <summary>
        /// Instances come only from the Create overloads. Because ClearForNewPopulation runs here,
        /// a new directive already counts as populated.
        /// </summary>
        private ZenmevelUI_CreateElementDirective()
        {
            ClearForNewPopulation();
        }

        /// <summary>
        /// A fresh instance is returned on every call.
        /// </summary>
        private static ZenmevelUI_CreateElementDirective GetNextFree()
        {
            return new ZenmevelUI_CreateElementDirective();
        }

        /// <summary>
        /// Reads the layout, font, sound, tab and alignment attributes, then resolves the
        /// controller type. RawControllerTypeName must be read before that last step.
        /// </summary>
        public static ZenmevelUI_CreateElementDirective Create( ZenmevelXMLElement elementData, ZenmevelUI_Window Window )
        {
            ZenmevelUI_CreateElementDirective retVal = new ZenmevelUI_CreateElementDirective();

            string courtesyOf = elementData.GetString( "courtesy_of" );

            elementData.Fill( "prefab_lookup_name", ref retVal.Identifier.prefabName, true );
            elementData.Fill( "type_name", ref retVal.RawControllerTypeName, false );

            float width = 0;
            float height = 0;
            float left = 0;
            float top = 0;

            elementData.Fill( "width", ref width, true );
            elementData.Fill( "height", ref height, true );
            elementData.Fill( "x", ref left, false );
            elementData.Fill( "y", ref top, false );
            // The position and size locals start at 0, so any that Fill leaves unwritten stay 0 in
            // the rectangle.
            retVal.UISpaceBounds = ZenmevelRectangle.CreateUnityRect( left, top, width, height );

            elementData.Fill( "font_size", ref retVal.FontSize, false );

            elementData.Fill( "image_width", ref retVal.ItemWidth, false );
            elementData.Fill( "image_height", ref retVal.ItemHeight, false );
            // The button_* attributes go into the same fields as image_* and are read afterwards,
            // so any value they write replaces the image one.
            elementData.Fill( "button_width", ref retVal.ItemWidth, false );
            elementData.Fill( "button_height", ref retVal.ItemHeight, false );

            elementData.Fill( "click_sound", ref retVal.ClickSoundEffect, false );
            elementData.Fill( "click_denied_sound", ref retVal.ClickDeniedSoundEffect, false );
            elementData.Fill( "tab", ref retVal.ParentTabName, false );
            elementData.FillEnum( "text_alignment", ref retVal.TextAlignment, false );

            // Loads the window's own type from its DLL and type names, then resolves
            // RawControllerTypeName against it. The result becomes part of the identifier, so it
            // affects equality and lookup.
            Type dllType = ZenmevelExternalTypeManager.LoadTypeItself( Window.DllName, Window.TypeName );
            retVal.Identifier.ControllerType = ZenmevelExternalTypeManager.LoadTypeItself( dllType, retVal.RawControllerTypeName );

            return retVal;
        }

        /// <summary>
        /// Returns a blank directive for code to fill in, as the directive set does before it
        /// writes the bounds.
        /// </summary>
        public static ZenmevelUI_CreateElementDirective Create()
        {
            return GetNextFree();
        }

        /// <summary>
        /// Compares the identifier, the sounds, the font size, the bounds, the item size and the
        /// tab. TextAlignment, RawControllerTypeName and both flags are not compared. It returns
        /// false whenever Other is unpopulated, whatever its fields hold, and this directive's own
        /// flag is never checked.
        /// </summary>
        public bool GetMatches( ZenmevelUI_CreateElementDirective Other )
        {
            if ( !Other.HasBeenPopulated ) return false;

            if ( !Identifier.Equals( Other.Identifier ) )
                return false;

            if ( ClickDeniedSoundEffect != Other.ClickDeniedSoundEffect )
                return false;

            if ( ClickSoundEffect != Other.ClickSoundEffect )
                return false;

            if ( FontSize != Other.FontSize )
                return false;

            // Rect equality compares x, y, width and height by exact float value.
            if ( UISpaceBounds != Other.UISpaceBounds )
                return false;

            if ( ItemHeight != Other.ItemHeight )
                return false;

            if ( ItemWidth != Other.ItemWidth )
                return false;

            if ( ParentTabName != Other.ParentTabName )
                return false;

            return true;
        }

        /// <summary>
        /// Resets the layout and sound fields and marks the directive populated. Identifier,
        /// RawControllerTypeName, TextAlignment and ElementAlreadyExists are kept as they were.
        /// </summary>
        public void ClearForNewPopulation()
        {
            HasBeenPopulated = true;
            ClickDeniedSoundEffect = string.Empty;
            ClickSoundEffect = string.Empty;
            FontSize = 0;
            UISpaceBounds = Rect.zero;
            ItemHeight = 0;
            ItemWidth = 0;
            ParentTabName = string.Empty;
        }
    }
}
