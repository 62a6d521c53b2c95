using System.Collections.Generic;

namespace IxsaTia
{
    /// <summary>
    /// Table of interface windows, loaded from an XML directory. Each row names its controller by
    /// dll_name and type_name, and holds one child node per element, which is read as a create
    /// element directive; the element controllers named there are nested in the window's type.
    /// The interface host updates every row each frame.
    /// </summary>
    public class ZenmevelUI_WindowTable : ZenmevelDynamicTable<ZenmevelUI_Window>
    {
        public static readonly ZenmevelUI_WindowTable Instance = new ZenmevelUI_WindowTable();

        public ZenmevelUI_WindowTable() : base( "UIWindow", ZenmevelDynamicTableType.XMLDirectory, true, false )
        {
        }

        public override DelReturn NodeProcessor( ZenmevelXMLElement Data, ZenmevelUI_Window TypeDataObject )
        {
            Data.Fill( "dll_name", ref TypeDataObject.DllName, !ZenmevelXML.ReadingPartialRecord );
            Data.Fill( "type_name", ref TypeDataObject.TypeName, !ZenmevelXML.ReadingPartialRecord );
            // A controller that fails to load is logged here and again by the window's first
            // update, which then leaves the window alone.
            TypeDataObject.Controller = ZenmevelExternalTypeManager.LoadType<IZenmevelUI_Window_Controller>( TypeDataObject.DllName, string.Empty, TypeDataObject.TypeName );
            if ( TypeDataObject.Controller != null )
                TypeDataObject.Controller.SetWindow( TypeDataObject );

            // The canvas comes first, since elements are placed under it.
            TypeDataObject.DoInit();
            List<ZenmevelXMLElement> elementNodes = Data.GetChildren();
            for ( int i = 0; i < elementNodes.Count; i++ )
            {
                ZenmevelUI_Element element = ZenmevelUI_Element.ReadElementFromXML( elementNodes[i], TypeDataObject );
                // As for elements made from a controller's directives: set up, then updated from
                // the next frame on.
                element.Initialize();
                element.IsConsideredInitialized = true;
            }
            return DelReturn.Continue;
        }
    }
}
