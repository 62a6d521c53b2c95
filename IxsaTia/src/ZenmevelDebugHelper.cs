/*
 * Static logging and timing helpers. Most logging overloads end in the four-argument
 * ZenmevelDebugLog. It echoes the message to the Unity log, or to the console in unit-test mode,
 * when running on the main thread or in the Windows editor. It then appends a timestamped entry to
 * a text file in the player data directory named after the destination. Assertion failures are
 * routed by a switchable mode. A single shared stopwatch accumulates time across start/stop pairs
 * and counts the starts. LogException formats an exception as a table of stack frames before
 * logging it.
 */
using System;
using System.Diagnostics;

namespace IxsaTia
{
    /// <summary>
    /// This class helps you debug: it writes to the debug log and fills it with useful data.
    /// </summary>
    public static class ZenmevelDebugging
    {
        public static int PsuedoLineNumber = 0;

        /// <summary>
        /// One stopwatch and one start counter are shared by every caller of the stopwatch methods
        /// below.
        /// </summary>
        private static Stopwatch sw = new Stopwatch();
        private static int swClickOns = 0;

        public static WhatToDoWhenAssertionFailsMode AssertionFailureMode = WhatToDoWhenAssertionFailsMode.LogToDebugLogAndLocalMessages;
        public enum WhatToDoWhenAssertionFailsMode
        {
            ThrowException,
            LogToDebugLogAndLocalMessages,
            LogToDebugLog,
            Nothing,
        }
        /// <summary>
        /// Only ThrowException interrupts the caller. DoNotShow still reaches the Unity log,
        /// because only DoNotShowAndAlsoDoNotSendToUnityLog suppresses that echo.
        /// </summary>
        public static void ProcessAssertionFailure(string Message)
        {
            switch ( AssertionFailureMode )
            {
                case WhatToDoWhenAssertionFailsMode.Nothing:
                    break;
                case WhatToDoWhenAssertionFailsMode.LogToDebugLog:
                    ZenmevelDebugLog(Message, Verbosity.DoNotShow);
                    break;
                case WhatToDoWhenAssertionFailsMode.LogToDebugLogAndLocalMessages:
                    ZenmevelDebugLog(Message, Verbosity.DoNotShow);
                    Engine_Universal.GameSpecificEngine.ShowErrorMessage(Message);
                    break;
                case WhatToDoWhenAssertionFailsMode.ThrowException:
                    throw new Exception(Message);
            }
        }
        public static string PsuedoMethodName = string.Empty;

        /// <summary>
        /// Start resumes without resetting, so time adds up across pairs. For example, running 3 ms
        /// and then 5 ms gives 8 ms and 2 click-ons.
        /// </summary>
        public static void StartStopwatch()
        {
            sw.Start();
            swClickOns++;
        }

        public static void StopStopwatch()
        {
            sw.Stop();
        }

        public static void ResetStopwatch()
        {
            sw.Reset();
            swClickOns = 0;
        }

        /// <summary>
        /// Elapsed time is given in whole milliseconds, converted from long.
        /// </summary>
        public static float GetStopwatchMilliseconds()
        {
            return sw.ElapsedMilliseconds;
        }

