/*
 * Saves and reads a nullable flag under "TimeoutData" on an order. Unlike the other flags, reading
 * keeps null apart from false, so "never set" stays visible.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
	public static class OrderTimeoutDataExtensions
	{
		private const string TimeoutDataKey = "TimeoutData";

		public static IOrder SetTimeoutData(this IOrder order, bool? value, IOperationService operationService = null)
		{
			return order.TrySetExternalData(TimeoutDataKey, value, operationService);
		}

		public static bool? GetTimeoutData(this IOrder order)
		{
			return order.GetExternalData<bool?>(TimeoutDataKey);
		}
	}
}
