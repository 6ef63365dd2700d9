/*
 * One wallpaper entry, known only by the image URL in Path.
 */
namespace Deadpool.Models
{
    public class Item
    {
        public string Path { get; set; }
    }
}
