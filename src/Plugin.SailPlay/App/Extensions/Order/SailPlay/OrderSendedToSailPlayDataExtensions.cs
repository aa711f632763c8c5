/*
 * Keeps a flag under "SendedToSailPlayData" that marks a SailPlay purchase as created for an
 * order. An absent flag reads as false, and both SendToSailPlay overloads return early when it is
 * true. AsUnsendedToSailPlay stores false.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
	public static class OrderSendedToSailPlayDataExtensions
	{
		private const string SendedToSailPlayKey = "SendedToSailPlayData";

		public static bool IsSendedToSailPlay(this IOrder order)
		{
			return order.GetExternalData<bool?>(SendedToSailPlayKey) ?? false;
		}

		public static IOrder AsSendedToSailPlay(this IOrder order, IOperationService operationService = null)
		{
			return order.TrySetExternalData(SendedToSailPlayKey, true, operationService);
		}

		public static IOrder AsUnsendedToSailPlay(this IOrder order, IOperationService operationService = null)
		{
			return order.TrySetExternalData(SendedToSailPlayKey, false, operationService);
		}
	}
}
