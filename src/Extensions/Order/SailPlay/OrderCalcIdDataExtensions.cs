using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderCalcIdDataExtensions
    {
        /// <summary>
        /// Storage key for the calc id string; GetCalcIdData reads the same key.
        /// </summary>
        private const string CalcIdDataKey = "CalcIdData";

        public static IOrder SetCalcIdData(this IOrder order, string calcId, IOperationService operationService = null)
        {
            return order.TrySetExternalData(CalcIdDataKey, calcId, operationService);
        }

        public static string GetCalcIdData(this IOrder order)
        {
            return order.GetExternalData<string>(CalcIdDataKey);
        }
    }
}
