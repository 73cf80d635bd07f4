using Scripts.MindMap.Layout;

namespace Scripts.MindMap.Data
{
    /// <summary>
    /// Currently it is implemented in not the best way and only used to restore NoSaveFileLoaded map to be reloaded.
    /// </summary>
    public class SaveData
    {
        public Map map;
        public string filePath;
        public FileFormat format;
        
        /// <summary>
        /// A map that was never saved has format None and no usable file path.
        /// </summary>
        public bool IsFileExists => format != FileFormat.None;
    }
}
