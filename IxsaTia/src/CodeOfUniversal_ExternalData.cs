/*
 * Loads XML game-data files from the base configuration folder, enabled expansions and XML mods,
 * and hands the text of each file to a per-type parser. ZenmevelGameData works out the folder for
 * each source, lists its .xml files and reads them one by one. It tags each file with a label
 * built from the source and the file name, for use in error logs. ZenmevelAbstractExternalData
 * drives that loop for each source and parses the root element of each file. Around the subclass's
 * ProcessSingleFileContents it sets the static ZenmevelXML error-log state, so messages logged
 * while parsing are gathered and reported per file, and PostProcessAfterAllFiles runs once after
 * every source. The file also holds a small material set that applies float and color overrides to
 * a renderer one time.
 */
using System.IO;
using UnityEngine;

namespace IxsaTia
{
    public static class ZenmevelGameData
    {
        private const string FILENAME_EXTENSION = ".xml";

        /// <summary>
        /// Builds the folder for one data source using forward slashes and a trailing slash. A null
        /// source name becomes the literal text "null". For example, folder "Units" from XmlMod
        /// "Foo" gives CurrentBaseDirectory + "XMLMods/Foo/Units/".
        /// </summary>
        private static string GetTargetPath(string folderName, string OtherSourceNameOrNull, DataSource Source)
        {
            string targetPath;
            switch (Source)
            {
                case DataSource.Normal:
                    targetPath = Engine_Universal.CurrentGameDataDirectory + "Configuration/";
                    break;
                case DataSource.XmlMod:
                    targetPath = Engine_Universal.CurrentBaseDirectory + "XMLMods/" + (OtherSourceNameOrNull == null ? "null" : OtherSourceNameOrNull) + "/";
                    break;
                case DataSource.Expansion:
                    targetPath = Engine_Universal.CurrentBaseDirectory + "Expansions/" + (OtherSourceNameOrNull == null ? "null" : OtherSourceNameOrNull) + "/GameData/Configuration/";
                    break;
                // An unknown source value gets its own folder under the game data directory, named
                // after the enum value, so it reads nothing unless that folder exists.
                default:
                    targetPath = Engine_Universal.CurrentGameDataDirectory + "UnknownDataSourceType/" + Source + "/";
                    break;
            }

            targetPath += folderName + "/";

            return targetPath;
        }

