/*
 * Starts the app with two map files and one text file, then checks that the maps list is shown
 * with one item per map, each labelled with the name attribute from inside its file.
 */
using System.Linq;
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
            // string.Format puts each map's name into the {0} placeholder.
            const string map = "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<map version=\"1.0\" name=\"{0}\">\n  <node ID=\"1\" TEXT=\"Root\" />\n</map>";
            var scene = StartAppWithMaps(("a.mindmapar", string.Format(map, "Plan A")), ("b.mindmapar", string.Format(map, "Trip")),
                ("notes.txt", "not a map"));
            Frames(2);

            var view = scene.Find<MindMapsListMenuView>();
            Assert.True(view.gameObject.activeInHierarchy);
            // Sorting makes the check independent of the list's item order.
            var names = view.GetComponentsInChildren<MindMapItem>()
                .Select(item => Field<TMP_Text>(item, "_fileNameLabel").text)
                .OrderBy(name => name)
                .ToArray();
            // The text file must produce no item.
            Assert.Equal(new[] { "Plan A", "Trip" }, names);
        }
    }
}
