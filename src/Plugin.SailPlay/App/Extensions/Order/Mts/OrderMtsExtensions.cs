/*
 * Forwards an order to two MTS services. SendToMts records a closed order once in the MTS Premium
 * history, and SendToMtsCashback posts a certificate notification for a stored cashback gift. Both
 * do nothing when the purchase attributes carry a non-blank NotDiscount. Both log and swallow any
 * exception and return the same order, so the calls can be chained.
 */
using Clients.MtsCashback.Enums;
using Clients.MtsCashback.Models;
using Clients.MtsPremium.Models;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;
using System.Net;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
	public static class OrderMtsExtensions
	{
		public static IOrder SendToMts(this IOrder order, PurchaseAttributes attrs)
		{
			if (order is null)
			{
				return order;
			}

			if (order.CloseTime == null)
			{
				return order;
			}

			try
			{
				if (string.IsNullOrWhiteSpace(attrs.NotDiscount))
				{
					var clientId = order.GetPremiumClientId();
					if (clientId != null)
					{
						if (order.IsSendedToMts())
						{
							return order;
						}

						var responce = PluginContext.PremiumClient.SetHistoryItem(clientId.Value, PluginContext.MtsConfig.LocationId, order.Id, order.CloseTime.Value, Array.Empty<Preference>());
						// Only an HTTP 200 sets the sent flag; any other status leaves it clear,
						// so a later call sends the order again.
						if (responce.StatusCode == HttpStatusCode.OK)
						{
							order.AsSendedToMts();
						}
					}
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while creating order {OrderNum}:{OrderId} in MTS: {ErrorMessage}",
					order.Number,
					order.Id,
					e.Message);
			}

			return order;
		}

		public static IOrder SendToMtsCashback(this IOrder order, PurchaseAttributes attrs)
		{
			if (order is null)
			{
				return order;
			}

			try
			{
				if (string.IsNullOrWhiteSpace(attrs.NotDiscount))
				{
					var promocode = order.GetPromocodeData();
					var cashbackGiftId = order.GetCashbackGiftId();
					if (cashbackGiftId == null)
					{
						return order;
					}

					// The promocode field joins the gift id and the stored promocode: gift id G
					// and promocode ABC give "G&ABC@", and a missing promocode gives "G&@".
					var data = new CertificateNotification
					{
						PartnerId = "Norvimex_new",
						Promocode = $"{cashbackGiftId}&{promocode}@",
						PromocodeStatus = PromocodeStatus.GetStatus,
						Time = order.OpenTime,
					};

					PluginContext.CertificateClient.PostNotify(data);
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while sending certificate {OrderNum}:{OrderId} in MTS Cashback: {ErrorMessage}",
					order.Number,
					order.Id,
					e.Message);
			}

			return order;
		}
	}
}