        /// <summary>
        /// Returns the .xml files in the source's folder, or null when the folder does not exist;
        /// LoadGameDataFromFilesList treats null as nothing to load. The out value is the log
        /// prefix that file names are later appended to, for example "EXPANSION_Foo_", or just "_"
        /// for the base data.
        /// </summary>
        public static string[] GetFileList(string folderName, string OtherSourceNameOrNull, DataSource Source, out string ErrorLogAppendedRowInfo)
        {
            switch (Source)
            {
                case DataSource.Expansion:
                    ErrorLogAppendedRowInfo = "EXPANSION_" + (OtherSourceNameOrNull == null ? "null" : OtherSourceNameOrNull) + "_";
                    break;
                case DataSource.XmlMod:
                    ErrorLogAppendedRowInfo = "MOD_" + (OtherSourceNameOrNull == null ? "null" : OtherSourceNameOrNull) + "_";
                    break;
                case DataSource.Normal:
                default:
                    ErrorLogAppendedRowInfo = "_";
                    break;
            }

            string targetPath = GetTargetPath(folderName, OtherSourceNameOrNull, Source);

            if ( !Directory.Exists(targetPath) )
                return null;
            string[] files = Directory.GetFiles(targetPath, "*" + FILENAME_EXTENSION);
            return files;
        }
        /// <summary>
        /// Reads each listed file in order and passes its full text to Processor, along with the
        /// prefix plus the file name without extension. For example, "EXPANSION_Foo_" and
        /// "Balance.xml" give "EXPANSION_Foo_Balance". A failed or empty read is logged and the
        /// loop moves on to the next file.
        /// </summary>
        public static void LoadGameDataFromFilesList(string[] files, string ErrorLogAppendedRowInfo, SingleFileContentProcessor Processor )
        {

            if (files == null)
                return;

            string file = null;
            for (int i = 0; i < files.Length; i++)
            {
                file = files[i];
                // The test is on the whole path, so a '~' in any directory name skips the file,
                // just as one in the file name does.
                if (file.Contains("~"))
                {
                    //just skip it
                }
                else
                {
                    if (File.Exists(file))
                    {
                        // The catch also covers exceptions thrown by Processor, so a parser
                        // failing on one file is logged as a disk read error and does not stop the
                        // remaining files.
                        try
                        {
                            string contents = File.ReadAllText(file);
                            if (contents != null && contents.Length > 0)
                                Processor(contents, ErrorLogAppendedRowInfo + Path.GetFileNameWithoutExtension(file));
                            else
                                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Empty contents in file: " + file, Verbosity.ShowAsError);
                        }
                        catch (System.Exception e)
                        {
                            ZenmevelDebugging.ZenmevelDebugLog("Error: tried to load " + file + ", but hit an error in actually reading the data from disk. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                        }
                    }
                    else
                        ZenmevelDebugging.ZenmevelDebugLogSingleLine("Missing file: " + file, Verbosity.ShowAsError);
                }
            }
        }


    }//class

    public abstract class ZenmevelAbstractExternalData
    {
        protected abstract string FolderName { get; }
        protected abstract void ProcessSingleFileContents(ZenmevelXMLElement root);
        protected abstract void PostProcessAfterAllFiles();

        /// <summary>
        /// Runs the same list-and-load step for each source in the order DoForXmlFolders gives,
        /// base data first. Only then does it call PostProcessAfterAllFiles, so that hook sees the
        /// data from every source.
        /// </summary>
        public void LoadFromDisk()
        {
            ZenmevelXML.DoForXmlFolders(XmlLoadType.LoadBaseAndExpansionsAndMods,
                delegate (string OtherSourceNameOrNull, DataSource Source)
                {
                    string ErrorLogAppendedID;
                    string[] files = ZenmevelGameData.GetFileList(FolderName, OtherSourceNameOrNull, Source, out ErrorLogAppendedID);
                    ZenmevelGameData.LoadGameDataFromFilesList(files, ErrorLogAppendedID, ProcessSingleFileContents);
                });

            PostProcessAfterAllFiles();
        }


        /// <summary>
        /// Collects custom data from the root of every loaded file across all sources; it is read
        /// back per namespace through GetCustomData_Slow.
        /// </summary>
        private readonly CustomDataLookup CustomData = new CustomDataLookup();
        /// <summary>
        /// One buffer is reused for every file and cleared after each one, so each error report
        /// holds only the errors of that file.
        /// </summary>
        private readonly ZenmevelCharacterBuffer errorBuffer = new ZenmevelCharacterBuffer();
        /// <summary>
        /// Handles one file: it parses the root, skips files marked ready="0", and sets the shared
        /// ZenmevelXML error state around the subclass call.
        /// </summary>
        private void ProcessSingleFileContents(string TextToProcess, string ErrorLogAppendedRowInfo)
        {
            if (TextToProcess == null || !(TextToProcess.Length > 0))
                return;

            ZenmevelXMLElement root;
            try
            {
                // A parse failure inside ZenmevelParseRootElement is logged there and returns
                // null; only exceptions thrown here reach the catch below.
                root = ZenmevelXMLElement.GetFor(ZenmevelXML.ZenmevelParseRootElement(TextToProcess));
            }
            catch (System.Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error deserializing external constants: \n" + e.ToString(), Verbosity.ShowAsError);
                return;
            }
            // A root with ready="0" is skipped before any shared state is set or custom data is
            // read; a missing attribute counts as 1.
            int ready = root.GetInt32("ready", 1);
            if (ready == 0)
                return;

            bool partialResult = root.GetBool("is_partial_record", false);

            // ZenmevelXML.Log reads these statics, so they must be set before the subclass parses.
            // With folder "Units" the row name becomes, for example,
            // "Units_EXPANSION_Foo_Balance", or "Units__Balance" for base data.
            ZenmevelXML.ReadingPartialRecord = partialResult;
            ZenmevelXML.CurrentErrorLog = errorBuffer;
            ZenmevelXML.CurrentErrorLog_OuterRowName = FolderName + "_" + ErrorLogAppendedRowInfo;
            CustomData.ParseCustomDataIntoSet(root);

            ProcessSingleFileContents(root);

            // Afterwards the log target is reset to null, so later ZenmevelXML.Log calls go to the
            // main log rather than into this object's buffer.
            if (errorBuffer.GetLength() > 0)
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Errors in reading " + this.GetType().Name + errorBuffer.ToString(), Verbosity.ShowAsError);
            errorBuffer.Clear();
            ZenmevelXML.CurrentErrorLog_OuterRowName = string.Empty;
            ZenmevelXML.CurrentErrorLog_SubRowName = string.Empty;
            ZenmevelXML.CurrentErrorLog = null;
        }

        public CustomDataSet GetCustomData_Slow(string Namespace)
        {
            return CustomData.GetCustomData_Slow(Namespace);
        }
        public string DebugCustomData_GetAllKeysInAllNamespaces()
        {
            return CustomData.Debug_GetAllKeysInAllNamespaces();
        }
    }//class

    /// <summary>
    /// Sets a shared material on a renderer and overrides chosen float and color properties through
    /// a property block.
    /// </summary>
    [System.Serializable]
    public class ZenmevelInstanceMaterialSet
    {
        [System.Serializable]
        public enum PropertyType
        {
            Float,
            Color
        }
        [System.Serializable]
        public class PropertySetter
        {
            public PropertyType Type = PropertyType.Float;
            public string PropertyName = string.Empty;
            public float Float = 0f;
            public UnityEngine.Color Color = UnityEngine.Color.black;
        }

        public Renderer Renderer;
        public Material SharedMaterial;
        public PropertySetter[] Properties;
        private bool HasApplied = false;
        private static MaterialPropertyBlock materialProperties;

        /// <summary>
        /// Runs at most once per instance. HasApplied is set before the null checks, so a set
        /// missing its renderer, material or properties is not retried on a later call.
        /// </summary>
        public void Apply()
        {
            if (HasApplied)
                return;
            HasApplied = true;
            // Renderer and SharedMaterial use Unity's object truth test, which is also false for
            // destroyed objects.
            if (!Renderer || !SharedMaterial || Properties == null)
                return;

            Renderer.sharedMaterial = SharedMaterial;

            // The block is static and shared by all instances; clearing it first keeps properties
            // set by an earlier Apply on another renderer from being carried over.
            if (materialProperties == null)
                materialProperties = new MaterialPropertyBlock();
            else
                materialProperties.Clear();
            for (int i = 0; i < Properties.Length; i++)
            {
                PropertySetter prop = Properties[i];
                if (prop == null)
                    continue;
                // Null entries are skipped, and a type other than Float or Color sets nothing.
                switch (prop.Type)
                {
                    case PropertyType.Float:
                        materialProperties.SetFloat(prop.PropertyName, prop.Float);
                        break;
                    case PropertyType.Color:
                        materialProperties.SetColor(prop.PropertyName, prop.Color);
                        break;
                }
            }
            Renderer.SetPropertyBlock(materialProperties);
        }
    }
}
