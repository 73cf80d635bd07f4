/*
 * Mind-map list menu controller: exposes an array of file info and actions to create, import,
 * open, share, delete or rename a map.
 */
using Scripts.MindMap.Data;

namespace Scripts.UI.Menus
{
#pragma warning disable
    public interface IMindMapsListMenuController : IMenuController
    {
        MindMapFileInfo[] FilesInfo { get; }

        void OnNewMindMap();
        void OnImportMindMap();
        void OnMapItemSelected(MindMapFileInfo fileInfo);
        void OnMapShare(MindMapFileInfo fileInfo);
        void OnDeleteMap(MindMapFileInfo fileInfo);
        void OnEditMapName(MindMapFileInfo fileInfo);
    }
#pragma warning restore
}
