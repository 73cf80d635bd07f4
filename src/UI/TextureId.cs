namespace Scripts.UI
{
    /// <summary>
    /// Key of a texture in UIConfig.
    /// </summary>
    public enum TextureId
    {
        ImageDownloading,
        ImageDownloadFailed
    }
}
