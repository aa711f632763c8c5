/*
 * Holds a modifier chosen for an order item: its name, id, chosen and maximum count, and group id.
 */
using System;

namespace Plugin.SailPlay.App.Models
{
    public class SelectedModifierItem
    {
        public string Name { get; set; }
        public Guid Id { get; set; }
        public int MaxCount { get; set; }
        public int Count { get; set; }
        public Guid ModifierGroup { get; set; }
    }
}
