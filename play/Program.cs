/*
 * Reads the command line, sets the engine's data folder and device language, then loads the logo
 * scene and steps the engine at about 30 frames a second until the game quits, Ctrl+C is pressed
 * or the time limit passes. ServerSetting.FromArgs takes out the server options first, and this
 * code reads the rest. The log counter and the Ctrl+C flag are hooked up before the first scene
 * loads, so logs from building that scene are counted and Ctrl+C still reaches the summary line.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;

namespace Play
{
    /// <summary>
    /// The start: does Unity's part and no more. It registers the scenes (Scenes), builds the first one ("logo": LogoSceneCtrl
    /// and the managers that live for the whole run) and runs the engine stand-in's frame loop in real time, about 30 frames a
    /// second, until the game quits, the given number of seconds has passed, or Ctrl+C. The game's log (Debug.Log, errors,
    /// exceptions caught by the loop, "[scene] name" on each scene load) goes to the console.
    ///
    ///   dotnet run --project play [seconds] [--server URL] [--data DIR] [--lang ko|en|ja]
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Target frame length, about 0.0333 s; the loop sleeps for whatever part of it a step did
        /// not use.
        /// </summary>
        const float FrameTime = 1f / 30f;

        public static int Main(string[] args)
        {
            string[] rest;
            string server;
            try
            {
                // Removes the server options from args and leaves every other argument in rest; a
                // malformed server option ends the run with exit code 2.
                server = ServerSetting.FromArgs(args, out rest);
            }
            catch (ArgumentException e)
            {
                Console.Error.WriteLine(e.Message);
                return 2;
            }

            // Zero means no time limit, because the loop checks the clock only when seconds is
            // above zero.
            double seconds = 0;
            string data = null;
            string lang = null;
            for (int i = 0; i < rest.Length; i++)
            {
                string a = rest[i];
                // An option takes the next argument only if there is one, so a trailing --data or
                // --lang falls through to the number parse, fails and exits with 2. Any other
                // argument is read as the time limit, so if several numbers are given the last one
                // wins.
                if ((a == "--data" || a == "--lang") && i + 1 < rest.Length)
                {
                    if (a == "--data") data = rest[++i];
                    else lang = rest[++i];
                }
                else if (a == "-h" || a == "--help")
                {
                    Usage();
                    return 0;
                }
                else if (!double.TryParse(a, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0)
                {
                    Usage();
                    return 2;
                }
            }

            if (data != null)
                Engine.SetPersistentDataPath(data);
            if (lang != null)
                Engine.SetSystemLanguage(lang.StartsWith("en") ? SystemLanguage.English
                                         : lang.StartsWith("ja") ? SystemLanguage.Japanese : SystemLanguage.Korean);

            int nErrors = 0;
            int nExceptions = 0;
            Application.logMessageReceived += (condition, stack, type) =>
            {
                // Errors, exceptions and asserts all count as errors. An entry also counts as an
                // exception when its type is Exception or its text contains "Exception", so an
                // error that quotes an exception adds to both totals.
                if (type == LogType.Error || type == LogType.Exception || type == LogType.Assert)
                {
                    nErrors++;
                    if (type == LogType.Exception || condition.Contains("Exception"))
                        nExceptions++;
                }
            };

            bool bStop = false;
            Console.CancelKeyPress += (s, e) =>
            {
                // Cancelling the default termination keeps the process alive, so the loop ends on
                // the flag and the summary still prints.
                e.Cancel = true;
                bStop = true;
            };

            Console.WriteLine("Little Mage: server {0}, data {1}, {2}",
                              string.IsNullOrEmpty(server) ? "none (offline)" : server, Application.persistentDataPath,
                              seconds > 0 ? "running " + seconds.ToString(CultureInfo.InvariantCulture) + " s" : "running until the game quits (Ctrl+C stops)");

            Scenes.ServerUrl = server;
            Scenes.RegisterAll();
            Engine.LoadScene(Scenes.LogoScene);

            var clock = Stopwatch.StartNew();
            double last = 0;
            long frames = 0;
            while (!Engine.QuitRequested && !bStop && (seconds <= 0 || clock.Elapsed.TotalSeconds < seconds))
            {
                double now = clock.Elapsed.TotalSeconds;
                // Real elapsed time, clamped to between 1 ms and 250 ms. The first frame gets
                // 0.001, and after a 2 s stall the game advances only 0.25, so one long pause
                // never turns into one huge step.
                float dt = (float)Math.Min(Math.Max(now - last, 0.001), 0.25);
                last = now;
                Engine.Step(dt);
                frames++;

                // Sleeps only for the part of the frame the step left. A step that takes 10 ms
                // sleeps about 23 ms; one that takes 50 ms does not sleep, and the next dt
                // measures the longer gap.
                double wait = FrameTime - (clock.Elapsed.TotalSeconds - now);
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }

            Console.WriteLine("Little Mage: stopped after {0:0.0} s, {1} frames, in scene \"{2}\"{3}; {4} errors, {5} exceptions logged",
                              clock.Elapsed.TotalSeconds, frames, Engine.CurrentScene,
                              Engine.QuitRequested ? " (the game quit)" : "", nErrors, nExceptions);
            return 0;
        }

        /// <summary>
        /// Prints to standard output; Main returns 0 after it for -h or --help and 2 for a bad
        /// argument.
        /// </summary>
        static void Usage()
        {
            Console.WriteLine("usage: dotnet run --project play [seconds] [--server URL] [--data DIR] [--lang ko|en|ja]");
            Console.WriteLine("  seconds        stop after that many seconds (default: run until the game quits, or Ctrl+C)");
            Console.WriteLine("  --server URL   base URL of the game server (else $" + ServerSetting.EnvironmentVariable + "; none = offline)");
            Console.WriteLine("  --data DIR     folder for the saved data (PlayerPrefs), default PersistentData beside the program");
            Console.WriteLine("  --lang L       the device language (default Korean)");
        }
    }
}
