/*
 * Creates and deletes SailPlay purchases for orders through PluginContext.PurchaseClient, naming
 * each order with the string GetSailPlayOrderNum builds. A purchase is created only while the
 * order's sent flag is clear, and the flag is set only when SailPlay answers with status ok. The
 * parameterless SendToSailPlay also forwards the order to MTS Premium and MTS Cashback. Exceptions
 * from the client calls are logged, not rethrown.
 */
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Resto.Front.Api.Data.Orders;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using Plugin.SailPlay.App.Extensions.Order.Mts;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
	public static class OrderSailPlayExtensions
	{
		/// <summary>
		/// Yields "Number / Id": order 42 gives "42 / " followed by its Guid. Creation and deletion
		/// both send this same string as the order id.
		/// </summary>
		public static string GetSailPlayOrderNum(this IOrder order)
		{
			if (order is null)
			{
				throw new ArgumentNullException(nameof(order));
			}
			return $"{order.Number} / {order.Id}";
		}

		/// <summary>
		/// Creates a purchase tied to the given phone and calculation id. Unlike the parameterless
		/// overload, it does not require a closed order and does not forward the order to MTS.
		/// </summary>
		public static IOrder SendToSailPlay(this IOrder order, string calcId, string phone)
		{
			if (order is null)
			{
				throw new ArgumentNullException(nameof(order));
			}

			if (order.IsSendedToSailPlay())
			{
				return order;
			}

			try
			{
				var attrs = order.GetOrderAttributes();

				var responce = PluginContext.PurchaseClient.CreatePurchase(
				new Dictionary<CreatePurchaseParam, object>
				{
					{ CreatePurchaseParam.order_id, order.GetSailPlayOrderNum() },
					{ CreatePurchaseParam.is_used_points, 1 },
					{ CreatePurchaseParam.calculation_id, calcId },
					{ CreatePurchaseParam.attributes, attrs }
				},
				new KeyValuePair<UserIdParam, object>(UserIdParam.user_phone, phone));

				if (responce?.Data?.Status == ResponceStatus.ok)
				{
					order.AsSendedToSailPlay();
				}
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while creating order {OrderNum}:{OrderId} in SailPlay: {ErrorMessage}",
					order.Number,
					order.Id,
					e.Message);
			}
			return order;
		}

		public static IOrder SendToSailPlay(this IOrder order)
		{
			if (order is null)
			{
				return order;
			}

			if (order.CloseTime == null)
			{
				return order;
			}

			if (order.IsSendedToSailPlay())
			{
				return order;
			}

			try
			{
				var attrs = order.GetOrderAttributes();

				var checkinData = order.GetCheckinData();
				// With check-in data, the purchase is tied to the customer's phone and sends the
				// stored points count. Without it, no user id is sent and the points count is
				// zero.
				var responce = checkinData != null
					? PluginContext.PurchaseClient.CreatePurchase(
						new Dictionary<CreatePurchaseParam, object>
						{
						{ CreatePurchaseParam.order_id, order.GetSailPlayOrderNum() },
						{ CreatePurchaseParam.promocodes, new [] { order.GetPromocodeData() ?? string.Empty } },
						{ CreatePurchaseParam.points_vouchers_count, order.GetSailPlayPointsCount() },
						{ CreatePurchaseParam.cart, order.Items.GetCart(order)},
						{ CreatePurchaseParam.is_used_points, 1 },
						{ CreatePurchaseParam.attributes, attrs }
						},
						new KeyValuePair<UserIdParam, object>(UserIdParam.user_phone, checkinData.UserPhone))
					: PluginContext.PurchaseClient.CreatePurchase(
						new Dictionary<CreatePurchaseParam, object>
						{
						{ CreatePurchaseParam.order_id, order.GetSailPlayOrderNum() },
						{ CreatePurchaseParam.promocodes, new [] { order.GetPromocodeData() ?? string.Empty } },
						{ CreatePurchaseParam.points_vouchers_count, 0 },
						{ CreatePurchaseParam.cart, order.Items.GetCart(order)},
						{ CreatePurchaseParam.is_used_points, 1 },
						{ CreatePurchaseParam.attributes, attrs }
						});

				if (responce?.Data?.Status == ResponceStatus.ok)
				{
					order.AsSendedToSailPlay();
				}

				// Runs whatever SailPlay answered, with the same attributes. An exception in the
				// purchase call skips it, and an order already flagged as sent returns earlier and
				// never gets here.
				order.SendToMts(attrs)
					.SendToMtsCashback(attrs);
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while creating order {OrderNum}:{OrderId} in SailPlay: {ErrorMessage}",
					order.Number,
					order.Id,
					e.Message);
			}
			return order;
		}


		public static RestResponse<Clients.SailPlay.ResponceContent.DeletedPurchaseResponceContent> DeleteFromSailPlay(this IOrder order)
		{
			if (order is null)
			{
				throw new ArgumentNullException(nameof(order));
			}

			try
			{
				return PluginContext.PurchaseClient.DeletePurchase(order.GetSailPlayOrderNum());
			}
			catch (Exception e)
			{
				Log.Error(e, "An error occurred while deleting order {OrderNum}:{OrderId} from SailPlay: {ErrorMessage}",
					order.Number,
					order.Id,
					e.Message);

			}

			// Reached only after a logged exception, so null means the delete call threw.
			return null;
		}
	}
}
