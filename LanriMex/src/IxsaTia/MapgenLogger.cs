/*
 * Collects log lines in memory and writes them to a text file only when the log is ended.
 * StartNewLog builds the path under the player data directory, clears the buffer and turns logging
 * on. Log and WriteHeaderStringIfActive append only while logging is on, and EndLog turns it off
 * and replaces any existing file. All state is static and shared, so only one log can be open at a
 * time.
 */
using System;
using System.Text;
namespace IxsaTia
{
    public class MapgenLogger
    {
        private static String CurrentFilename = String.Empty;
        private static StringBuilder Writer = new StringBuilder();
        public static Boolean IsActive = false;
        // Set the filename to start logging into...
        public static void StartNewLog(String FilenameToUse)
        {
            CurrentFilename = Engine_Universal.CurrentPlayerDataDirectory + FilenameToUse + ".txt";
            Writer = new StringBuilder();
            IsActive = true;
        }
        //Log a string...
        public static void Log(String StringToLog)
        {
            if (!IsActive)
                return;
            Writer.AppendLine(StringToLog);
        }
        //and then end the log.
        public static void EndLog()
        {
            if (!IsActive)
                return;
            // Turned off before the file work, so a repeated EndLog call returns early even if the
            // write throws.
            IsActive = false;
            if (System.IO.File.Exists(CurrentFilename))
                System.IO.File.Delete(CurrentFilename);
            System.IO.File.WriteAllText(CurrentFilename, Writer.ToString());
        }

        public static void WriteHeaderStringIfActive(String HeaderToWrite)
        {
            if (!IsActive)
                return;
            Writer.AppendLine("************************************************************");
            Writer.AppendLine(HeaderToWrite);
            Writer.AppendLine("************************************************************");
        }
    }

}