        /// <summary>
        /// Produces text such as "8ms   2 click-ons". The single-line form omits the stack trace.
        /// </summary>
        public static void WriteStopwatchTime(bool SingleLine)
        {
            if ( SingleLine )
                ZenmevelDebugLogSingleLine(sw.ElapsedMilliseconds + "ms   " + swClickOns + " click-ons", Verbosity.ShowAsInfo);
            else
                ZenmevelDebugLog(sw.ElapsedMilliseconds + "ms   " + swClickOns + " click-ons", Verbosity.ShowAsInfo);
        }
        /// <summary>
        /// Logs as an error with IncludeStackTrace true, so the call-site stack trace follows the
        /// exception's own.
        /// </summary>
        public static void ZenmevelDebugLog(Exception Exception) { ZenmevelDebugLog(Exception.ToString() + Environment.NewLine + Environment.NewLine + Exception.StackTrace, DebugLogDestination.ZenmevelDebugLog, Verbosity.ShowAsError); }
        public static void ZenmevelDebugLogWrapper(string Message) { ZenmevelDebugLog(Message, Verbosity.DoNotShow); } //Adding this in to assist with some of NAT's code
        public static void ZenmevelDebugLogErrorWrapper(string Message) { ZenmevelDebugLog(Message, Verbosity.ShowAsError); } //Adding this in to assist with some of NAT's code
        /// <summary>
        /// Verbosity defaults to ShowAsError, which also records the entry in LastErrorText.
        /// </summary>
        public static void ZenmevelDebugLog(string Message, Verbosity Verbosity = Verbosity.ShowAsError) { ZenmevelDebugLog(Message, DebugLogDestination.ZenmevelDebugLog, Verbosity); }
        /// <summary>
        /// QuickDebug adds a stack trace to the entry; SingleLineQuickDebug does not.
        /// </summary>
        public static void QuickDebug(string Message) { ZenmevelDebugLog(Message, DebugLogDestination.ZenmevelDebugLog, true, Verbosity.DoNotShow); }
        public static void SingleLineQuickDebug(string Message) { ZenmevelDebugLog(Message, DebugLogDestination.ZenmevelDebugLog, false, Verbosity.DoNotShow); }
        public static void ZenmevelDebugLogSingleLine(string Message, Verbosity Verbosity) { ZenmevelDebugLog(Message, DebugLogDestination.ZenmevelDebugLog, false, Verbosity); }
        public static void ZenmevelDebugLog(string Message, DebugLogDestination Destination, Verbosity Verbosity) { ZenmevelDebugLog(Message, Destination, true, Verbosity); }
        /// <summary>
        /// In unit-test mode the message goes to standard output instead of UnityEngine.Debug.
        /// </summary>
        private static void InnerActualUnityDebugLogCall(string Message)
        {
            if ( Engine_Universal.InUnitTestMode )
                Console.WriteLine(Message);
            else
                UnityEngine.Debug.Log(Message);
        }
        /// <summary>
        /// On other threads the Unity echo happens only in the Windows editor. There the current
        /// stack trace is appended so the origin of the message is visible.
        /// </summary>
        public static void ZenmevelDebugLog(string Message, DebugLogDestination Destination, bool IncludeStackTrace, Verbosity Verbosity)
        {
            bool isMainThread = Engine_Universal.CalculateIsCurrentThreadMainThead();
            if ( isMainThread
                || Engine_Universal.GetApplicationPlatform() == UnityEngine.RuntimePlatform.WindowsEditor )
            {
                if ( Verbosity != Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog )
                {
                    if ( !isMainThread )
                        InnerActualUnityDebugLogCall( Message + "\n\n" + Environment.StackTrace );
                    else
                        InnerActualUnityDebugLogCall( Message );
                }
            }
            // Any exception while building or writing the entry is swallowed, so logging never
            // throws to its caller.
            try
            {
                // With no player data directory there is no file to write. The message goes to the
                // Unity log instead, unless it is empty or filtered.
                if ( ZenmevelStrings.IsEmpty( Engine_Universal.CurrentPlayerDataDirectory ) )
                {
                    if ( ShouldSkipErrorMessage( Message ) ) return;
                    InnerActualUnityDebugLogCall( Message );
                    return;
                }
                // Entry layout is the timestamp, then either a newline with the message, a blank
                // line and the stack trace, or a tab with the message. A newline ends the entry.
                string TextToWrite = DateTime.Now.ToString();

                if ( IncludeStackTrace )
                    TextToWrite += System.Environment.NewLine;
                else
                    TextToWrite += "\t";
                TextToWrite += Message;
                
                if ( IncludeStackTrace )
                    TextToWrite += Environment.NewLine + Environment.NewLine + Environment.StackTrace + Environment.NewLine;


                TextToWrite += Environment.NewLine;

                // The text always contains a timestamp and is never empty here, so only the "data
                // archive" check can skip it.
                if ( ShouldSkipErrorMessage( TextToWrite ) ) return;
                // The path is the directory string followed directly by the enum name and ".txt",
                // with no separator added. The size argument is 2,097,152.
                Engine_Universal.AppendTextToFile( Engine_Universal.CurrentPlayerDataDirectory
                    + Destination.ToString() + ".txt", TextToWrite, 1024*1024*2 ); //MAXIMUM allowed file length

                // Only error-level entries are stored in LastErrorText, timestamp included.
                if(Verbosity == Verbosity.ShowAsError)
                    Engine_Universal.LastErrorText = TextToWrite;
            }
            catch ( Exception ) { }

        }

