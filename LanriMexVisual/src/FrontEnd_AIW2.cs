using System;
using System.Reflection;
using LanriMex;

/// <summary>
/// The game's front end: it hands the console commands and console variables of each loaded
/// assembly to the console.
/// </summary>
public class FrontEnd_AIW2 : IGameSpecificEngineFrontEnd
{
    /// <summary>
    /// Registers every static [Command] method and [ConVar] field or property of the assembly
    /// under the name its attribute gives. The console keeps them from the first frame on, so an
    /// assembly is never too early and the answer is always true.
    /// </summary>
    public bool Uniterm_ProcessAssemblyForCommandsAndConVars(Assembly assembly)
    {
        foreach (Type type in assembly.GetTypes())
        {
            foreach (MemberInfo member in type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Static))
            {
                IxsaTia.UnitermData.Command command = member.GetCustomAttribute<IxsaTia.UnitermData.Command>();
                if (command != null)
                    Uniterm.RegisterCommand(command.Name, (MethodInfo)member);
                IxsaTia.UnitermData.ConVar conVar = member.GetCustomAttribute<IxsaTia.UnitermData.ConVar>();
                if (conVar != null)
                    Uniterm.RegisterConVar(conVar.Name, member);
            }
        }
        return true;
    }
}
