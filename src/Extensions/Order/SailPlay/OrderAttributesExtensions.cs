using Clients.SailPlay.Models;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderAttributesExtensions
    {
        private const string NotDiscountValue = "true";

        /// <summary>
        /// Атрибуты покупки SailPlay: отметка, что скидка SailPlay в заказ не добавлена.
        /// </summary>
        public static PurchaseAttributes GetOrderAttributes(this IOrder order)
        {
            return new PurchaseAttributes
            {
                NotDiscount = order.SailPlayDiscountAdded() ? null : NotDiscountValue
            };
        }
    }
}
