/*
 * Stores the order's SailPlay points count in the order's external data under a fixed key.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderSailPlayPointsCountDataExtensions
    {
        private const string SailPlayPointsCountKey = "SailPlayPointsCountData";

        public static IOrder SetSailPlayPointsCount(this IOrder order, int pointsCount, IOperationService operationService = null)
        {
            return order.TrySetExternalData(SailPlayPointsCountKey, pointsCount, operationService);
        }

        public static int GetSailPlayPointsCount(this IOrder order)
        {
            // A null result becomes 0, so callers such as AddSailPlayDiscount treat it as no
            // points to pay with.
            return order.GetExternalData<int?>(SailPlayPointsCountKey) ?? 0;
        }
    }
}
