/*
 * Watches order notifications. When an updated order reaches Closed, it is sent to SailPlay on a
 * background task. When an order is storned, it is deleted from SailPlay. Delivery orders are
 * skipped in both cases. An error on the first order stream tears down all subscriptions and
 * builds them again.
 */
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Resto.Front.Api;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Serilog;
using System;
using System.Reactive;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий заказов.
    /// </summary>
    public sealed class OrderEventsHandler : IDisposable
    {
        /// <summary>
        /// Replaced by each SetUp call, so it holds the current set of subscriptions.
        /// </summary>
        private CompositeDisposable _disposable;

        public OrderEventsHandler()
        {
            SetUp();
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }

        private void SetUp()
        {
            // This first subscription does nothing with the orders; its only effect is to route
            // stream errors to OnOrderChangedError.
            _disposable = new CompositeDisposable
            {
                // Инициализация при переключении заказа
                PluginContext.Notifications.OrderChanged
                    .Select(e => e.Entity) // Получение заказа
                    .Subscribe(
                        order => { },
                        OnOrderChangedError),

                // >>>>> Заказ перешёл в состояние закрыт
                PluginContext.Notifications.OrderChanged
                    .Where(e => e.EventType == EntityEventType.Updated) // Смотрим только на обновление заказа
                    .Where(e => e.Entity.Status == OrderStatus.Closed) // Фильтрация только на закрытые заказы
                    .Subscribe(PayAndCloseOrder),

                // >>>>> Заказ перешёл в состояние отменён / удалён
                PluginContext.Notifications.OrderStorned.Subscribe(DeleteOrderFromSailPlay)
            };


        }

        private void PayAndCloseOrder(EntityChangedEventArgs<IOrder> args)
        {
            // Sending runs on a thread-pool task, so the notification is not held up, and its
            // failures are only logged.
            Task.Run(() =>
            {
                try
                {
                    if (args.Entity is not IDeliveryOrder)
                    {
                        args.Entity.SendToSailPlay();
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Event {EventName} failed with error: {ErrorMessage}", nameof(PayAndCloseOrder), ex.Message);
                }
            });
        }

        /// <summary>
        /// Storning is handled synchronously on the notification callback, unlike the closing path,
        /// and any failure is logged.
        /// </summary>
        private void DeleteOrderFromSailPlay((IOrder Order, Guid UserId, IUser User) arg)
        {
            try
            {
                // Если доставка - пропускаем.
                if (arg.Order is IDeliveryOrder)
                {
                    return;
                }

                DeleteOrderFromSailPlay(arg.Order);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Event {EventName} failed with error: {ErrorMessage}", nameof(DeleteOrderFromSailPlay), ex.Message);
            }
        }

        private void DeleteOrderFromSailPlay(IOrder order)
        {
            order.DeleteFromSailPlay();
        }

        /// <summary>
        /// Disposing the composite also drops the subscription that raised the error; SetUp then
        /// subscribes all three streams again.
        /// </summary>
        private void OnOrderChangedError(Exception exception)
        {
            Log.Error(exception, exception?.Message);

            _disposable?.Dispose();
            SetUp();
        }
    }
}
