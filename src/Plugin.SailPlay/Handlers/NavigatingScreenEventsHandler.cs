/*
 * Reacts to two host screen events. Before the payment screen opens, it starts a SailPlay check-in
 * from the order's stored phone, offers a recalculation retry and adds the SailPlay discount. When
 * the order editor opens, it strips earlier SailPlay payments and shows either the guest view or
 * the action selector. On any other screen it closes the open plugin view. Both subscriptions live
 * in one composite that Dispose releases.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий UI экранов.
    /// </summary>
    public sealed class NavigatingScreenEventsHandler : IDisposable
    {
        private readonly CompositeDisposable _disposable;

        public NavigatingScreenEventsHandler()
        {
            _disposable = new CompositeDisposable
            {
                // Переход на экран оплаты
                PluginContext.Notifications.NavigatingToPaymentScreen.Subscribe(OnNavigatingToPaymentScreen),

                // Смена экрана.
                PluginContext.Notifications.ScreenChanged.Subscribe(OnScreenChanged)
            };
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// Outer wrapper: OperationCanceledException propagates to the notification source, other
        /// errors are logged, and the plugin's view session is closed in finally on every path.
        /// </summary>
        private void OnNavigatingToPaymentScreen((IOrder Order, IPointOfSale PosConfig, IOperationService OperationService, IViewManager ViewManager, INavigatingToPaymentScreenOperationContext Payload) arg)
        {
            try
            {
                OnNavigatingToPaymentScreen(arg.Order, arg.OperationService, arg.ViewManager);
            }
            catch (OperationCanceledException)
            {
                // Пропускаем, отмена была намерянной
                throw;
            }
            catch(Exception ex)
            {
                Log.Error(ex, "An error occurred while executing the transition to payment screen script: {ErrorMessage}", ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        private void OnNavigatingToPaymentScreen(IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            try
            {
                // Отрицательные заказы пропускаем
                if (order.ResultSum <= decimal.Zero)
                {
                    // Orders whose ResultSum is zero or negative, and delivery orders just below,
                    // get no SailPlay processing.
                    return;
                }

                // Доставку пропускаем
                if (order is IDeliveryOrder)
                {
                    return;
                }

                Log.Information("Proceed to the payment screen.");

                try
                {
                    try
                    {
                        // Запуск чекина
                        var phone = order.GetCheckinData()?.UserPhone;
                        // Check-in runs only when the order carries check-in data with a non-blank
                        // phone. Its failure is caught on its own, so the retry and discount steps
                        // still run.
                        if (!string.IsNullOrWhiteSpace(phone))
                        {
                            PluginContext.UserClient.CheckinStart(phone);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Ошибка чекина (не критично)
                        Log.Error(ex, ex.Message);
                    }

                    // Показать повтор расчёта при ошибке
                    viewManager.ShowRetryCalcIfError(operationService, order);

                    // Добавляем скидку SailPlay
                    order.AddSailPlayDiscount(operationService);
                }
                catch (InvalidOperationException ex)
                {
                    // InvalidOperationException from the retry or discount step is logged at
                    // Information level and other exceptions are logged as errors; neither reaches
                    // the caller.
                    Log.Information(ex.Message);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
            }
            catch (OperationCanceledException)
            {
                // Пропускаем, отмена была намерянной
                throw;
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        private void OnScreenChanged(IScreen screen)
        {
            // The work runs on a thread-pool task, so the screen-change notification returns at
            // once, and exceptions are caught and logged inside the task.
            Task.Run(() =>
            {
                try
                {
                    if (screen is IOrderEditScreen orderEditScreen)
                    {
                        // Editing goes through TryEditCurrentOrder, whose callback receives the
                        // order, operation service and view manager used below.
                        PluginContext.Operations.TryEditCurrentOrder(args =>
                        {
                            // Если заказ уже отправлен в SailPlay - снимаем отметку и окно не показываем
                            if (args.Order.IsSendedToSailPlay())
                            {
                                // An order already marked as sent only has the mark cleared, and
                                // no view is shown on this visit.
                                args.Order.AsUnsendedToSailPlay(args.OperationService);
                                return;
                            }

                            // Очищаем данные SailPlay в заказе.
                            try
                            {
                                // Removing the old SailPlay payments is best effort:
                                // InvalidOperationException is ignored, other errors are logged,
                                // and the view is shown either way.
                                ClearOrder(args);
                            }
                            catch (InvalidOperationException) { }
                            catch (Exception ex)
                            {
                                Log.Error(ex, ex.Message);
                            }

                            // Check-in data on the screen's order means a check-in is in progress,
                            // so the guest-info view continues it; otherwise the action selector
                            // is shown.
                            if (orderEditScreen.Order.GetCheckinData() != null)
                            {
                                // Продолжить текущий чекин

                                PluginContext.ViewSession.ShowView(() =>
                                    OrderGuestInfoView.Generator(orderEditScreen.Order.Id, args.ViewManager, ex =>
                                    {
                                        /* Не используется */
                                    }, args.OperationService)
                                );
                            }
                            else
                            {
                                // Показать окно выбора
                                PluginContext.ViewSession.ShowView(() =>
                                    ActionSelectorView.Generator(orderEditScreen.Order.Id, args.ViewManager, ex =>
                                    {
                                        /* Не используется */
                                    }, args.OperationService)
                                );
                            }

                        });
                    }
                    else
                    {
                        // Закрываем, если незакрыто окно первого меню
                        var currentView = PluginContext.ViewSession.CurrentView;
                        // The view belongs to the WPF UI thread, so closing it from this task goes
                        // through its Dispatcher.
                        currentView?.Dispatcher.Invoke(currentView.Close);
                    }
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An error occurred while going to the order screen: {ErrorMessage}", ex.Message);
                }
            });
        }

        private void ClearOrder((IOrder Order, IOperationService OperationService, IViewManager ViewManager) arg)
        {
            // ClearSailPlayPrefers deletes the order's external payments of the plugin's payment
            // or discount type, and SubmitChanges logs a constraint violation and returns null
            // instead of throwing.
            var session = arg.OperationService.CreateEditSession();

            session.ClearSailPlayPrefers(arg.Order)
                .SubmitChanges(arg.OperationService);
        }
    }
}
