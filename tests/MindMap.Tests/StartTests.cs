using System.IO;
using System.Linq;
using System.Reflection;
using Scripts.UI.Menus;
using TMPro;
using Xunit;

namespace MindMap.Tests
{
    public class StartTests : SceneTest
    {
        [Fact]
        public void StartShowsTheMapsListWithTheNamesInsideTheFiles()
        {
            if (Directory.Exists(MapsFolder))
            {
                Directory.Delete(MapsFolder, true);
            }
            Directory.CreateDirectory(MapsFolder);
            foreach (var (file, name) in new[] { ("a.mindmapar", "Plan A"), ("b.mindmapar", "Trip") })
            {
                File.WriteAllText(Path.Combine(MapsFolder, file),
                    "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"" + name + "\">\n  <node ID=\"1\" TEXT=\"Root\" />\n</map>");
            }
            File.WriteAllText(Path.Combine(MapsFolder, "notes.txt"), "not a map");

            var scene = StartApp(clearMaps: false);
            Frames(2);

            var view = scene.Find<MindMapsListMenuView>();
            Assert.True(view.gameObject.activeInHierarchy);
            var label = typeof(MindMapItem).GetField("_fileNameLabel", BindingFlags.Instance | BindingFlags.NonPublic);
            var names = view.GetComponentsInChildren<MindMapItem>()
                .Select(item => ((TMP_Text)label.GetValue(item)).text)
                .OrderBy(name => name)
                .ToArray();
            Assert.Equal(new[] { "Plan A", "Trip" }, names);
        }
    }
}
