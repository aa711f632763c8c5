using System;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order
{
    public static class OrderExtensions
    {
        /// <summary>
        /// Returns the order's latest revision; a null order is looked up by Guid.Empty instead of
        /// being dereferenced.
        /// </summary>
        public static IOrder GetCurrentVersion(this IOrder order)
        {
            return PluginContext.Operations.GetOrderById(order?.Id ?? Guid.Empty);
        }
    }
}
