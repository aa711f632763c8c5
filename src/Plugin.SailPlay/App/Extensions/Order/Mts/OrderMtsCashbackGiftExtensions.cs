/*
 * Stores the product id of an MTS Cashback gift on an order under the "CashbackGiftData" key and
 * checks whether that product is among the order's live items. CashbackGiftAdded reads the stored
 * id and passes it to CheckProductAdded, which scans only the non-deleted items.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using System;
using System.Linq;

namespace Plugin.SailPlay.App.Extensions.Order.Mts
{
	public static class OrderMtsCashbackGiftExtensions
	{
		private const string CashbackGiftKey = "CashbackGiftData";

		public static IOrder SetCashbackGiftId(this IOrder order, Guid? productId, IOperationService operationService = null)
		{
			return order.TrySetExternalData(CashbackGiftKey, productId, operationService);
		}

		public static Guid? GetCashbackGiftId(this IOrder order)
		{
			return order.GetExternalData<Guid?>(CashbackGiftKey);
		}

		public static bool CashbackGiftAdded(this IOrder order)
		{
			var cashbackGiftId = order.GetCashbackGiftId();
			return order.CheckProductAdded(cashbackGiftId);
		}

		/// <summary>
		/// A null id returns false without scanning. Product items, compound items (primary or
		/// optional secondary component) and service items are matched by id, and any other item
		/// type never matches.
		/// </summary>
		public static bool CheckProductAdded(this IOrder order, Guid? productId)
		{
			if (productId == null)
			{
				return false;
			}

			return order.Items.Where(item => !item.Deleted)
				.Any(item =>
				{
					if (item is IOrderProductItem productItem)
					{
						return productItem.Product.Id == productId.Value;
					}

					if (item is IOrderCompoundItem compoundItem)
					{
						if (compoundItem.PrimaryComponent.Product.Id == productId.Value)
						{
							return true;
						}

						if (compoundItem.SecondaryComponent?.Product.Id == productId.Value)
						{
							return true;
						}

						return false;
					}

					if (!(item is IOrderServiceItem serviceItem))
					{
						return false;
					}

					return serviceItem.Service.Id == productId.Value;
				});
		}
	}
}
