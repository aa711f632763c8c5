/*
 * Adds one unit of a product to the order, then shows a modal modifier picker for each of the
 * product's group modifiers. All of this shares one edit session, which is submitted once at the
 * end.
 */
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    public static class OrderSailPlayPreferenceProductExtensions
    {
        /// <summary>
        /// Добавляет в заказ товар по акции, запрашивая модификаторы каждой его группы.
        /// </summary>
        /// <param name="order">Заказ.</param>
        /// <param name="productId">Идентификатор товара.</param>
        /// <param name="operationService">Контекст доступа к методам Iiko.</param>
        /// <returns>Текущая версия заказа.</returns>
        public static IOrder AddSailPlayPreferenceProduct(this IOrder order, Guid productId, IOperationService operationService = null)
        {
            operationService ??= PluginContext.Operations;
            order = order.GetCurrentVersion();

            var product = operationService.GetProductById(productId);
            var editSession = operationService.CreateEditSession();
            var productItem = editSession.AddOrderProductItem(1, product, order);

            var currentView = PluginContext.ViewSession.CurrentView;
            // Dispatcher.Invoke blocks until each dialog closes, so the groups are offered one at
            // a time on the UI thread. If the product has no group modifiers, it is submitted
            // alone.
            foreach (var groupModifier in product.GroupModifiers)
            {
                currentView.Dispatcher.Invoke(() =>
                {
                    // The picker gets the same edit session and product item, so its choices are
                    // part of this submit; its errors are only logged.
                    var view = SelectModifierProductView.Generator(groupModifier, productItem, order, ex => Log.Error(ex, ex.Message), editSession, operationService);
                    view.Owner = currentView;
                    view.ShowDialog();
                });
            }

            editSession.SubmitChanges(operationService);
            Log.Information("Preference product {ProductName} added to order {OrderNum}:{OrderId}.", product.Name, order.Number, order.Id);

            // The order version held above predates the submit, so the refreshed version is
            // returned.
            return order.GetCurrentVersion();
        }
    }
}
