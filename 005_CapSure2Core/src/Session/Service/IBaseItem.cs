/*
 * Session item carrying a display name and a thumbnail.
 */
namespace CapSure2.Core.Session.Service
{
    public interface IBaseItem
    {
        ItemThumbnail Thumbnail { get; set; }
        string Name { get; set; }
    }
}
