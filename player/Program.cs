// The start: sets the data folders, builds the scene and runs frames in real time until Application.Quit() or Ctrl-C.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            // MINDMAP_DATA_PATH / MINDMAP_CACHE_PATH win; otherwise ./data beside the current folder's content.
            string dataFolder = Path.Combine(Directory.GetCurrentDirectory(), "data");
            Application.persistentDataPath = Folder("MINDMAP_DATA_PATH", Path.Combine(dataFolder, "persistent"));
            Application.temporaryCachePath = Folder("MINDMAP_CACHE_PATH", Path.Combine(dataFolder, "cache"));
            System.Console.WriteLine("[Player] persistentDataPath: " + Application.persistentDataPath);
            System.Console.WriteLine("[Player] temporaryCachePath: " + Application.temporaryCachePath);

            bool interrupted = false;
            System.Console.CancelKeyPress += (sender, e) =>
            {
                // Cancelling the default Ctrl-C handling keeps the process alive, so the loop
                // below can finish its current frame, see the flag and send the quit message
                // before returning.
                e.Cancel = true;
                interrupted = true;
            };

            SceneBuilder.Build();

            var clock = Stopwatch.StartNew();
            double frameSeconds = 1.0 / 60.0;
            long frame = 0;
            while (!EngineLoop.QuitRequested && !interrupted)
            {
                EngineLoop.RunFrame();
                frame++;
                // Each frame has an absolute deadline of frame/60 seconds from the start, so time
                // is not lost between frames. For example, after frame 3 at 0.040 s elapsed, wait
                // = 0.050 − 0.040 = 0.010 s. A frame that overruns gives a negative wait and no
                // sleep, and the next frames run back to back until the schedule is met again.
                double wait = frame * frameSeconds - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                {
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                }
            }
            if (interrupted)
            {
                // Only the Ctrl-C path sends the quit message here; a loop ended by QuitRequested
                // returns without it.
                EngineLoop.SendApplicationQuit();
            }
            return 0;
        }

        private static string Folder(string variable, string fallback)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            // An empty variable counts as unset and takes the fallback.
            path = string.IsNullOrEmpty(path) ? fallback : path;
            // The folder is created up front, so the app can write into it at once; an existing
            // folder is left as it is.
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
