/*
 * Turns the order's marketing-action calculation and stored points into external payment items in
 * one edit session, then records on the order whether a SailPlay discount was added. The session
 * is submitted on both paths, even when there is no calculation, so the ClearSailPlayPrefers step
 * still takes effect.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderSailPlayDiscountExtensions
    {
        /// <summary>
        /// Заменяет оплаты SailPlay в заказе скидкой из расчёта акций и списанием баллов.
        /// </summary>
        /// <param name="order">Заказ.</param>
        /// <param name="operationService">Контекст доступа к методам Iiko.</param>
        /// <returns>Заказ.</returns>
        public static IOrder AddSailPlayDiscount(this IOrder order, IOperationService operationService = null)
        {
            operationService ??= PluginContext.Operations;
            // Works on the latest version of the order, so the edits and reads below use its
            // current state.
            order = order.GetCurrentVersion();

            var editSession = operationService.CreateEditSession().ClearSailPlayPrefers(order);

            var calc = order.GetMarketingActionCalcData();
            if (calc == null)
            {
                // Submitted here too, so the ClearSailPlayPrefers step is applied before the added
                // flag is cleared.
                editSession.SubmitChanges(operationService);
                Log.Information("No calc data for order {OrderNum}:{OrderId}, SailPlay discount not added.", order.Number, order.Id);
                return order.ClearSailPlayDiscountAdded(operationService);
            }

            var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType();
            // Each payment item needs a positive amount and a configured payment type. For
            // example, a total discount of 150 with 0 points adds only the discount item.
            if (calc.TotalDiscount > decimal.Zero && discountPaymentType != null)
            {
                editSession.AddExternalPaymentItem(calc.TotalDiscount, true, discountPaymentType, order);
            }

            var pointsCount = order.GetSailPlayPointsCount();
            var paymentType = PluginContext.Operations.GetSailPlayPaymentType();
            if (pointsCount > 0 && paymentType != null)
            {
                editSession.AddExternalPaymentItem(pointsCount, true, paymentType, order);
            }

            editSession.SubmitChanges(operationService);
            Log.Information("SailPlay discount {Discount} and points {Points} added to order {OrderNum}:{OrderId}.", calc.TotalDiscount, pointsCount, order.Number, order.Id);

            return order.SetSailPlayDiscountAdded(operationService);
        }
    }
}
