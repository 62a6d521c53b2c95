/*
 * Loads modder DLLs from the ModdableLogicDLLs folder of the current game data directory and
 * creates instances of named types from them. LoadType finds the assembly through LoadAssembly,
 * looks the type up (optionally as a nested type of an outer type) and instantiates it with
 * Activator. Loaded assemblies are cached by full path, last write time and size, so a repeat
 * request reuses the assembly while a changed file is loaded again. On first load, an assembly is
 * passed to the engine's Uniterm processing, and one IInitialSetupForDLL type in it is run.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Reflection;

namespace IxsaTia
{
    /// <summary>
    /// Cache entry pairing a loaded assembly with the facts about the file it was loaded from.
    /// </summary>
    public class ZenmevelCachedExternalAssembly
    {
        public readonly string FullPath;
        public readonly DateTime LastModified;
        public readonly int Size;
        public readonly Assembly Assembly;

        //Constructors
        public ZenmevelCachedExternalAssembly(System.IO.FileInfo fileInfo, Assembly assembly)
        {
            FullPath = fileInfo.FullName;
            LastModified = fileInfo.LastWriteTime;
            Size = (int) fileInfo.Length;
            Assembly = assembly;
        }

        /// <summary>
        /// An entry matches only when path, last write time and size all equal the file's current
        /// values. A DLL that changed in any of these fails the check and is loaded fresh, and the
        /// old entry stays in the list.
        /// </summary>
        public bool GetMatches(FileInfo fileInfo)
        {
            if (!ZenmevelStrings.Equals(this.FullPath, fileInfo.FullName))
                return false;

            if (!this.LastModified.Equals(fileInfo.LastWriteTime))
                return false;
            if (this.Size != fileInfo.Length)
                return false;
            return true;
        }
    }

    /// <summary>
    /// This class is used to make it so that, based on certain ZenmevelExternalDataPatterns being hooked up to particular ZenmevelDynamicTableRows, we can either pull up or create an external specific value.
    /// </summary>
    public static class ZenmevelExternalTypeManager
    {
        private static readonly List<ZenmevelCachedExternalAssembly> CachedAssemblies = new List<ZenmevelCachedExternalAssembly>();
        /// <summary>
        /// Holds assemblies for which Uniterm_ProcessAssemblyForCommandsAndConVars returned false
        /// at load time.
        /// </summary>
        public static readonly List<Assembly> AssembliesThatNeedToBeProcessedIntoUniterm = new List<Assembly>();

        /// <summary>
        /// When set, LoadAssembly asks it for the assembly and prefers its non-null answer.
        /// </summary>
        public static AlterantiveAssemblyLoader AlternativeLoader = null;

        public static T LoadType<T>( string DllName, string OuterTypeName, string TypeName ) where T : class
        {
            Type t;
            // With an outer type name, TypeName is resolved as a public nested type of the outer
            // type or of its base type. Otherwise it is a full type name in the assembly.
            if ( OuterTypeName.Length > 0 )
            {
                Type outer = LoadTypeItself(DllName, OuterTypeName);
                t = LoadTypeItself(outer, TypeName);
            }
            else
            {
                t = LoadTypeItself(DllName, TypeName);
            }
            if ( t == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Unable to load " + OuterTypeName + "." + TypeName + " from " + DllName, Verbosity.ShowAsError);
                return default(T);
            }

            return InstantiateType<T>(t);
        }
        
        public static T InstantiateType<T>( Type type ) where T : class
        {
            if ( type == null )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: tried to instantiate null type!", Verbosity.ShowAsError);
                return default( T );
            }
            try
            {
                // Activator.CreateInstance needs a parameterless constructor. Exceptions from the
                // constructor are caught below and give null, and a type that is not a T also
                // gives null.
                object o = Activator.CreateInstance(type);
                if ( o is T )
                {
                    return (T)o;
                }
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: type " + type.Name + " from dll " + type.Assembly.FullName + " does not implement " + typeof(T).Name, Verbosity.ShowAsError);
                return default(T);
            }
            catch ( Exception e )
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: exception while instantiating type " + type.Name + " from dll " + type.Assembly.FullName + "\n" + e.ToString(), Verbosity.ShowAsError);
                return default(T);
            }
        }

        public static Type LoadTypeItself( string DllName, string TypeName )
        {
            Assembly assembly = LoadAssembly(DllName);
            if ( assembly == null )
                return null;
            if ( TypeName.Length <= 0 )
                return null;
            try
            {
                // Assembly.GetType returns null when the name, which must include the namespace,
                // is not found.
                Type type = assembly.GetType(TypeName);
                return type;
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: exception while loading type " + TypeName + " from dll " + DllName + "\n" + e.ToString(), Verbosity.ShowAsError);
                return null;
            }
        }
        public static Type LoadTypeItself(Type SearchInType, string TypeName)
        {
            if (SearchInType == null)
                return null;
            if (TypeName.Length <= 0)
                return null;
            Type type = SearchInType.GetNestedType(TypeName);
            if ( type != null )
                return type;
            // Falls back to the base type's nested types when the type itself has no public nested
            // type by that name.
            type = SearchInType.BaseType.GetNestedType(TypeName);
            return type;
        }

        private static Assembly LoadAssembly(string DllName)
        {
            if (DllName.Length <= 0)
                return null;
            // The .dll extension is appended here, so DllName carries none.
            string DllPath = Engine_Universal.CurrentGameDataDirectory + "ModdableLogicDLLs/" + DllName + ".dll";
            try
            {
                FileInfo fileInfo = new FileInfo(DllPath);
                // The cache is scanned first, and a match returns the assembly without running
                // setup again.
                for (int i = 0; i < CachedAssemblies.Count; i++)
                {
                    ZenmevelCachedExternalAssembly existing = CachedAssemblies[i];
                    if (!existing.GetMatches(fileInfo))
                        continue;
                    return existing.Assembly;
                }

                try
                {
                    byte[] bytes = File.ReadAllBytes(DllPath);

                    string MDBPath = Engine_Universal.CurrentGameDataDirectory + "ModdableLogicDLLs/" + DllName + ".dll.mdb";
                    Assembly assembly = null;
                    // An .mdb symbol file next to the DLL is loaded along with it when present.
                    if ( File.Exists(MDBPath) )
                    {
                        byte[] mdbBytes = File.ReadAllBytes(MDBPath); //probably could use a stream, but I'm tired of it not working and this works
                        assembly = Assembly.Load(bytes, mdbBytes);
                    }
                    else
                        assembly = Assembly.Load(bytes);

                    // A non-null answer from AlternativeLoader replaces the assembly just loaded.
                    // If it answers null, the bytes are loaded again without symbols.
                    if ( AlternativeLoader != null )
                    {
                        assembly = AlternativeLoader.GetAssembly(DllName);
                        if ( assembly != null )
                            Console.WriteLine("AlternativeLoader success! " + DllName);
                    }
                    if (assembly == null)
                        assembly = Assembly.Load(bytes);

                    ZenmevelCachedExternalAssembly cached = new ZenmevelCachedExternalAssembly(fileInfo, assembly);
                    // The assembly is cached before the setup step below, because that step calls
                    // LoadType, which reaches LoadAssembly again and must find this entry instead
                    // of reloading the DLL.
                    CachedAssemblies.Add(cached);

                    if (!Engine_Universal.GameSpecificEngine.Uniterm_ProcessAssemblyForCommandsAndConVars(cached.Assembly))
                        AssembliesThatNeedToBeProcessedIntoUniterm.Add(cached.Assembly);

                    // In unit test mode, DLLs whose name contains Visualization skip the setup
                    // step.
                    if (Engine_Universal.InUnitTestMode && DllName.Contains("Visualization"))
                    {
                        ///skipping all this and the below, as is may crash for DLLs that were made for real play
                    }
                    else
                    {
                        try
                        {
                            //this next bit tries to make sure that the assembly is initialized
                            Type[] types = assembly.GetExportedTypes();
                            // Only the first exported type implementing IInitialSetupForDLL is
                            // instantiated and run. An exception here is logged, and the assembly
                            // is still returned.
                            for (int j = 0; j < types.Length; j++)
                            {
                                Type tt = types[j];
                                if (tt.GetInterface("IInitialSetupForDLL") == null)
                                    continue;
                                string TypeName = tt.FullName;
                                IInitialSetupForDLL initialSetup = LoadType<IInitialSetupForDLL>(DllName, string.Empty, TypeName);
                                initialSetup.RunInitialSetup();
                                break;
                            }
                        }
                        catch (Exception e)
                        {
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Unable to run InitialSetupForDLL for dll " + DllName + ", error: " + e, Verbosity.ShowAsError);
                        }
                    }
                    return assembly;
                }
                catch (Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: exception while loading dll from path " + DllPath + "\n" + e.ToString(), Verbosity.ShowAsError);
                }
            }
            catch (Exception e)
            {
                // Errors from reading file information or scanning the cache end here, and like
                // the inner failure path they return null.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Error: exception while searching for cached copy of dll from path " + DllPath + "\n" + e.ToString(), Verbosity.ShowAsError);
            }
            return null;
        }
    }

    /// <summary>
    /// When set as ZenmevelExternalTypeManager.AlternativeLoader, it can supply the assembly for a
    /// DLL name.
    /// </summary>
    public abstract class AlterantiveAssemblyLoader
    {
        /// <summary>
        /// Returns the assembly for the given DLL name, or null to let the bytes read from disk be
        /// used.
        /// </summary>
        public abstract Assembly GetAssembly(string AssemblyName);
    }
}
