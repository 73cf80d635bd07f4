/*
 * Drives the app's map file work end to end: each test builds the scene through the SceneTest
 * helpers, presses private view buttons by reflection and runs engine frames until the expected
 * menu, popup or file appears. The tests then check both the files in the maps folder and the node
 * labels and links shown on screen. The Android side is played by reading the calls recorded on
 * UnityPlayerActivity and answering through UnityPlayer.UnitySendMessage. The private helpers at
 * the end chain the common steps: select a listed map, cancel the AR permission popup, wait for
 * the edit menu, and close through the file menu.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using Android;
using Player;
using Scripts.CalsaTo.GoogleDrive;
using Scripts.CalsaTo.MobileInputKeyboard;
using Scripts.MindMap;
using Scripts.MindMap.Commands;
using Scripts.MindMap.Layout;
using Scripts.Native;
using Scripts.UI.Components;
using Scripts.UI.Menus;
using Scripts.UI.Popups;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace MindMap.Tests
{
    /// <summary>The mind map file jobs, from the control a user touches to the file on disk or the map on screen.</summary>
    public class MapFileJobsTests : SceneTest, IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test and calls Dispose after it, so this
        /// constructor and Dispose bracket each test.
        /// </summary>
        public MapFileJobsTests()
        {
            // Resets the UnityPlayerActivity calls that the tests count and read, so each test
            // starts from its own calls.
            UnityPlayerActivity.Reset();
            // A map left open by a paused app would be reopened at start.
            Scripts.Utils.UserSaveDataManager.OpenedMindMapFilePath = null;
        }

        public void Dispose()
        {
            // The next tests start from an empty maps folder.
            Scripts.Utils.UserSaveDataManager.OpenedMindMapFilePath = null;
            // Every test creates this folder through StartApp or StartAppWithMaps before it runs.
            Directory.Delete(MapsFolder, true);
        }

        /// <summary>
        /// A native map: root 1 with memo and tags, child 2 folded with a link, a hyperlink and
        /// child 4, and child 3 holding an arrow to 2.
        /// </summary>
        private const string TripMap = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"Trip\">\n" +
            "  <node ID=\"1\" TEXT=\"Trip\" MEMO=\"Summer holiday\" Tags=\"travel\">\n" +
            "    <node ID=\"2\" TEXT=\"Packing\" LINK=\"http://127.0.0.1/list\" FOLDED=\"True\" hyperlinks_0=\"http://127.0.0.1/tips\">\n" +
            "      <node ID=\"4\" TEXT=\"Tent\" />\n" +
            "    </node>\n" +
            "    <node ID=\"3\" TEXT=\"Route\">\n" +
            "      <arrowlink DESTINATION=\"2\" SOURCE=\"3\" ID=\"arrow1\" />\n" +
            "    </node>\n" +
            "  </node>\n</map>\n";

        /// <summary>
        /// A FreeMind map with no name attribute: its ID_ prefixed IDs, POSITION attributes and
        /// arrow from ID_3 to ID_2 must survive import.
        /// </summary>
        private const string FreeMindMap = "<map version=\"1.0.1\">\n<node ID=\"ID_1\" TEXT=\"Garden\">\n" +
            "<node ID=\"ID_2\" TEXT=\"Roses\" POSITION=\"right\"/>\n<node ID=\"ID_3\" TEXT=\"Herbs\" POSITION=\"left\">\n" +
            "<arrowlink DESTINATION=\"ID_2\" ID=\"Arrow_1\"/>\n</node>\n</node>\n</map>\n";

        [Fact]
        public void NewMapButtonCreatesMapFromTemplateAndOpensIt()
        {
            // The maps folder starts empty, so the list menu has no items.
            var scene = StartApp();
            Click(scene.Find<MindMapsListMenuView>(), "_newMapButton");
            Frames(1);
            var popup = scene.Find<InputPopupView>();
            Assert.True(popup.gameObject.activeInHierarchy);

            // An empty name leaves the popup open and writes no file.
            Field<InputFieldWithCustomKeyboard>(popup, "_inputField").text = "";
            Click(popup, "_confirmButton");
            Assert.True(popup.gameObject.activeInHierarchy);
            Assert.Empty(Directory.GetFiles(MapsFolder));

            Field<InputFieldWithCustomKeyboard>(popup, "_inputField").text = "Holiday plan";
            Click(popup, "_confirmButton");
            // The new file is named after the typed name plus an underscore and a suffix; only the
            // prefix is checked.
            var file = Assert.Single(Directory.GetFiles(MapsFolder));
            Assert.StartsWith("Holiday plan_", Path.GetFileName(file));
            Assert.Contains("name=\"Holiday plan\"", File.ReadAllText(file));
            Assert.Contains("TEXT=\"Central idea\"", File.ReadAllText(file));

            // Opening a map first shows the AR permission popup; cancelling it lets loading go on.
            CancelArPermissions(scene);
            Assert.IsType<LoadingMindMapMenu>(scene.MenusManager.CurrentMenu);
            WaitForEditMenu(scene);
            Assert.False(popup.gameObject.activeInHierarchy);
            // A map made from the template has its root node under ID 1.
            Assert.Equal("Central idea", LabelText(scene, "1"));
        }

        [Fact]
        public void MapFromListOpensWithItsVisualsAndNonMapShowsError()
        {
            // The second file has the map extension but plain text content, so it is listed under
            // its file name without extension.
            var scene = StartAppWithMaps(("trip.mindmapar", TripMap), ("notes.mindmapar", "shopping: milk, bread"));

            // The list shows the map's name attribute ("Trip"), not the file name.
            SelectMap("Trip");
            CancelArPermissions(scene);
            Assert.IsType<LoadingMindMapMenu>(scene.MenusManager.CurrentMenu);
            WaitForEditMenu(scene);
            Assert.Equal("Trip", LabelText(scene, "1"));
            Assert.Equal("Packing", LabelText(scene, "2"));
            Assert.Equal("Route", LabelText(scene, "3"));
            // Only active links are found, so each "from>to" string is a link drawn on screen.
            var links = UnityEngine.Object.FindObjectsOfType<NodeLink>(false)
                .Select(l => l.FromCore.Node.ID + ">" + l.ToCore.Node.ID).OrderBy(l => l).ToArray();
            Assert.Contains("1>2", links);
            Assert.Contains("1>3", links);
            // "Packing" is folded: its child gets no visuals.
            Assert.DoesNotContain("2>4", links);

            CloseMapThroughFileMenu(scene);
            // The invalid file reaches loading too; the error shows only after the AR popup is
            // cancelled.
            SelectMap("notes");
            CancelArPermissions(scene);
            RunUntil(() => scene.PopupsManager.OpennedPopup is MessagePopup, 100);
            Assert.Contains("file structure is invalid", Field<TextMeshProUGUI>(scene.Find<MessagePopupView>(), "_messageLabel").text);
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu, 100);
        }

        [Fact]
        public void EditIsSavedByAutosavePauseAndCloseAndMapReopensAtStart()
        {
            var scene = StartAppWithMaps(("trip.mindmapar", TripMap));
            var file = Path.Combine(MapsFolder, "trip.mindmapar");
            // A 0.05 second interval lets autosave fire within the frames RunUntil allows.
            scene.Get<MindMapManager>().mindMapAutosaveInterval = 0.05f;
            SelectMap("Trip");
            CancelArPermissions(scene);
            WaitForEditMenu(scene);

            EditNodeText(scene, "3", "Autosaved route");
            RunUntil(() => File.ReadAllText(file).Contains("Autosaved route"), 2000);
            // Before overwriting, the save keeps the earlier content in a file with ".backup"
            // appended.
            Assert.Contains("TEXT=\"Route\"", File.ReadAllText(file + ".backup"));

            // With a ten minute interval autosave cannot fire, so the file written next comes from
            // the pause alone.
            scene.Get<MindMapManager>().mindMapAutosaveInterval = 600f;
            EditNodeText(scene, "3", "Paused route");
            EngineLoop.SendApplicationPause(true);
            Assert.Contains("Paused route", File.ReadAllText(file));

            // The app is ended while paused; at the next start the last opened map opens again.
            scene = StartApp(false);
            WaitForEditMenu(scene);
            Assert.Equal("Paused route", LabelText(scene, "3"));

            EditNodeText(scene, "3", "Closed route");
            CloseMapThroughFileMenu(scene);
            Assert.Contains("Closed route", File.ReadAllText(file));
            // The backup now holds the content of the previous save, the one made on pause.
            Assert.Contains("Paused route", File.ReadAllText(file + ".backup"));
            Assert.Equal("Trip", Assert.Single(ListedItems()).MindMapFileInfo.Name);

            // Closing cleared the opened map, so the next start stays on the maps list.
            Assert.IsType<MindMapsListMenu>(StartApp(false).MenusManager.CurrentMenu);
        }

        [Fact]
        public void RenameAndDeleteFromList()
        {
            var scene = StartAppWithMaps(("trip.mindmapar", TripMap), ("notes.mindmapar", "shopping: milk, bread"));
            var file = Path.Combine(MapsFolder, "trip.mindmapar");
            // Resource files of a map sit in a folder named after the map file's name without
            // extension.
            var resources = Path.Combine(Application.persistentDataPath, "mindmapresources", "trip");
            Directory.CreateDirectory(resources);
            File.WriteAllBytes(Path.Combine(resources, "photo.png"), new byte[] { 1, 2, 3 });

            Click(Item("Trip"), "_editNameButton");
            Frames(1);
            var popup = scene.Find<InputPopupView>();
            Assert.Equal("Trip", Field<InputFieldWithCustomKeyboard>(popup, "_inputField").text);
            Field<InputFieldWithCustomKeyboard>(popup, "_inputField").text = "Road trip";
            Click(popup, "_confirmButton");
            Assert.False(popup.gameObject.activeInHierarchy);
            // Renaming rewrites the name attribute inside the same file; the file path stays the
            // same.
            Assert.Contains("name=\"Road trip\"", File.ReadAllText(file));
            Assert.Equal("Road trip", Field<TMP_Text>(Item("Road trip"), "_fileNameLabel").text);

            // A file that is not a map keeps its content and shows the error.
            Click(Item("notes"), "_editNameButton");
            Field<InputFieldWithCustomKeyboard>(popup, "_inputField").text = "Shopping";
            Click(popup, "_confirmButton");
            // Renaming a file that is not a map opens a message popup instead.
            Assert.IsType<MessagePopup>(scene.PopupsManager.OpennedPopup);
            Assert.Equal("shopping: milk, bread", File.ReadAllText(Path.Combine(MapsFolder, "notes.mindmapar")));
            // One frame lets the message popup's view come up before its button is pressed.
            Frames(1);
            Click(scene.Find<MessagePopupView>(), "_okayButton");
            Assert.Null(scene.PopupsManager.OpennedPopup);

            Click(Item("Road trip"), "_deleteButton");
            Frames(1);
            var confirm = scene.Find<YesNoPopupView>();
            Assert.True(confirm.gameObject.activeInHierarchy);
            // "No" keeps the file; the same confirm view is reused for the second delete.
            Click(confirm, "noButton");
            Assert.True(File.Exists(file));
            Click(Item("Road trip"), "_deleteButton");
            Click(confirm, "yesButton");
            Assert.False(File.Exists(file));
            // Deleting a map also removes its resource folder; only the notes item remains.
            Assert.False(Directory.Exists(resources));
            Assert.Single(ListedItems());
        }

        [Fact]
        public void ImportFromDeviceOpensNativeAndFreeMindMapsAndFailsOnUnreadableFile()
        {
            var scene = StartApp();
            // This folder plays the place on the device where the user picks a file.
            var source = Path.Combine(DataFolder, "picked");
            Directory.CreateDirectory(source);

            ImportFromDevice(scene, source, "trip.mindmapar", TripMap);
            // Imported maps are saved under a fixed name in the maps folder, whatever the picked
            // file's name.
            Assert.Equal("Imported.mindmapar", Path.GetFileName(scene.Get<MindMapManager>().OpenedMapData.filePath));
            Assert.Equal("Packing", LabelText(scene, "2"));
            CloseMapThroughFileMenu(scene);

            ImportFromDevice(scene, source, "garden.mm", FreeMindMap);
            var imported = scene.Get<MindMapManager>().OpenedMapData.filePath;
            // The name is taken, so the second import gets "(1)" added before the extension.
            Assert.Equal("Imported(1).mindmapar", Path.GetFileName(imported));
            Assert.Contains("TEXT=\"Herbs\"", File.ReadAllText(imported));
            // The FreeMind IDs are kept as node IDs, so labels are found by "ID_2".
            Assert.Equal("Roses", LabelText(scene, "ID_2"));
            CloseMapThroughFileMenu(scene);

            // The inner node is never closed, so the XML cannot be parsed.
            var loading = StartImportFromDevice(scene, source, "broken.mm", "<map version=\"1.0.1\"><node TEXT=\"a\"></map>");
            // The loading menu's controller holds the progress, whose stage text shows the
            // failure.
            var progress = Field<Scripts.MindMap.Data.LoadingProgressInfo>(loading.Controller, "LoadingProgressInfo");
            var failedText = scene.Get<Scripts.Localization.LocalizationManager>()["loading_mind_map_menu_error_failed_to_import_mind_map"];
            // Waits until the stage text equals the localized failed-to-import message.
            RunUntil(() => progress.CurrentLoadingStageDescription == failedText, 3000);
            Assert.Null(scene.Get<MindMapManager>().OpenedMapData);
            // The two earlier imports are the only map files; the failed one adds none.
            Assert.Equal(2, Directory.GetFiles(MapsFolder, "*.mindmapar").Length);
        }

        [Fact]
        public void ImportFromGoogleDriveAndFilePassedAtStart()
        {
            var scene = StartApp();
            Click(scene.Find<MindMapsListMenuView>(), "_importButton");
            Click(scene.Find<ImportMenuView>(), "_importFromGoogleDriveButton");
            // The Drive import first asks the Android side to sign in.
            Assert.Single(UnityPlayerActivity.CallsTo("SignInToGoogleDrive"));
            var drive = scene.Get<GoogleDrive>().gameObject.name;
            // Answering that the user signed in makes the app ask to open a Drive file.
            UnityPlayer.UnitySendMessage(drive, "android_call_user_signed_in", "True");
            var request = Assert.Single(UnityPlayerActivity.CallsTo("OpenGoogleDriveFile"));
            // The third argument is the extension the picker filters on; the first is where the
            // app wants the download written.
            Assert.Equal(".mindmapar", request.Args[2]);
            var download = (string)request.Args[0];
            // Plays the Android side: write the download, then report its path.
            File.WriteAllText(download, TripMap);
            UnityPlayer.UnitySendMessage(drive, "android_call_open_file", download);
            WaitForEditMenu(scene);
            Assert.Equal("Imported.mindmapar", Path.GetFileName(scene.Get<MindMapManager>().OpenedMapData.filePath));
            Assert.Equal("Route", LabelText(scene, "3"));

            var passed = Path.Combine(DataFolder, "passed.mm");
            File.WriteAllText(passed, FreeMindMap);
            // A file handed to the app from outside is read at start from PassedContentPath.
            UnityPlayerActivity.PassedContentPath = passed;
            scene = StartApp(false);
            WaitForEditMenu(scene);
            // The path is cleared once used, so the next start does not import it again.
            Assert.Null(UnityPlayerActivity.PassedContentPath);
            // The first import is still in the folder, so this one gets "(1)".
            Assert.Equal("Imported(1).mindmapar", Path.GetFileName(scene.Get<MindMapManager>().OpenedMapData.filePath));
            Assert.Equal("Herbs", LabelText(scene, "ID_3"));
        }

        [Fact]
        public void ShareInEveryFormatEndsInShareCallWithTheFile()
        {
            var image = Path.Combine(DataFolder, "tent.png");
            var pixels = new Texture2D(2, 2);
            // A real PNG, so its bytes can be compared with the embedded base64.
            File.WriteAllBytes(image, pixels.EncodeToPNG());
            // Another image of the same file name, from another folder.
            var other = Path.Combine(Directory.CreateDirectory(Path.Combine(DataFolder, "other")).FullName, "tent.png");
            File.WriteAllBytes(other, new Texture2D(3, 1).EncodeToPNG());
            // Gives node 4 and node 3 each an image with the same file name from two folders.
            var withImage = TripMap.Replace("<node ID=\"4\" TEXT=\"Tent\" />",
                "<node ID=\"4\" TEXT=\"Tent\"><image FILE_PATH=\"" + image + "\" CROP_X=\"0\" CROP_Y=\"0\" CROP_WIDTH=\"1\" CROP_HEIGHT=\"1\" /></node>")
                .Replace("<node ID=\"3\" TEXT=\"Route\">",
                "<node ID=\"3\" TEXT=\"Route\"><image FILE_PATH=\"" + other + "\" CROP_X=\"0\" CROP_Y=\"0\" CROP_WIDTH=\"1\" CROP_HEIGHT=\"1\" />");
            // Plain is the FreeMind map made native with a name, and has no images.
            var scene = StartAppWithMaps(("trip.mindmapar", withImage), ("plain.mindmapar", FreeMindMap.Replace("<map version=\"1.0.1\">", "<map version=\"1.0\" name=\"Plain\">")));

            // Option 0 shares the native file, with no images embedded.
            var native = File.ReadAllText(Share(scene, "Trip", 0));
            Assert.Contains("TEXT=\"Tent\"", native);
            Assert.DoesNotContain("image_resource", native);

            // Option 1 embeds each image as base64 with its byte size and a bare file name; the
            // second "tent.png" becomes "tent_2.png", and each image element's FILE_PATH is
            // rewritten to match.
            var embedded = File.ReadAllText(Share(scene, "Trip", 1));
            Assert.Contains("<image_resource SIZE=\"" + new FileInfo(image).Length + "\" FILE_PATH=\"tent.png\">" + Convert.ToBase64String(File.ReadAllBytes(image)), embedded);
            Assert.Contains("FILE_PATH=\"tent.png\" CROP_X", embedded);
            Assert.Contains("FILE_PATH=\"tent_2.png\">" + Convert.ToBase64String(File.ReadAllBytes(other)), embedded);
            Assert.Contains("FILE_PATH=\"tent_2.png\" CROP_X", embedded);
            Assert.DoesNotContain("image_resource", File.ReadAllText(Share(scene, "Plain", 1)));

            // Option 2 exports FreeMind: the regex needs ">" right after FOLDED, so the
            // hyperlinks_0 attribute is dropped, while the arrow is kept.
            var freeMind = File.ReadAllText(Share(scene, "Trip", 2));
            Assert.Matches("<node ID=\"2\" TEXT=\"Packing\" LINK=\"http://127.0.0.1/list\" FOLDED=\"True\">\\s*<node ID=\"4\" TEXT=\"Tent\"", freeMind);
            Assert.Matches("TEXT=\"Route\"[^>]*>\\s*<arrowlink DESTINATION=\"2\"", freeMind);

            // Option 3 writes a Word file named after the map.
            var docx = Share(scene, "Trip", 3);
            Assert.EndsWith("Trip.docx", docx);
            string document;
            // A .docx is a zip; the body text is in word/document.xml.
            using (var zip = ZipFile.OpenRead(docx))
            using (var reader = new StreamReader(zip.GetEntry("word/document.xml").Open()))
            {
                document = reader.ReadToEnd();
            }
            var elements = System.Xml.Linq.XDocument.Parse(document).Descendants().ToArray();
            // Text runs are matched by local name, so the Word namespace prefix does not matter.
            var texts = elements.Where(e => e.Name.LocalName == "t").Select(e => e.Value).ToArray();
            // Titles in tree order, each followed by its memo, hyperlinks and tags.
            Assert.Equal(new[] { "Trip", "Summer holiday", "travel", "Packing", "http://127.0.0.1/tips", "Tent", "Route" }, texts);
            // A paragraph style holds no run properties; those stand beside it in the paragraph properties.
            Assert.All(elements.Where(e => e.Name.LocalName == "pStyle"), e => Assert.False(e.HasElements));
        }

        /// <summary>Shares the listed map in the share menu's option of that order; returns the shared file.</summary>
        private static string Share(BuiltScene scene, string mapName, int order)
        {
            // Counting the share calls first lets the wait below detect the new one.
            var before = UnityPlayerActivity.CallsTo("ShareFile").Count();
            Click(Item(mapName), "_shareButton");
            // Share options are told apart by their order among siblings, which the callers pass
            // as 0 to 3.
            var option = UnityEngine.Object.FindObjectsOfType<ShareOptionItem>(false).Single(o => o.transform.GetSiblingIndex() == order);
            Click(option, "_shareButton");
            RunUntil(() => UnityPlayerActivity.CallsTo("ShareFile").Count() > before, 600);
            // After sharing, the app goes back to the maps list.
            RunUntil(() => scene.MenusManager.CurrentMenu is MindMapsListMenu, 100);
            // The path shared is the first argument of the newest ShareFile call.
            var path = (string)UnityPlayerActivity.CallsTo("ShareFile").Last().Args[0];
            Assert.True(File.Exists(path));
            return path;
        }

        private static void ImportFromDevice(BuiltScene scene, string folder, string name, string content)
        {
            StartImportFromDevice(scene, folder, name, content);
            WaitForEditMenu(scene);
        }

        /// <summary>
        /// Returns the loading view without waiting for the edit menu, so a failing import can be
        /// watched.
        /// </summary>
        private static LoadingMindMapMenuView StartImportFromDevice(BuiltScene scene, string folder, string name, string content)
        {
            Click(scene.Find<MindMapsListMenuView>(), "_importButton");
            Click(scene.Find<ImportMenuView>(), "_importFromDeviceButton");
            // The picker copies the chosen file to the path the app gave, then answers with it.
            var saveTo = (string)UnityPlayerActivity.CallsTo("ImportMindMap").Last().Args[0];
            var picked = Path.Combine(folder, name);
            File.WriteAllText(picked, content);
            File.Copy(picked, saveTo, true);
            // Answers the import request through the object that receives Android callbacks.
            UnityPlayer.UnitySendMessage(AndroidNativeCallbacks.GameObjectName, "OnImportMindMap", saveTo);
            var loading = scene.Find<LoadingMindMapMenuView>();
            RunUntil(() => loading.gameObject.activeInHierarchy, 20);
            return loading;
        }


        private static MindMapItem[] ListedItems()
        {
            // Only active items, i.e. those the list shows.
            return UnityEngine.Object.FindObjectsOfType<MindMapItem>(false);
        }

        private static MindMapItem Item(string name)
        {
            // Fails if no listed map, or more than one, has this name.
            return ListedItems().Single(i => i.MindMapFileInfo.Name == name);
        }

        private static void SelectMap(string name)
        {
            Click(Item(name), "_selectButton");
        }

        private static void CancelArPermissions(BuiltScene scene)
        {
            // Fails if the map opened without first asking for AR permissions.
            Assert.IsType<AllowARPermissionsPopup>(scene.PopupsManager.OpennedPopup);
            Click(scene.Find<AllowARPermissionsPopupView>(), "_cancelButton");
        }

        private static void WaitForEditMenu(BuiltScene scene)
        {
            // The loading menu holds its last message for half a second of real time.
            RunUntil(() => scene.MenusManager.CurrentMenu is EditMindMapMenu, 5000);
        }

        private static void CloseMapThroughFileMenu(BuiltScene scene)
        {
            // Opens the title popup and picks the file menu button by its localized label.
            Click(scene.Find<MindMapMenuTitle>(), "_mindMapPopupButton");
            var fileMenu = scene.Get<Scripts.Localization.LocalizationManager>()["file_menu"];
            var button = UnityEngine.Object.FindObjectsOfType<MindMapPopupButton>(false)
                .Single(b => Field<TMP_Text>(b, "_actionName").text == fileMenu);
            Click(button, "_button");
            // Two frames let closing finish before the checks.
            Frames(2);
            Assert.IsType<MindMapsListMenu>(scene.MenusManager.CurrentMenu);
            Assert.Null(scene.Get<MindMapManager>().OpenedMapData);
        }

        private static void EditNodeText(BuiltScene scene, string nodeId, string text)
        {
            var node = scene.Get<MindMapLayoutManager>().GetNode(nodeId);
            // The command gets the node and an edited clone, so it holds both the old and the new
            // text.
            var edited = node.Clone();
            edited.Text = text;
            scene.Get<MindMapCommander>().Execute(new EditNodeCommand(node, edited));
        }

        private static string LabelText(BuiltScene scene, string nodeId)
        {
            NodeLabel label;
            // A node without a label, or with a hidden one such as the child of a folded node,
            // fails here.
            Assert.True(scene.Get<MindMapLayoutManager>().TryGetNodeLabel(nodeId, out label));
            Assert.True(label.gameObject.activeInHierarchy);
            return Field<TMP_Text>(label, "_label").text;
        }
    }
}
