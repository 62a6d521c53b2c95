/*
 * Builds the mod list from folders rather than XML: each folder under XMLMods in the base
 * directory becomes a row unless it holds ModIsDisabled.txt. Folder mods get sort orders from
 * 10000 upward, in the order Directory.GetDirectories returns them. XMLLoadingOrder.txt in the
 * player data directory then renumbers the mods it lists from 1, and the final list with its sort
 * orders is written to the log.
 */
using System;
using System.IO;
using System.Text;

namespace IxsaTia
{
    public class XmlMod : ZenmevelDynamicTableRow
    {
    }
    public class XmlModTable : ZenmevelDynamicTable<XmlMod>
    {
        public static readonly XmlModTable Instance = new XmlModTable();
        public XmlModTable()
            : base("XmlMod", ZenmevelDynamicTableType.Custom, true, false) { }

        /// <summary>
        /// Rows never come from XML nodes, so reaching this is an error.
        /// </summary>
        public override DelReturn NodeProcessor(ZenmevelXMLElement Data, XmlMod TypeDataObject)
        {
            throw new Exception("XmlModTable error: There's no actual data table for this one, as we construct this based on what we find in filenames.");
        }

        public override void DoPreInitializationLogic()
        {
            // Starts high so that every mod renumbered by the loading-order file gets a smaller
            // value. Example: folders A, B, C get 10000, 10001, 10002.
            int sortOrder = 10000;
            string modBasePath = Engine_Universal.CurrentBaseDirectory + "XMLMods/";
            //this is an xmlmod table.  These one is conceptually a bit different, and I want to just save time by hardcoding the folder name here.
            if ( Directory.Exists( modBasePath))
            {
                string[] modDirs = Directory.GetDirectories(modBasePath);
                for (int i = 0; i < modDirs.Length; i++)
                {
                    if (File.Exists(modDirs[i] + "/ModIsDisabled.txt"))
                        continue;
                    string dirName = Path.GetFileName(modDirs[i]);
                    // Asked with true here, unlike the loading-order lookup, which passes false
                    // and handles a null result.
                    XmlMod mod = GetRowByName(dirName, true);
                    // The folder is all the data a mod row has, so it is not reported as missing.
                    mod.HasReadData = true;
                    mod.SortOrder = sortOrder++;
                }
            }
            // Runs after the folder scan, because it can only renumber rows that already exist.
            LoadXmlLoadingOrder();
        }
        private void LoadXmlLoadingOrder()
        {
            string path = "XMLLoadingOrder.txt";
            string realPath = Engine_Universal.CurrentPlayerDataDirectory + path;
            // A missing file is created with the explanatory default text and nothing is
            // renumbered, so the folder order stands.
            if ( !File.Exists(realPath))
            {
                //write the default one
                string defaultText = "//note that this is for determining the order that mods are loaded.\n" +
                    "//any mods not specified in here will be loaded in alphabetical order according to the OS.\n" +
                    "//the base game content, and then the expansions in numerical order, are ALWAYS loaded first.\n" +
                    "//to add an mod to your mod order list, just place them each on a single line here.\n" +
                    "//unless a mod depends on another mod, you don't even need to do that, though.  Usually mods don't touch each other.";
                File.WriteAllText(realPath, defaultText);
                return;
            }
            string[] lines = File.ReadAllLines(realPath);
            int sortOrder = 1;
            for ( int i = 0; i < lines.Length; i++)
            {
                string line = lines[i];
                if (line == null || line.Length <= 0)
                    continue;
                // Trimming can leave an empty string, hence the second length check below; lines
                // starting with // are comments.
                line = line.Trim();
                if (ZenmevelStrings.StartsWith(line, "//"))
                    continue;
                if (line.Length <= 0)
                    continue;
                // Continuing the example, a file listing C then A gives C 1 and A 2 while B keeps
                // 10001. A name listed twice keeps its later number; unknown names are only logged
                // with DoNotShow.
                XmlMod mod = GetRowByName(line, false);
                if (mod == null)
                    ZenmevelDebugging.ZenmevelDebugLogSingleLine("Warning: skipped mod \"" + line + "\" in " + path + " because we couldn't find any mod with that name", Verbosity.DoNotShow);
                else
                    mod.SortOrder = sortOrder++;
            }
        }
        public override void DoPostInitializationAndSortingLogic()
        {
            // With no mods installed nothing is logged.
            if (Rows.Count == 0)
                return;
            StringBuilder sb = new StringBuilder();
            sb.Append("Installed Mods:\n");
            for (int i = 0; i < Rows.Count; i++)
            {
                XmlMod mod = Rows[i];
                if (mod == null)
                    sb.Append("null mod!");
                else
                {
                    sb.Append(mod.InternalName).Append(" (").Append(mod.SortOrder).Append(")\n");

                }
            }
            ZenmevelDebugging.ZenmevelDebugLogSingleLine(sb.ToString(), Verbosity.DoNotShow);
        }
    }
}
