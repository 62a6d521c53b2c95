using System;
using UnityEngine;

namespace IxsaTia
{
    public class ZenmevelUI_SetOfCreateElementDirectives
    {
        private readonly ZenmevelUI_LookupForCreateElementDirectives lookup = new ZenmevelUI_LookupForCreateElementDirectives();

        /// <summary>
        /// Marks every directive unused; the ones the controller claims again through GetNextFree
        /// become populated once more.
        /// </summary>
        public void PrepareForNewWritePass()
        {
            int count = lookup.Count;
            for ( int i = 0; i < count; i++ )
            {
                ZenmevelUI_CreateElementDirective directive = lookup[i];
                directive.HasBeenPopulated = false;
                directive.ElementAlreadyExists = false;
            }
        }

        public void ApplyChanges( ZenmevelUI_Window window )
        {
            bool hadAnyApplicableChanges = false;

            //First, delete unused elements
            for ( int i = window.Elements.Count - 1; i >= 0; i-- )
            {
                ZenmevelUI_Element element = window.Elements[i];
                if ( element.CreatedByCodeDirective == null )
                    continue; //This is a manually created element

                if ( element.CreatedByCodeDirective.HasBeenPopulated )
                { //This is used!
                    // Marking the directive here tells the creation loop below to reuse this
                    // element instead of building a second one.
                    element.CreatedByCodeDirective.ElementAlreadyExists = true;
                    continue; //no more processing needed here
                }

                //If we got here, then we need to delete this element because it no longer is being directed to be drawn
                element.DestroyMeExpensive();
                window.Elements.RemoveAt( i ); //slightly expensive but ok since we don't really do this too much
                hadAnyApplicableChanges = true;
            }

            int directiveCount = lookup.Count;
            for ( int i = 0; i < directiveCount; i++ )
            {
                ZenmevelUI_CreateElementDirective directive = lookup[i];
                // An unclaimed directive stays in the lookup so that its entry is reused if the
                // same identifier is requested again.
                if ( !directive.HasBeenPopulated ) continue; //This directive has been removed, nothing to do here
                if ( directive.ElementAlreadyExists ) continue; //No need to do anything to it, it is already existing

                //If we got here, we need to create this UI element
                hadAnyApplicableChanges = true;
                ZenmevelUI_Element createdElement = ZenmevelUI_Element.CreateFromDirective( directive, window );
                createdElement.CreatedByCodeDirective = directive;
                //Now that we've created it, we need to raw it, which will handle positioning of the standard Unity stuff
                createdElement.Initialize();
                // Set here so that the per-frame updates, which skip uninitialized elements, start
                // running even if Initialize returned false.
                createdElement.IsConsideredInitialized = true; //this is the easiest way to be sure that everything gets to sync out later
                if ( createdElement.Type == ZenmevelUI_ElementType.Unknown )
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine(
                        "Unknown element type for type " + createdElement.GetType(), Verbosity.ShowAsError );
                //element is added to the window in the unity element constructor
                //It will then get updated in the next pass
            }

            // After any creation or removal, every directive-built element rereads its directive
            // and is marked dirty so that layout is redone.
            if ( hadAnyApplicableChanges )
            {
                for ( int i = window.Elements.Count - 1; i >= 0; i-- )
                {
                    ZenmevelUI_Element element = window.Elements[i];
                    if ( element.CreatedByCodeDirective == null )
                        continue; //This is a manually created element

                    //We may have changed sizes, so update the directive lookup table again
                    element.UpdateFromDirective( element.CreatedByCodeDirective );
                    //Also, everything inside of the element may be skewed too, so we want to do that manually now
                    element.IsPositionOrSizeDirty = true;
                }
            }
        }

        /// <summary>
        /// Leaves the bounds at zero; use the overload with bounds when the element needs a placed
        /// rectangle.
        /// </summary>
        public ZenmevelUI_CreateElementDirective GetNextFree( string PrefabName, Type ControllerType, int CodeDirectiveTag1,
            int CodeDirectiveTag2, string CodeDirectiveTagString )
        {
            return GetNextFree( PrefabName, ControllerType, CodeDirectiveTag1, CodeDirectiveTag2, CodeDirectiveTagString,
                0, 0, 0, 0 );
        }

        public ZenmevelUI_CreateElementDirective GetNextFree( string PrefabName, Type ControllerType, int CodeDirectiveTag1,
            int CodeDirectiveTag2, string CodeDirectiveTagString,
            float Left, float Top, float Width, float Height )
        {
            ZenmevelUI_IdentifierForCreateElementDirective identifier;
            identifier.prefabName = PrefabName;
            identifier.ControllerType = ControllerType;
            identifier.CodeDirectiveTag1 = CodeDirectiveTag1;
            identifier.CodeDirectiveTag2 = CodeDirectiveTag2;
            identifier.CodeDirectiveTagString = CodeDirectiveTagString;

            // A matching identifier returns the same directive object as last pass, so the element
            // built from it survives.
            ZenmevelUI_CreateElementDirective directive = lookup.GetDirectiveByKey( identifier );
            if ( directive == null )
            {
                directive = ZenmevelUI_CreateElementDirective.Create();
                lookup.Add( identifier,
                    directive ); //In order to keep things universal, we don't want to just directive.Identifier
                directive.Identifier = identifier;
            }
            else if ( directive.HasBeenPopulated )
                ZenmevelDebugging.ZenmevelDebugLog(
                    "Error: tried to initialize multiple ui elements with the same id tuple:" + PrefabName + "|" +
                    ControllerType.Name + "|" + CodeDirectiveTag1 + "|" + CodeDirectiveTag2, Verbosity.ShowAsError );

            // This sets HasBeenPopulated and resets the looks fields; the caller fills them in
            // again after this returns.
            directive.ClearForNewPopulation();
            directive.UISpaceBounds.x = Left;
            directive.UISpaceBounds.y = Top;
            directive.UISpaceBounds.width = Width;
            directive.UISpaceBounds.height = Height;

            return directive;
        }
    }
}
