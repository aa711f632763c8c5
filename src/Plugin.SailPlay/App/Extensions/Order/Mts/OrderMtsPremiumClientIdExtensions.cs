/*
 * Saves and reads the MTS Premium client id of an order under "PremiumClientIdData". SendToMts
 * sends an order to MTS Premium only when this id is set.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
	public static class OrderMtsPremiumClientIdExtensions
	{
		private const string PremiumClientIdKey = "PremiumClientIdData";

		public static IOrder SetPremiumClientId(this IOrder order, Guid? clientId, IOperationService operationService = null)
		{
			return order.TrySetExternalData(PremiumClientIdKey, clientId, operationService);
		}

		public static Guid? GetPremiumClientId(this IOrder order)
		{
			return order.GetExternalData<Guid?>(PremiumClientIdKey);
		}
	}
}
