/*
 * URL kinds for named hosting and media services; Unknown is 0, the default.
 */
namespace Scripts.Utils.Url
{
#pragma warning disable
    public enum UrlType
    {
        Unknown = 0,
        GoogleDrive = 1,
        DropBox = 2,
        OneDrive = 3,
        Box = 4,
        YouTube = 5,
        Facebook = 6
    }
#pragma warning restore
}
