/*
 * Records a plain-text trace of serialized values. StartNewTest points it at a .txt file in the
 * player data directory and turns it on. Other code appends lines to Writer while IsActive is set.
 * EndTest turns it off and writes the collected text to that file.
 */
using System.IO;
using System.Text;

namespace IxsaTia
{
    public class ZenmevelSerializationTester
    {
        private static string CurrentFilename = string.Empty;
        public static StringBuilder Writer = new StringBuilder();
        public static bool IsActive = false;

        public static void StartNewTest( string FilenameToUse )
        {
            CurrentFilename = Engine_Universal.CurrentPlayerDataDirectory + FilenameToUse + ".txt";
            Writer = new StringBuilder();
            IsActive = true;
        }
        public static void EndTest()
        {
            // With no active test nothing is written, so a second EndTest call does nothing.
            if( !IsActive )
                return;
            IsActive = false;

            // Any earlier file of the same name is replaced, not appended to.
            if( File.Exists( CurrentFilename ) )
                File.Delete( CurrentFilename );
            File.WriteAllText( CurrentFilename, Writer.ToString() );
        }

        public static void WriteHeaderStringIfActive( string HeaderToWrite )
        {
            if( !IsActive )
                return;
            Writer.AppendLine( "************************************************************" );
            Writer.AppendLine( HeaderToWrite );
            Writer.AppendLine( "************************************************************" );
        }
    }
}
