using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Serilog;
using System;
using System.Linq;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// Методы расширения для сессии редактирования, и её хелперов.
    /// </summary>
    public static class EditSessionExtensions
    {
        /// <summary>
        /// Применить изменения, сохраняя заказ.
        /// </summary>
        /// <param name="editSession">Цель расширения.</param>
        /// <param name="operationService">Контекст доступа к методам Iiko.</param>
        /// <returns></returns>
        public static ISubmittedEntities SubmitChanges(this IEditSession editSession, IOperationService operationService = null)
        {
            // Only ConstraintViolationException is caught; it is logged and null is returned, so a
            // null result means nothing was saved. Any other exception reaches the caller.
            try
            {
                // Falls back to the global PluginContext.Operations when no service is passed.
                return (operationService ?? PluginContext.Operations).SubmitChanges(PluginContext.Credentials, editSession);
            }
            catch (ConstraintViolationException ex)
            {
                Log.Error("Failed to apply changes from session: {ErrorMessage}", ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Очищаем данные SailPlay предыдущих читеков с текущего заказа.
        /// </summary>
        /// <param name="order">Цель расширения.</param>
        /// <returns></returns>
        public static IEditSession ClearSailPlayPrefers(this IEditSession editSession, IOrder order)
        {
            // Either id is null when its payment type is not found. A null id never equals an
            // item's type id, so that side then matches nothing.
            var discountPaymentType = PluginContext.Operations.GetSailPlayDiscountPaymentType()?.Id;
            var paymentType = PluginContext.Operations.GetSailPlayPaymentType()?.Id;

            // ToList takes a snapshot of the payments before any deletions are queued in the
            // session.
            order.Payments.ToList().ForEach(item =>
            {
                // Only external payments of the two plugin types are removed. All other payments
                // stay on the order.
                if (item.IsExternal && (discountPaymentType == item.Type.Id || paymentType == item.Type.Id))
                {
                    editSession.DeleteExternalPaymentItem(item, order);
                }
            });

            // Returns the same session so it can chain into SubmitChanges. Nothing is saved until
            // that call.
            return editSession;
        }
    }
}
