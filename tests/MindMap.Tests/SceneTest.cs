using System;
using System.IO;
using Player;
using UnityEngine;

namespace MindMap.Tests
{
    /// <summary>
    /// Base of the tests that run the program: the data folders are set once per run (some app statics
    /// read them once), and each test builds the scene through the player's own scene builder.
    /// </summary>
    public abstract class SceneTest
    {
        protected static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "mindmap-tests-" + Environment.ProcessId);

        static SceneTest()
        {
            Application.persistentDataPath = Path.Combine(DataFolder, "persistent");
            Application.temporaryCachePath = Path.Combine(DataFolder, "cache");
            Directory.CreateDirectory(Application.persistentDataPath);
            Directory.CreateDirectory(Application.temporaryCachePath);
            // A device past its first run: the first-time flow (a new map and its tutorial) is done. Its test sets it back to 0.
            PlayerPrefs.SetInt("FirstTimeFlowTimes", 1);
        }

        protected static string MapsFolder => Path.Combine(Application.persistentDataPath, "mindmaps");

        /// <summary>Empties the maps folder, builds the scene and runs its first frame (Start).</summary>
        protected static BuiltScene StartApp(bool clearMaps = true)
        {
            if (clearMaps && Directory.Exists(MapsFolder))
            {
                Directory.Delete(MapsFolder, true);
            }
            if (clearMaps)
            {
                // The map left open by the previous scene is gone with the folder: nothing to reopen at start.
                PlayerPrefs.DeleteKey("OpenedMindMapFilePath");
            }
            Directory.CreateDirectory(MapsFolder);
            var scene = SceneBuilder.Build();
            Frames(1);
            return scene;
        }

        protected static void Frames(int count)
        {
            EngineLoop.RunFrames(count);
        }

        /// <summary>Runs frames until the condition holds; fails after maxFrames.</summary>
        protected static void RunUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return;
                }
                EngineLoop.RunFrame();
                // Import, export and downloads run on worker threads.
                System.Threading.Thread.Sleep(1);
            }
            if (!condition())
            {
                throw new TimeoutException("Condition not met after " + maxFrames + " frames");
            }
        }
    }
}
