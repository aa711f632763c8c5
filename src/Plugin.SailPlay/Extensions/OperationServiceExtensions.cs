/*
 * Extensions over the iiko operation service find the plugin's two payment types among the host's
 * payment types, detach the order's first customer, and show error, info or warning pop-ups with
 * the sender "SailPlay". The payment-type lookups are used when the plugin's payments are cleared
 * from an order. Each lookup tries two strategies in turn and returns null when neither matches.
 * The message helpers catch any failure and log it instead of throwing.
 */
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Serilog;
using System;
using System.Linq;

namespace Plugin.SailPlay.App.Extensions
{
    /// <summary>
    /// Методы расширения для Iiko.
    /// </summary>
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Получить тип оплаты плагина.
        /// </summary>
        /// <returns></returns>
        public static IPaymentType GetSailPlayPaymentType(this IOperationService operationService)
        {
            if (operationService is null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // The regular payment type is looked up by name first, case-insensitively, so a type
            // named "sailplay" also matches; the system key is only the fallback.
            var paymentType = operationService.GetPaymentTypes().FirstOrDefault(i => i.Name.Equals("SailPlay", StringComparison.OrdinalIgnoreCase));
            if (paymentType is null)
            {
                // SingleOrDefault throws InvalidOperationException if more than one type carries
                // the system key, and returns null if none does.
                paymentType = operationService.GetPaymentTypes().SingleOrDefault(item => PluginContext.Operations.GetPaymentSystemKey(item) == Consts.SailPlaySystemKey);
            }

            return paymentType;
        }

        /// <summary>
        /// Получить тип оплаты для скидки плагина.
        /// </summary>
        /// <returns></returns>
        public static IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService)
        {
            if (operationService is null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // Unlike the regular type, the discount type is matched by system key first and by
            // name only when no key matches; FirstOrDefault takes the first of several key
            // matches.
            var paymentType = operationService.GetPaymentTypes().FirstOrDefault(item => PluginContext.Operations.GetPaymentSystemKey(item) == Consts.SailPlayDiscountSystemKey);
            if (paymentType is null)
            {
                // Three fixed names are accepted, each compared case-insensitively.
                paymentType = operationService.GetPaymentTypes().FirstOrDefault(i =>
                    i.Name.Equals("SailPlayDiscount", StringComparison.OrdinalIgnoreCase)
                    || i.Name.Equals("Скидка Norvimex Club", StringComparison.OrdinalIgnoreCase)
                    || i.Name.Equals("Discount Norvimex Club", StringComparison.OrdinalIgnoreCase));
            }

            return paymentType;
        }

        public static void RemoveOrderClient(this IOperationService operationService, IOrder order)
        {
            // Only the first customer id is used. An empty list gives Guid.Empty and a null list
            // gives null, and both are skipped below.
            var guid = order.CustomerIds?.AsEnumerable().FirstOrDefault();

            if (guid.HasValue && guid != Guid.Empty)
            {
                // A customer id unknown to the host database returns null here, which is logged
                // instead of failing.
                var client = operationService.TryGetClientById(guid.Value);
                if (client is null)
                {
                    // Этот случай возможен, когда в заказе сидит клиент, которого нет в базе iiko.
                    Log.Information("The guest added to the order was not found in the iiko database.");
                }
                else
                {
                    // The removal runs with the plugin's credentials from PluginContext.
                    operationService.RemoveOrderClient(PluginContext.Credentials, order, client);
                }
            }
        }

        /// <summary>
        /// Отображает ошибку на экране.
        /// </summary>
        /// <param name="operationService">Цель расширения.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="timeout">Время отображения.</param>
        public static void AddErrorMessage(this IOperationService operationService, string message, TimeSpan? timeout = default)
        {
            try
            {
                // Errors stay on screen 8 seconds by default, against 4 seconds for warnings and 2
                // for notifications.
                timeout = timeout ?? TimeSpan.FromSeconds(8D);
                // A null service or a blank message returns silently, without logging.
                if (operationService is null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                // The sender "SailPlay" and the timeout go to the host's three-argument call, and
                // the shown message is also logged at Information level.
                operationService.AddErrorMessage(message, "SailPlay", timeout);

                Log.Information("Notification [ERROR] {Sender} {Timeout}: {Message}", "SailPlay", timeout, message);
            }
            catch (Exception ex)
            {
                // Any failure while showing the message is only logged, so a display failure never
                // reaches the caller.
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        /// <summary>
        /// Отображает информационное сообщение.
        /// </summary>
        /// <param name="operationService">Цель расширения.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="timeout">Время отображения.</param>
        public static void AddNotificationMessage(this IOperationService operationService, string message, TimeSpan? timeout = default)
        {
            try
            {
                // Same flow as AddErrorMessage, with a 2-second default.
                timeout = timeout ?? TimeSpan.FromSeconds(2D);
                if (operationService is null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddNotificationMessage(message, "SailPlay", timeout);

                Log.Information("Notification [INFO] {Sender} {Timeout}: {Message}", "SailPlay", timeout, message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        /// <summary>
        /// Отображает предупреждающее сообщение.
        /// </summary>
        /// <param name="operationService">Цель расширения.</param>
        /// <param name="message">Сообщение.</param>
        /// <param name="timeout">Время отображения.</param>
        public static void AddWarningMessage(this IOperationService operationService, string message, TimeSpan? timeout = default)
        {
            try
            {
                // Same flow as AddErrorMessage, with a 4-second default.
                timeout = timeout ?? TimeSpan.FromSeconds(4D);
                if (operationService is null)
                {
                    return;
                }

                if (string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddWarningMessage(message, "SailPlay", timeout);

                Log.Information("Notification [WARN] {Sender} {Timeout}: {Message}", "SailPlay", timeout, message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }
    }
}