        /// <summary>
        /// Filters null or empty text and any text containing "data archive". The check is ordinal
        /// and case-sensitive.
        /// </summary>
        public static bool ShouldSkipErrorMessage( string Message )
        {
            if ( Message == null || Message.Length == 0 )
                return true;

            if ( Message.Contains( "data archive" ) )
                return true;

            return false;
        }

        /// <summary>
        /// Routes messages the same way as ZenmevelDebugLog, with these differences: filtering
        /// happens before anything is logged, the file entry is a newline plus the raw message, and
        /// the cap is 1024*1024*40 = 41,943,040.
        /// </summary>
        public static void ZenmevelDebugLogNoDateOrAnything( string Message, DebugLogDestination Destination, Verbosity Verbosity )
        {
            // Filtering comes first, so a skipped message reaches neither the Unity log nor the
            // file.
            if ( ShouldSkipErrorMessage( Message ) ) return;
            
            bool isMainThread = Engine_Universal.CalculateIsCurrentThreadMainThead();
            if ( isMainThread
                || Engine_Universal.GetApplicationPlatform() == UnityEngine.RuntimePlatform.WindowsEditor )
            {
                if ( Verbosity != Verbosity.DoNotShowAndAlsoDoNotSendToUnityLog )
                {
                    if ( !isMainThread )
                        InnerActualUnityDebugLogCall( Message + "\n\n" + Environment.StackTrace );
                    else
                        InnerActualUnityDebugLogCall( Message );
                }
            }

            try
            {
                if ( ZenmevelStrings.IsEmpty( Engine_Universal.CurrentPlayerDataDirectory ) )
                {
                    InnerActualUnityDebugLogCall( Message );
                    return;
                }

                Engine_Universal.AppendTextToFile( Engine_Universal.CurrentPlayerDataDirectory
                    + Destination.ToString() + ".txt", Environment.NewLine + Message, 1024*1024*40 ); //40 MB MAXIMUM allowed file length

                // The raw message is stored here, without a timestamp.
                if ( Verbosity == Verbosity.ShowAsError )
                    Engine_Universal.LastErrorText = Message;
            }
            catch ( Exception ) { }
        }

