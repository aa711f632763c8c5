/*
 * Watches delivery orders and sends each one to SailPlay once when it becomes Closed. At startup
 * it records the delivery ids of orders that are already closed. A change notification passes only
 * if the order is Closed and its id is not yet recorded. The id is then recorded, and the send
 * runs on a background task. Before an order is deleted, a Cofix delivery order is also deleted
 * from SailPlay. If that fails, the user sees a popup and an OperationCanceledException is
 * rethrown.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using RestSharp;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Clients.SailPlay.ResponceContent;
using Clients.SailPlay.Base;
using Clients.SailPlay.Enums;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Подписка на события заказа.
    /// </summary>
    public sealed class DeliveryOrderHandler : IDisposable
    {
        /// <summary>
        /// Holds the delivery ids already handled. It is shared between the notification filter and
        /// the close handler, and is what keeps an order from being sent twice.
        /// </summary>
        private readonly List<Guid> _closedOrderIds;
        private readonly IDisposable _subscription;

        internal DeliveryOrderHandler()
        {
            // The list is seeded with orders already closed when the handler is created, so
            // reopening the plugin does not resend them.
            _closedOrderIds = PluginContext.Operations.GetOrders(false, false)
                .Where(item => item is IDeliveryOrder)
                .Where(item => item.Status == OrderStatus.Closed)
                .Select(item => ((IDeliveryOrder)item).DeliveryId)
                .ToList();

            var disposable = new CompositeDisposable();
            disposable.Add(PluginContext.Notifications.DeliveryOrderChanged
                .Where(item => item.Entity.Status == OrderStatus.Closed)
                .Where(item => !_closedOrderIds.Contains(item.Entity.DeliveryId))
                .Subscribe(DeliveryOrderClosedHandle));

            disposable.Add(PluginContext.Notifications.BeforeDeleteOrder.Subscribe(OnBeforeDeleteOrder));

            _subscription = disposable;
        }

        private void OnBeforeDeleteOrder((IOrder, IUser, IViewManager viewManager) arg)
        {
            try
            {
                OnDeleteOrder(arg.Item1);
            }
            catch (OperationCanceledException)
            {
                // Only OperationCanceledException, raised by OnDeleteOrder, shows the popup and is
                // rethrown to the notification source. Any other exception is logged and
                // swallowed.
                arg.Item3.ShowErrorPopup(CultureHelper.GetCultureString("string_unable_to_access_sailplay_for_permanent_removal_please_try_again_later"));
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, "Cancel order operation failed.");
            }
        }

        private void OnDeleteOrder(IOrder order)
        {
            if (order is IDeliveryOrder deliveryOrder && deliveryOrder.IsCofixDelivery())
            {
                var result = order.DeleteFromSailPlay();

                if (result == null || result.Data == null)
                {
                    throw new OperationCanceledException();
                }

                // Success passes, and so does a failure whose message contains "Purchase not
                // found". A failure with a null Message makes the Contains check give null, and
                // null != true is true, so that case throws.
                if ((result.Data.Status != ResponceStatus.Success && result.Data.Message?.Contains("Purchase not found") != true))
                {
                    throw new OperationCanceledException();
                }
            }
        }

        private void DeliveryOrderClosedHandle(EntityChangedEventArgs<IDeliveryOrder> arg)
        {
            DeliveryOrderClosedHandle(arg.Entity);
        }

        private void DeliveryOrderClosedHandle(IDeliveryOrder order)
        {
            _closedOrderIds.Add(order.DeliveryId);

            Task.Run(() =>
            {
                try
                {
                    if (order is not null)
                    {
                        // If no calc id is found, the order is silently skipped. Because its id is
                        // already recorded, a later Closed event will not try again.
                        var calcId = PluginContext.DeliveryClient.GetDeliveryCalcId(order.DeliveryId);
                        if (calcId is not null)
                        {
                            SendToSailPlay(order, calcId);
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                }
            });
        }

        private void SendToSailPlay(IDeliveryOrder order, string calcId)
        {
            // Takes the client's main phone and strips the plus sign, so "+71234567890" becomes
            // "71234567890". If there is no client or no main phone, the value is null.
            var clientPhone = order?.Client?.Phones?.FirstOrDefault(item => item.IsMain)?.Value?.Replace("+", "");
            order.SendToSailPlay(calcId, clientPhone);
        }

        /// <summary>
        /// Освобождает ресурсы <see cref="DeliveryOrderHandler" />.
        /// </summary>
        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }
    }
}
