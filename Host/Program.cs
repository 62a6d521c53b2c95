using System;
using System.Collections.Concurrent;
using System.Threading;
using IxsaTia;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// Starts the game as the engine player would: builds the scene, runs frames, and hands each
    /// line typed on standard input to the console between frames. Ends on "quit" or at the end of
    /// the input. The first argument, if given, is the player-data folder (else GAME_PLAYER_DATA,
    /// else PlayerData beside GameData).
    /// </summary>
    public static class Program
    {
        internal const int FrameMilliseconds = 16;

        public static void Main(string[] Args)
        {
            if (Args.Length > 0)
                Engine_Universal.CurrentPlayerDataDirectory = Args[0];

            ConcurrentQueue<string> typedLines = new ConcurrentQueue<string>();
            bool inputEnded = false;
            Thread reader = new Thread(delegate ()
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                    typedLines.Enqueue(line);
                Volatile.Write(ref inputEnded, true);
            });
            reader.IsBackground = true;
            reader.Start();

            GameScene.Build();
            bool quit = false;
            while (!quit)
            {
                PlayerLoop.RunFrame(FrameMilliseconds / 1000f);
                // Typed lines wait until the game has started, or until a script has failed, and
                // while a map is being generated; one line runs a frame.
                if ((Engine_Universal.HasFinishedInitialization || PlayerLoop.Exceptions.Count > 0) && !Engine_Universal.WorkThreadIsRunning)
                {
                    bool allLinesRead = Volatile.Read(ref inputEnded);
                    string line;
                    if (typedLines.TryDequeue(out line))
                    {
                        if (line.Trim() == "quit")
                            quit = true;
                        else
                            Uniterm.Execute(line);
                    }
                    if (allLinesRead && typedLines.IsEmpty)
                        quit = true;
                }
                Thread.Sleep(FrameMilliseconds);
            }
            PlayerLoop.Quit();
        }
    }
}
