/*
 * Keeps the guest's check-in details in the order's external data under one fixed key: set stores
 * them, clear stores null, and get reads them back as CheckinData.
 */
using Plugin.SailPlay.App.Models;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCheckinDataExtensions
    {
        /// <summary>
        /// The setter and the getter share this key, so renaming it leaves data saved under the old
        /// key unread.
        /// </summary>
        private const string CheckinDataKey = "CheckinData";

        public static IOrder SetCheckinData(this IOrder order, CheckinData checkinData, IOperationService operationService = null)
        {
            return order.TrySetExternalData(CheckinDataKey, checkinData, operationService);
        }

        public static IOrder ClearCheckinData(this IOrder order, IOperationService operationService = null)
        {
            return order.SetCheckinData(null, operationService);
        }

        public static CheckinData GetCheckinData(this IOrder order)
        {
            return order.GetExternalData<CheckinData>(CheckinDataKey);
        }
    }
}
