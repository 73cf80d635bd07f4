/*
 * Holds where an image comes from, either a local file path or a URL.
 */
namespace Scripts.MindMap.Data
{
    public class EmbeddedImageData
    {
        public string FilePath;
        public string Url;

        public EmbeddedImageData()
        {
        }

        /// <summary>
        /// Only non-empty strings are copied, so a null or empty source field stays null here.
        /// </summary>
        public EmbeddedImageData(EmbeddedImageData data)
        {
            if (!string.IsNullOrEmpty(data.FilePath))
            {
                FilePath = string.Copy(data.FilePath);
            }
            if (!string.IsNullOrEmpty(data.Url))
            {
                Url = string.Copy(data.Url);
            }
        }

        /// <summary>
        /// True only when no file path is set but a URL is, so a file path takes precedence when
        /// both are present.
        /// </summary>
        public bool IsUrlImage
        {
            get
            {
                return string.IsNullOrEmpty(FilePath) && !string.IsNullOrEmpty(Url);
            }
        }
    }
}
