using IxsaTia;
using System;

namespace IxsaTia
{
    /// <summary>
    /// Names a plugin type by DLL and type name. IsValidImplementation records whether creating an
    /// instance worked when the definition was loaded.
    /// </summary>
    public class ExternalClassDefinition<ExternalType> where ExternalType : class
    {
        public string DllName = string.Empty;
        public string TypeName = string.Empty;
        public bool IsValidImplementation = true;

        /// <summary>
        /// Loads a new instance on every call. Any exception from the loader reaches the caller.
        /// </summary>
        public ExternalType CreateNewInstance()
        {
            return ZenmevelExternalTypeManager.LoadType<ExternalType>(DllName, string.Empty, TypeName);
        }

        /// <summary>
        /// Reads "&lt;prefix&gt;_dll_name" and "&lt;prefix&gt;_type_name". The ref target is
        /// replaced only by a definition that loaded, or when it is null or already invalid. So a
        /// failing or empty override never displaces a valid earlier definition.
        /// </summary>
        public static void LoadDefinition(ref ExternalClassDefinition<ExternalType> TypeToReplaceIfValidOrNull, string prefix, ZenmevelXMLElement Data)
        {
            ExternalClassDefinition<ExternalType> NewType = new ExternalClassDefinition<ExternalType>();

            // These fields are required unless a partial record is being read. In that case they
            // may stay empty and end up in the else branch below.
            Data.Fill(prefix + "_dll_name", ref NewType.DllName, !ZenmevelXML.ReadingPartialRecord);
            Data.Fill(prefix + "_type_name", ref NewType.TypeName, !ZenmevelXML.ReadingPartialRecord);

            if (NewType.DllName != null && NewType.DllName.Length > 0 && NewType.TypeName != null && NewType.TypeName.Length > 0) {
                try
                {
                    // This throwaway instance only proves the type can be built. Its result is
                    // discarded.
                    NewType.CreateNewInstance();
                }
                catch(Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog(e.ToString(), Verbosity.ShowAsError);
                    NewType.IsValidImplementation = false;
                    if (TypeToReplaceIfValidOrNull == null || !TypeToReplaceIfValidOrNull.IsValidImplementation)
                        TypeToReplaceIfValidOrNull = NewType; //by virtue of NewType having gotten set to false already, we'll be replacing with a false value, same as we would with the vanilla expansion
                    // Returns early so the success assignment below cannot run for a failed load.
                    return;
                }

                //success!  Keep it
                if(NewType.IsValidImplementation)
                    TypeToReplaceIfValidOrNull = NewType;
            }
            else
            {
                NewType.IsValidImplementation = false; //we must've gotten here by loading a type with no data in this case
                if (TypeToReplaceIfValidOrNull == null || !TypeToReplaceIfValidOrNull.IsValidImplementation)
                    TypeToReplaceIfValidOrNull = NewType; //by virtue of NewType having gotten set to false already, we'll be replacing with a false value, same as we would with the vanilla expansion
            }
        }
    }
}
