/*
 * Records under "SailPlayDiscountAddedData" whether a SailPlay discount was added to an order.
 * Setting and clearing both take an operation service, and an absent value reads as false.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
	public static class SailPlayDiscountAddedDataExtensions
	{
		private const string DataKey = "SailPlayDiscountAddedData";

		public static IOrder SetSailPlayDiscountAdded(this IOrder order, IOperationService operationService)
		{
			return order.TrySetExternalData(DataKey, true, operationService);
		}

		public static IOrder ClearSailPlayDiscountAdded(this IOrder order, IOperationService operationService)
		{
			return order.TrySetExternalData(DataKey, false, operationService);
		}

		public static bool SailPlayDiscountAdded(this IOrder order)
		{
			return order.GetExternalData<bool?>(DataKey) ?? false;
		}
	}
}
