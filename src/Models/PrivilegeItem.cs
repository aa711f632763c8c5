/*
 * Holds a privilege's description, its count and the text shown before the count.
 */
namespace Plugin.SailPlay.App.Models
{
    public class PrivilegeItem
    {
        public string Description { get; set; }
        public string CountPrefix { get; set; }
        public int Count { get; set; }
    }
}
