/*
 * Keeps a flag under "SendedToMtsData" that records an order reached MTS Premium. An absent flag
 * reads as false; SendToMts sets it after a 200 response and skips orders that already have it.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
	public static class OrderSendedToMtsDataExtensions
	{
		private const string SendedToMtsKey = "SendedToMtsData";

		public static bool IsSendedToMts(this IOrder order)
		{
			return order.GetExternalData<bool?>(SendedToMtsKey) ?? false;
		}

		public static IOrder AsSendedToMts(this IOrder order, IOperationService operationService = null)
		{
			return order.TrySetExternalData(SendedToMtsKey, true, operationService);
		}

		public static IOrder AsUnsendedToMts(this IOrder order, IOperationService operationService = null)
		{
			return order.TrySetExternalData(SendedToMtsKey, false, operationService);
		}
	}
}