        /// <summary>
        /// These overloads default to an empty message and DoNotShow.
        /// </summary>
        public static void LogException( Exception e ) { LogException( e, string.Empty, Verbosity.DoNotShow ); }
        public static void LogException( Exception e, string message ) { LogException( e, message, Verbosity.DoNotShow ); }
        public static void LogException( Exception e, Verbosity verbosity ) { LogException( e, string.Empty, verbosity ); }
        /// <summary>
        /// Builds the optional message line, the exception type and message, a tab-separated frame
        /// table and the raw stack trace. It passes the result to the two-argument
        /// ZenmevelDebugLog, which adds the call-site stack trace.
        /// </summary>
        public static void LogException( Exception e, string message, Verbosity verbosity )
        {
            try
            {
                ZenmevelCharacterBuffer buffer = new ZenmevelCharacterBuffer();
                // A null message throws here, and the catch below handles it.
                if ( message.Length > 0 )
                {
                    buffer.Add( message );
                    buffer.Add( "\n" );
                }
                buffer.Add( e.GetType().Name );
                buffer.Add( "\n" ).Add( e.Message );

                buffer.Add( "\n===STACK FRAMES (with file info)===" );
                // Passing true asks for file names and line numbers. These are filled in only when
                // debug symbols are available; otherwise they come out empty or 0.
                StackTrace stackTrace = new StackTrace( e, true );
                if ( stackTrace != null )
                {
                    StackFrame[] stackFrames = stackTrace.GetFrames();
                    // A null frame array is written as "NULL!" instead of a table.
                    if ( stackFrames == null )
                    {
                        buffer.Add( "\nNULL!" );
                    }
                    else
                    {
                        buffer.Add( "\n" );
                        buffer.Add( "FILE" );
                        buffer.Add( "\t" ).Add( "METHOD" );
                        buffer.Add( "\t" ).Add( "IL_OFFSET" );
                        buffer.Add( "\t" ).Add( "NATIVE_OFFSET" );
                        buffer.Add( "\t" ).Add( "LINE_NUMBER" );
                        buffer.Add( "\t" ).Add( "COLUMN_NUMBER" );

                        for ( int i = 0; i < stackFrames.Length; i++ )
                        {
                            StackFrame sf = stackFrames[i];

                            if ( sf != null )
                            {
                                buffer.Add( "\n" );
                                buffer.Add( sf.GetFileName() );
                                buffer.Add( "\t" ).Add( sf.GetMethod().Name );
                                buffer.Add( "\t" ).Add( sf.GetILOffset() );
                                buffer.Add( "\t" ).Add( sf.GetNativeOffset() );
                                buffer.Add( "\t" ).Add( sf.GetFileLineNumber() );
                                buffer.Add( "\t" ).Add( sf.GetFileColumnNumber() );
                            }
                        }
                    }
                }

                buffer.Add( "\n===RAW STACK TRACE===" );
                buffer.Add( "\n" );
                buffer.Add( e.StackTrace );
                ZenmevelDebugLog( buffer.ToString(), verbosity );
            }
            catch ( Exception e2 )
            {
                // Failures while formatting are logged on a single line with the second exception
                // and no stack trace.
                ZenmevelDebugLogSingleLine("really? Error in LogException itself\n" + e2.ToString(), Verbosity.DoNotShow);
            }
        }
    }

    /// <summary>
    /// Read-only view of a private list: lookups, count, indexer and enumeration, with no member
    /// that changes it.
    /// </summary>
    public class Debugging_ZenmevelReadonlyList<T> : System.Collections.Generic.IEnumerable<T>
    {
        readonly System.Collections.Generic.List<T> list = new System.Collections.Generic.List<T>();

        public Debugging_ZenmevelReadonlyList()
        {
        }

        public bool Contains( T Item )
        {
            return list.Contains( Item );
        }

        public int Count { get { return list.Count; } }

        public T this[int index]
        {
            get { return list[index]; }
        }

        public System.Collections.Generic.IEnumerator<T> GetEnumerator() { return list.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }
    public class Debugging_ZenmevelReadonlyArray<T> : System.Collections.Generic.IEnumerable<T>
    {
        readonly System.Collections.Generic.List<T> list;

        /// <summary>
        /// Fills the list with Size default values, so Length equals Size. For example, 3 for int
        /// gives 0, 0, 0. A negative Size throws from the List constructor.
        /// </summary>
        public Debugging_ZenmevelReadonlyArray( int Size )
        {
            list = new System.Collections.Generic.List<T>( Size );
            for ( int i = 0; i < Size; i++ )
                list.Add( default(T) );
        }

        public bool Contains( T Item )
        {
            return list.Contains( Item );
        }

        public int Length { get { return list.Count; } }

        public T this[int index]
        {
            get { return list[index]; }
        }

        public System.Collections.Generic.IEnumerator<T> GetEnumerator() { return list.GetEnumerator(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return list.GetEnumerator(); }
    }
}
