using System.Reflection;

namespace LanriMex
{
    public interface IGameSpecificEngineFrontEnd
    {
        /// <summary>
        /// Registers the assembly's console commands and console variables; false means they could
        /// not be registered.
        /// </summary>
        bool Uniterm_ProcessAssemblyForCommandsAndConVars( Assembly assembly );
    }
}
