/*
 * Describes a storned order by id and number, with a read-only list of its items, each known only
 * by id.
 */
using System;
using System.Collections.ObjectModel;

namespace Plugin.SailPlay.App.Models
{
    public class StornedOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public ReadOnlyCollection<StornedOrderItem> Items { get; set; }
    }

    public class StornedOrderItem
    {
        public Guid Id { get; set; }
    }
}
