using System;
using System.IO;
using System.Reflection;
using Player;
using UnityEngine;
using UnityEngine.UI;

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
            AppDomain.CurrentDomain.ProcessExit += (sender, args) =>
            {
                try
                {
                    Directory.Delete(DataFolder, true);
                }
                catch (IOException)
                {
                }
            };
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

        /// <summary>A field (often a private serialized one) or property of a scene object, as the scene holds it.</summary>
        protected static T Field<T>(object owner, string name)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            for (var type = owner.GetType(); type != null; type = type.BaseType)
            {
                var field = type.GetField(name, flags);
                if (field != null)
                {
                    return (T)field.GetValue(owner);
                }
                var property = type.GetProperty(name, flags);
                if (property != null)
                {
                    return (T)property.GetValue(owner);
                }
            }
            throw new MissingFieldException(owner.GetType().Name, name);
        }

        protected static object Field(object owner, string name)
        {
            return Field<object>(owner, name);
        }

        /// <summary>Presses a view's button as the event system would.</summary>
        protected static void Click(object owner, string button)
        {
            Field<Button>(owner, button).onClick.Invoke();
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
