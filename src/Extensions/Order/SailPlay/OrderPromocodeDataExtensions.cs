/*
 * Stores the order's promo code as a string in the order's external data under one fixed key;
 * clearing writes null, and the getter reads it back as a string.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderPromocodeDataExtensions
    {
        private const string PromocodeDataKey = "PromocodeData";

        public static IOrder SetPromocodeData(this IOrder order, string promocode, IOperationService operationService = null)
        {
            return order.TrySetExternalData(PromocodeDataKey, promocode, operationService);
        }

        public static IOrder ClearPromocodeData(this IOrder order, IOperationService operationService = null)
        {
            // Clearing reuses SetPromocodeData with null, so both go through the same write.
            return order.SetPromocodeData(null, operationService);
        }

        public static string GetPromocodeData(this IOrder order)
        {
            return order.GetExternalData<string>(PromocodeDataKey);
        }
    }
}
