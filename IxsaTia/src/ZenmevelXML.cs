/*
 * Loads XML and text configuration for the game from the base data folder, installed expansions
 * and XML mods. DoForXmlFolders sets the order: base data first, then each installed and enabled
 * expansion, then every XML mod, so later sources are read afterwards and can add to or update
 * earlier rows. The table importer turns each child of a file's root into a named row. Full
 * records create rows and partial records reuse existing ones, and copy_from and deprecation links
 * are applied before the node goes to a processor supplied by the caller. Static error-log fields,
 * shared with the rest of the loader, let Log tag each message with the row being read.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace IxsaTia
{
    public static class ZenmevelXML
    {
        public static bool CheckXMLValidity = true;

        /// <summary>
        /// Set for each row or file before its processor runs, and left as it is afterwards; it
        /// tells the processor whether the current record is partial.
        /// </summary>
        public static bool ReadingPartialRecord = false;
        /// <summary>
        /// When this is set, Log writes into this buffer; when it is null, messages go to the main
        /// log as hidden entries.
        /// </summary>
        public static ZenmevelCharacterBuffer CurrentErrorLog = null;
        public static string CurrentErrorLog_OuterRowName = string.Empty;
        public static string CurrentErrorLog_SubRowName = string.Empty;
        /// <summary>
        /// Joins the outer and sub row names with a dot; for example, "Units_Balance" and "weapon"
        /// give "Units_Balance.weapon". With an empty sub name, only the outer name is used.
        /// </summary>
        public static string CurrentErrorLog_RowName
        {
            get
            {
                string returnThis = CurrentErrorLog_OuterRowName;
                if (CurrentErrorLog_SubRowName.Length > 0)
                    returnThis += "." + CurrentErrorLog_SubRowName;
                return returnThis;
            }
        }
        /// <summary>
        /// Each message starts on a new line as "&lt;row name&gt;: &lt;message&gt;", so a buffer
        /// gathering many messages reads as one entry per line.
        /// </summary>
        public static void Log(string Message)
        {
            if (CurrentErrorLog == null)
                ZenmevelDebugging.ZenmevelDebugLog("XML Logging redirected to main log: " + Message, Verbosity.DoNotShow);
            else
                CurrentErrorLog.Add("\n").Add(CurrentErrorLog_RowName).Add(": ").Add(Message);
        }

        /// <summary>
        /// Loads a file and returns its root element. It returns null for a null or empty path, a
        /// load error or a missing root, and logs errors here rather than throwing them.
        /// </summary>
        public static XmlElement ZenmevelLoadRootElement(string Filepath)
        {
            if (Filepath == null || Filepath == String.Empty)
                return null;

            XmlDocument xmlDoc = null;
            XmlElement rootNode = null;
            try
            {
                xmlDoc = new XmlDocument();
                // A null resolver keeps the parser from fetching any external DTDs or entities the
                // document refers to.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(Filepath);
                rootNode = xmlDoc.DocumentElement;
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("ZenmevelXML::ZenmevelLoadRootElement(), error opening file " + Filepath + ":" + e.ToString(), Verbosity.ShowAsError);
                return null;
            }
            if (rootNode == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("ZenmevelXML::ZenmevelLoadRootElement(), Missing root xml element in file " + Filepath, Verbosity.ShowAsError);
                return null;
            }

            return rootNode;
        }
        /// <summary>
        /// Same as ZenmevelLoadRootElement, but parses the given text instead of a file, and the
        /// error log includes the whole document text.
        /// </summary>
        public static XmlElement ZenmevelParseRootElement(string XmlDocumentAsString)
        {
            if (ZenmevelStrings.IsEmpty(XmlDocumentAsString))
                return null;

            XmlDocument xmlDoc = null;
            XmlElement rootNode = null;
            try
            {
                xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(XmlDocumentAsString);
                rootNode = xmlDoc.DocumentElement;
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("ZenmevelXML::ZenmevelLoadRootElement(), error parsing xml document from string\nDocument:\n===\n" + XmlDocumentAsString + "\n===\nError:\n===\n" + e.ToString(), Verbosity.ShowAsError);
                return null;
            }
            if (rootNode == null)
            {
                ZenmevelDebugging.ZenmevelDebugLog("ZenmevelXML::ZenmevelLoadRootElement(), Missing root xml element in document:\n===\n" + XmlDocumentAsString, Verbosity.ShowAsError);
                return null;
            }

            return rootNode;
        }

        /// <summary>
        /// First calls Processor with a null name for the base data; for any load type other than
        /// LoadBaseAndExpansionsAndMods, that is the only call. Otherwise it then calls Processor
        /// with each expansion's internal name in table order, skipping those not installed and
        /// enabled, and then with every XML mod in table order.
        /// </summary>
        public static void DoForXmlFolders(XmlLoadType LoadType, ZenmevelXmlFolderProcessor Processor)
        {
            if (Processor == null)
                return;
            
            //Do this for the normal files
            Processor(null, DataSource.Normal);

            //If they didn't ask for mods, then we're done
            switch (LoadType)
            {
                case XmlLoadType.LoadBaseAndExpansionsAndMods:
                    break;
                default:
                    return;
            }

            //Do this for installed expansions
            for (int i = 0; i < ExpansionTable.Instance.Rows.Count; i++)
            {
                Expansion row = ExpansionTable.Instance.Rows[i];
                if (Expansion.GetExpansionStatus(row, false) != ExpansionsStatus.InstalledAndEnabled)
                    continue;//skip
                
                Processor(row.InternalName, DataSource.Expansion);
            }

            //Then do this for XMLMods
            for (int i = 0; i < XmlModTable.Instance.Rows.Count; i++)
            {
                XmlMod row = XmlModTable.Instance.Rows[i];
                Processor(row.InternalName, DataSource.XmlMod);
            }
        }

        /// <summary>
        /// Imports every .xml file from each source's folder named after Table.SourceName into
        /// Table. ForExpansion is passed as null for all of them, and the Break result from each
        /// file is not used, so every file in every folder is read.
        /// </summary>
        public static void ImportIntoDynamicTable_XMLDirectory<T>(XmlLoadType LoadType, ZenmevelDynamicTable<T> Table, XmlDynamicTableImportRowProcessor<T> Processor)
            where T : ZenmevelDynamicTableRow, new()
        {
            ZenmevelXmlFolderProcessor FolderProcessor = delegate (string OtherSourceNameOrNull, DataSource Source)
            {
                switch (Source)
                {
                    case DataSource.Normal:
                        // Base data comes from Configuration/<SourceName>/ under the game data
                        // directory; a missing folder just adds nothing.
                        string directory = Engine_Universal.CurrentGameDataDirectory + "Configuration/" + Table.SourceName + "/";
                        if (System.IO.Directory.Exists(directory))
                        {
                            string[] files = System.IO.Directory.GetFiles(directory, "*.xml");

                            for (int j = 0; j < files.Length; j++)
                                ImportIntoDynamicTable<T>(Table, files[j], Processor, null);
                        }
                        break;
                    case DataSource.Expansion:
                        // Expansion and mod sources need a non-empty name; without one, that
                        // source is skipped.
                        if (OtherSourceNameOrNull == null || !(OtherSourceNameOrNull.Length > 0))
                            return;
                        // The expansion row is looked up without creating it; an unknown name is
                        // logged and its folder is skipped, while an expansion that is not
                        // installed is skipped silently.
                        Expansion expansion = ExpansionTable.Instance.GetRowByName(OtherSourceNameOrNull, false);
                        if (expansion == null)
                        {
                            ZenmevelDebugging.ZenmevelDebugLogSingleLine("Could not find expansion '" + OtherSourceNameOrNull + "'", Verbosity.ShowAsError);
                            break;
                        }

                        if (!expansion.IsInstalled)
                            return;
                        string expansionDirectory = expansion.FullDirectoryPath + "GameData/Configuration/" + Table.SourceName + "/";
                        if (System.IO.Directory.Exists(expansionDirectory))
                        {
                            string[] files = System.IO.Directory.GetFiles(expansionDirectory, "*.xml");

                            for (int j = 0; j < files.Length; j++)
                                ImportIntoDynamicTable<T>(Table, files[j], Processor, null);
                        }
                        break;
                    case DataSource.XmlMod:
                        if (OtherSourceNameOrNull == null || !(OtherSourceNameOrNull.Length > 0))
                            return;
                        string modDirectory = Engine_Universal.CurrentBaseDirectory + "XMLMods/" + OtherSourceNameOrNull + "//" + Table.SourceName + "/";
                        if (System.IO.Directory.Exists(modDirectory))
                        {
                            string[] files = System.IO.Directory.GetFiles(modDirectory, "*.xml");

                            for (int j = 0; j < files.Length; j++)
                                ImportIntoDynamicTable<T>(Table, files[j], Processor, null);
                        }
                        break;
                }
            };

            DoForXmlFolders(LoadType, FolderProcessor);
        }

        /// <summary>Returns true if the reading terminated early, like from a break in the DelReturn processing (used for example to stop reading if a string parse failed</summary>
        public static bool ImportIntoDynamicTable<T>(ZenmevelDynamicTable<T> Table, string Path, XmlDynamicTableImportRowProcessor<T> Processor, Expansion ForExpansion)
            where T : ZenmevelDynamicTableRow, new()
        {
            // Each child of the root is one row keyed by its name attribute. Rows it copies from
            // or deprecates must already be in Table from earlier children or files, so the order
            // of children and files matters.
            string Filepath = Path;
            ZenmevelXMLElement root;
            try
            {
                root = ZenmevelXMLElement.GetFor(ZenmevelLoadRootElement(Filepath));
            }
            catch (Exception e)
            {
                Table.LogError("Error in ZenmevelXML.ImportIntoDynamicTable while reading " + Filepath + ": " + e.ToString() + "\n\n" + e.StackTrace);
                return false;
            }
            List<ZenmevelXMLElement> nodes = root.GetChildren();
            // Created once and reused for every child; the attribute list is cleared before each
            // copy.
            List<string> tempExcludeListForAttributeCopying = new List<string>();
            List<string> tempExcludeListForChildrenCopying = new List<string>();
            for (int i = 0; i < nodes.Count; i++)
            {
                ZenmevelXMLElement CurrentNode = nodes[i];

                // Children without a name are logged and skipped, since rows are found by this
                // name.
                string InternalName = CurrentNode.GetString("name", string.Empty);
                if (!(InternalName.Length > 0))
                {
                    Table.LogError("Error in ZenmevelXML.ImportIntoDynamicTable while reading " + Filepath + ": root had a child element with no 'name' attribute:\n" + CurrentNode.OuterXml);
                    continue;
                }

                // Deprecation is handled before the ready check, so even a child with ready="0" is
                // combined with the named row through TotallyReplaceContentsOf.
                string deprecatedInFavorOf = CurrentNode.GetString("deprecated_in_favor_of", string.Empty);
                bool deprecatedInFavorOfSetting = false;
                if (deprecatedInFavorOf.Length > 0)
                {
                    // Passing false looks the row up without creating it; a name not defined by an
                    // earlier child or file is logged and the link is ignored.
                    T forDeprecation = Table.GetRowByName(deprecatedInFavorOf, false, ForExpansion);
                    if (forDeprecation == null)
                        Table.LogError("row '" + InternalName + "' says that it is deprecated_in_favor_of row '" + deprecatedInFavorOf + "' but that row was not defined yet! (the one being deprecated needs to be later in the file than the one it's defaulting to)");
                    else
                    {
                        forDeprecation.RawElement.TotallyReplaceContentsOf(CurrentNode);
                        deprecatedInFavorOfSetting = true;
                    }
                }

                int readyValue = CurrentNode.GetInt32("ready", 1);
                if (readyValue == 0)
                    continue;
                
                bool partialResult = CurrentNode.GetBool("is_partial_record", false);

                // Full records may create the row. Partial records pass false, so a partial record
                // for a name that no earlier child or file defined gets null and is logged and
                // skipped.
                T targetRow = Table.GetRowByName(InternalName, !partialResult, ForExpansion);
                if (targetRow == null)
                {
                    Table.LogError("internal name '" + InternalName + "' had a partial record defined before the first full one");
                    continue;
                }
                // The row's RawElement is replaced by the newest node, so a later partial record
                // replaces the element that an earlier full one set.
                targetRow.RawElement = CurrentNode;
                if (deprecatedInFavorOfSetting)
                    targetRow.WasCopiedViaDeprecation = true;
                // copy_from is resolved against the same table into copySource, which stays
                // default(T) when the attribute or the row is absent.
                T copySource = default(T);
                CurrentNode.Fill<T>("copy_from", Table, ref copySource);
                targetRow.CopiedFrom = copySource;
                if (!deprecatedInFavorOfSetting)
                {
                    //only copy things if it wasn't generated via deprecation copying, afterall
                    List<string> txtWeNeedToEscape = new List<string>();
                    // Copying happens only on the first read of a row (HasReadData false), so a
                    // later partial record does not copy again. The source must already have a
                    // RawElement, meaning it was read earlier.
                    if (targetRow.CopiedFrom != null && !targetRow.HasReadData)
                    {
                        if (targetRow.CopiedFrom.RawElement == null)
                            Table.LogError("row " + targetRow.InternalName + " has copy_from='" + targetRow.CopiedFrom.InternalName + "' but that is not defined before this one!");
                        else
                        {
                            tempExcludeListForAttributeCopying.Clear();
                            targetRow.AddToChildXMLAttributesNotToCopy(tempExcludeListForAttributeCopying);
                            // Attributes, then children, are copied from the source element. The
                            // names the row type adds to the exclude lists are left out, and for
                            // children so are those listed in exclude_children_from_copy.
                            targetRow.CopiedFrom.RawElement.CopyAttributesIntoBlanksOf(targetRow.RawElement, tempExcludeListForAttributeCopying, txtWeNeedToEscape);

                            CurrentNode.FillList("exclude_children_from_copy", tempExcludeListForChildrenCopying, false, true);
                            targetRow.AddToChildXMLNodesNotToCopy(tempExcludeListForChildrenCopying);
                            targetRow.CopiedFrom.RawElement.CopyChildrenTo(targetRow.RawElement, tempExcludeListForChildrenCopying, true);
                        }
                    }
                }
                // A row without a copy source points at itself, so CopiedFrom is never null past
                // this line.
                if (targetRow.CopiedFrom == null)
                    targetRow.CopiedFrom = targetRow;

                // Set here so the processor and Log see this row's partial flag and name. Both row
                // names are cleared after the processor runs, while ReadingPartialRecord keeps
                // this value.
                ReadingPartialRecord = partialResult;

                CurrentErrorLog_OuterRowName = targetRow.InternalName;
                // A second full record with the same name is logged, but it is still processed and
                // overwrites the earlier values.
                if (targetRow.HasReadData && !ReadingPartialRecord)
                    Table.LogError("internal name '" + targetRow.InternalName + "' occured more than once");

                targetRow.DisplayName = CurrentNode.GetString("display_name");
                targetRow.GetCustomDataLookup().ParseCustomDataIntoSet(CurrentNode);

                DelReturn Response = Processor(CurrentNode, targetRow);

                CurrentErrorLog_OuterRowName = string.Empty;
                CurrentErrorLog_SubRowName = string.Empty;

                // The row is marked as read only after the processor runs, so the duplicate and
                // copy checks above see only the state left by earlier records.
                targetRow.HasReadData = true;

                // These flags can only be turned on; a later record without is_default or
                // is_hidden leaves an earlier true in place.
                if (CurrentNode.GetBool("is_default"))
                    targetRow.IsDefault = true;
                if (CurrentNode.GetBool("is_hidden"))
                    targetRow.IsHidden = true;
                CurrentNode.Fill("sort_order", ref targetRow.SortOrder, false);

                // Break takes effect only after the current row's bookkeeping is finished; the
                // remaining children are not read.
                if (Response == DelReturn.Break)
                    return true;
            }//for i

            return false;
        }//function

        /// <summary>
        /// Reads only the base game data folder, without expansions or mods. The folder must exist,
        /// since Directory.GetFiles throws otherwise. The per-file Break result is not used, so a
        /// Break ends only that file.
        /// </summary>
        public static void ImportAndProcessDirectory(string SubDirectory, XmlGeneralRowProcessor Processor)
        {
            string directory = Engine_Universal.CurrentGameDataDirectory + SubDirectory + "/";
            string[] files = System.IO.Directory.GetFiles(directory, "*.xml");

            int filesLength = files.Length;
            for (int i = 0; i < filesLength; i++)
                ImportAndProcessXmlFile(files[i], Processor);
        }//function

        /// <summary>
        /// Hands the processor each child of the root together with the root itself, with no name,
        /// ready or copy handling. Returns true when the processor returns Break, which stops at
        /// that child.
        /// </summary>
        public static bool ImportAndProcessXmlFile(string Path, XmlGeneralRowProcessor Processor)
        {
            string Filepath = Path;
            ZenmevelXMLElement root;
            try
            {
                root = ZenmevelXMLElement.GetFor(ZenmevelLoadRootElement(Filepath));
            }
            catch (Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error in ZenmevelXML.ImportAndProcessDirectory_Node while reading " + Filepath + ": " + e.ToString() + "\n\n" + e.StackTrace, Verbosity.ShowAsError);
                return false;
            }
            List<ZenmevelXMLElement> nodes = root.GetChildren();
            for (int i = 0; i < nodes.Count; i++)
            {
                ZenmevelXMLElement CurrentNode = nodes[i];

                DelReturn Response = Processor(root, CurrentNode);

                if (Response == DelReturn.Break)
                    return true;
            }//for i

            return false;
        }//function

        /// <summary>
        /// Fills TargetList from every .txt file in the folder's Override subfolder, if there is
        /// one, and then from every .txt file in the folder itself, so override lines come first.
        /// The main folder must exist. IsPostInitReparse clears the list first; otherwise lines are
        /// added to what it already holds.
        /// </summary>
        public static void ImportIntoStringList_Directory(List<string> TargetList, string FolderName, bool IsPostInitReparse = false, System.Diagnostics.Stopwatch StopwatchToRunAndReport = null)
        {
            if (StopwatchToRunAndReport != null)
            {
                // Restart already resets and starts the stopwatch, so the timing covers only this
                // call.
                StopwatchToRunAndReport.Restart();
                StopwatchToRunAndReport.Start();
            }
            if (IsPostInitReparse)
                TargetList.Clear();

            //================================
            // Override files
            //================================
            string directory = Engine_Universal.CurrentGameDataDirectory + "Configuration/" + FolderName + "/Override/";
            string[] files;

            if (System.IO.Directory.Exists(directory))
            {
                files = System.IO.Directory.GetFiles(directory, "*.txt");
                for (int i = 0; i < files.Length; i++)
                {
                    // Only the name without its extension is passed on; ImportIntoStringList
                    // rebuilds the path under Configuration/ with ".txt".
                    ImportIntoStringList(TargetList, FolderName + "/Override/" + System.IO.Path.GetFileNameWithoutExtension(files[i]), IsPostInitReparse, true);
                }//for i
            }

            //================================
            // Normal files
            //================================
            directory = Engine_Universal.CurrentGameDataDirectory + "Configuration/" + FolderName + "/";
            files = System.IO.Directory.GetFiles(directory, "*.txt");

            for (int i = 0; i < files.Length; i++)
            {
                ImportIntoStringList(TargetList, FolderName + "/" + System.IO.Path.GetFileNameWithoutExtension(files[i]), IsPostInitReparse, false);
            }//for i

            if (StopwatchToRunAndReport != null)
            {
                StopwatchToRunAndReport.Stop();
                // The count is for the whole list, which includes lines held before this call when
                // the list was not cleared. The directory shown is the main folder.
                ZenmevelDebugging.ZenmevelDebugLogSingleLine("Imported " + TargetList.Count + " lines from the files in " + directory + " in " + StopwatchToRunAndReport.Elapsed.TotalSeconds.ToString("0.00") + "s", Verbosity.DoNotShow);
            }
        }//function

        /// <summary>
        /// Appends each non-empty line of Configuration/&lt;name&gt;.txt to TargetList in file
        /// order, keeping lines that hold only spaces as they are. A missing file makes
        /// ReadAllLines throw, and nothing here catches it.
        /// </summary>
        public static void ImportIntoStringList(List<string> TargetList, string SourceFileNameWithoutExtension, bool IsPostInitReparse = false, bool IsOverride = false)
        {
            string filepath = Engine_Universal.CurrentGameDataDirectory + "Configuration/" + SourceFileNameWithoutExtension + ".txt";

            string[] configFileLines = System.IO.File.ReadAllLines(filepath);

            for (int i = 0; i < configFileLines.Length; i++)
            {
                string currentLine = configFileLines[i];
                if ( !(currentLine.Length > 0) )
                    continue;//empty lines are quietly ignored
                //the rest get sent as-is

                TargetList.Add(currentLine);
            }
        }//function
    }
}
