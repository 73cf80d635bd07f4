using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Player;
using Scripts.MindMap;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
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
            if (clearMaps)
            {
                ClearMaps();
            }
            Directory.CreateDirectory(MapsFolder);
            var scene = SceneBuilder.Build();
            Frames(1);
            return scene;
        }

        /// <summary>Starts the app with only these map files in the maps folder.</summary>
        protected static BuiltScene StartAppWithMaps(params (string File, string Content)[] maps)
        {
            ClearMaps();
            Directory.CreateDirectory(MapsFolder);
            foreach (var map in maps)
            {
                File.WriteAllText(Path.Combine(MapsFolder, map.File), map.Content);
            }
            return StartApp(false);
        }

        private static void ClearMaps()
        {
            if (Directory.Exists(MapsFolder))
            {
                Directory.Delete(MapsFolder, true);
            }
            // The map left open by the previous scene is gone with the folder: nothing to reopen at start.
            PlayerPrefs.DeleteKey("OpenedMindMapFilePath");
        }

        /// <summary>From the maps list: the new-map button, the name, then past the AR permission popup to the edit menu.</summary>
        protected static void OpenNewMap(BuiltScene scene, string name)
        {
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu);
            Click(scene.Find<MindMapsListMenuView>(), "_newMapButton");
            RunUntil(() => scene.PopupsManager.OpennedPopup is InputNewMindMapNamePopup);
            Frames(1);
            var input = scene.Find<InputPopupView>();
            Field<TMPro.TMP_InputField>(input, "_inputField").text = name;
            Click(input, "_confirmButton");
            RunUntil(() => scene.PopupsManager.OpennedPopup is AllowARPermissionsPopup);
            Frames(1);
            Click(scene.Find<AllowARPermissionsPopupView>(), "_cancelButton");
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu, 2000);
        }

        /// <summary>Selects the listed map of this name, cancels the AR permission popup if it shows, and (unless told not
        /// to) waits for the edit menu.</summary>
        protected static void OpenListedMap(BuiltScene scene, string name, bool waitUntilOpened = true)
        {
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu);
            Frames(1);
            var item = scene.Find<MindMapsListMenuView>().GetComponentsInChildren<MindMapItem>(false).First(i => i.Name == name);
            Click(item, "_selectButton");
            Frames(1);
            if (scene.PopupsManager.OpennedPopup is AllowARPermissionsPopup)
            {
                Click(scene.Find<AllowARPermissionsPopupView>(), "_cancelButton");
            }
            if (waitUntilOpened)
            {
                RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu, 3000);
            }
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
