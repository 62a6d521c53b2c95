using System;
using IxsaTia;
using IxsaTia.UnitermData;

namespace Zenmevel.AIW2.External
{
    /// <summary>
    /// The console's stand-in for the key-binding window, which is not part of the game yet.
    /// </summary>
    public class BindCommand
    {
        /// <summary>
        /// Binds the action as the window does: current bindings to the temp copies, the action's
        /// temp key and first modifier changed, temp copies back to current (which relinks the
        /// action's keys at once), then the bindings saved to inputmappings.dat, which start-up
        /// reads back.
        /// </summary>
        [Command( "bind", "Binds an input action to a key, with a modifier key if given, and saves the bindings", "action key [modifier]" )]
        public static string Bind( string Action, string Key, string Modifier = "None" )
        {
            InputActionTypeData action = InputActionTypeDataTable.ActionsAll.Find( Row => Row.InternalName == Action );
            if ( action == null )
                return "Unknown action: " + Action;
            foreach ( string name in new[] { Key, Modifier } )
                if ( !Enum.IsDefined( typeof( ZenmevelInputCode ), name ) )
                    return "Unknown key: " + name;
            InputActionTypeDataTable.Instance.CopyCurrentValuesToTemp();
            action.TempKeyCode = Enum.Parse<ZenmevelInputCode>( Key );
            action.TempModifier1KeyCode = Enum.Parse<ZenmevelInputCode>( Modifier );
            InputActionTypeDataTable.Instance.CopyTempValuesToCurrent();
            ZenmevelInput.SaveInputMappingsToDisk();
            return Action + " = " + action.GetHumanReadableKeyCombo();
        }
    }
}
