/*
 * Saves and loads player data as text files, keeping one backup generation. Each name maps to
 * "<name>.dat" and "<name>.bak" in the player data directory. Saving first turns the current file
 * into the backup and then writes the new contents. Loading falls back to the backup when the main
 * file is missing or unreadable, so a save that stops after the rotation still leaves the previous
 * contents readable.
 */
using System.IO;
using UnityEngine;

namespace IxsaTia
{
    public static class ZenmevelPlayerData
    {
        /// <summary>
        /// Always empty, so paths are just the name plus the extension; for example, "Profile"
        /// gives "Profile.dat" and "Profile.bak".
        /// </summary>
        private static string FileAddendum { get { return string.Empty; } }

        private static string GetTargetPath(string filenameWithoutExtension, bool IsForBackup)
        {
            string targetPath = Engine_Universal.CurrentPlayerDataDirectory;
            targetPath += filenameWithoutExtension;
            targetPath += FileAddendum;
            if (IsForBackup)
                targetPath += ".bak";
            else
                targetPath += ".dat";

            return targetPath;
        }

        /// <summary>
        /// Any failure during the rotation is logged and the method returns without writing,
        /// leaving the files as they were at that step.
        /// </summary>
        public static void SavePlayerData(string FilenameWithoutExtension, string Contents)
        {
            string targetPath = GetTargetPath(FilenameWithoutExtension, false);
            string backupPath = GetTargetPath(FilenameWithoutExtension, true);

            // A backup with no main file means an earlier save stopped between deleting the main
            // file and writing it again. The backup is restored as the main file before the
            // rotation, so the older contents are not lost.
            if (File.Exists(backupPath))
            {
                if (!File.Exists(targetPath))
                {
                    try
                    {
                        File.Copy(backupPath, targetPath);
                    }
                    catch (System.Exception e)
                    {
                        ZenmevelDebugging.ZenmevelDebugLog("Error: tried to save " + FilenameWithoutExtension + ", but backup was present and normal file was not, and could not copy backup to normal file. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                        return;
                    }
                }

                try
                {
                    File.Delete(backupPath);
                }
                catch (System.Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error: tried to save " + FilenameWithoutExtension + ", and both backup and normal file were present, but was unable to delete backup file. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                    return;
                }
            }

            // After this block the main file no longer exists and the backup holds the previous
            // save. Trace: the first save writes only Profile.dat; the second copies it to
            // Profile.bak, deletes Profile.dat and then writes a new one.
            if (File.Exists(targetPath))
            {
                try
                {
                    File.Copy(targetPath, backupPath);
                }
                catch (System.Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error: tried to save " + FilenameWithoutExtension + ", and normal file was present, but was unable to copy normal to backup path. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                    return;
                }

                try
                {
                    File.Delete(targetPath);
                }
                catch (System.Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error: tried to save " + FilenameWithoutExtension + ", and normal file was present and was successfully copied to backup path, but game was unable to delete normal file. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                    return;
                }
            }

            try
            {
                // Append mode opens a fresh file here, because the main path was deleted above.
                using (StreamWriter file = new StreamWriter(targetPath, true))
                {
                    try
                    {
                        file.Write(Contents);
                        file.Flush();
                    }
                    finally
                    {
                        file.Close();
                    }
                }
            }
            catch (System.Exception e)
            {
                ZenmevelDebugging.ZenmevelDebugLog("Error: tried to save " + FilenameWithoutExtension + ", but hit an error in actually writing the new data to disk. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
            }
        }

        /// <summary>
        /// Tries the main file first, then the backup; a read error on either is logged and the
        /// next option is tried.
        /// </summary>
        public static string LoadPlayerData(string FilenameWithoutExtension)
        {
            string targetPath = GetTargetPath(FilenameWithoutExtension, false);
            string backupPath = GetTargetPath(FilenameWithoutExtension, true);

            string returnThis;

            if (File.Exists(targetPath))
            {
                try
                {
                    returnThis = File.ReadAllText(targetPath);
                    //success, return it directly
                    return returnThis;
                }
                catch (System.Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error: tried to load " + FilenameWithoutExtension + ", but hit an error in actually reading the data from disk; will attempt backup copy next. Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                }
            }

            if (File.Exists(backupPath))
            {
                try
                {
                    returnThis = File.ReadAllText(backupPath);
                    //success, return it directly
                    return returnThis;
                }
                catch (System.Exception e)
                {
                    ZenmevelDebugging.ZenmevelDebugLog("Error: tried to load " + FilenameWithoutExtension + " backup copy, but hit an error in actually reading the data from disk; no more backups to check! Error message details:\n" + e.ToString(), Verbosity.ShowAsError);
                }
            }
            
            //if you get all the way here, we just return blankness
            returnThis = string.Empty;
            // Returns an empty string when neither file could be read, the same as for an empty
            // file, so callers cannot tell a missing save from a blank one.
            return returnThis;
        }
    }
}
