/*
 * Saves and reads the MTS Premium status of an order under "PremiumStatusData". When nothing is
 * stored, reading yields the default PremiumStatus, the enum value equal to zero.
 */
using Clients.MtsPremium.Enum;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
	public static class OrderMtsPremiumStatusExtensions
	{
		private const string PremiumStatusKey = "PremiumStatusData";

		public static IOrder SetPremiumStatus(this IOrder order, PremiumStatus status, IOperationService operationService = null)
		{
			return order.TrySetExternalData(PremiumStatusKey, status, operationService);
		}

		public static PremiumStatus GetPremiumStatus(this IOrder order)
		{
			return order.GetExternalData<PremiumStatus?>(PremiumStatusKey).GetValueOrDefault();
		}
	}
}
