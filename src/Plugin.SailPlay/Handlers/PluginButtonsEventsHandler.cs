/*
 * Registers the plugin's buttons with the host: a loyalty-program button in the order editor,
 * plugins-menu entries for the SailPlay and plugin settings, and two optional configurators
 * switched on by flags in PluginContext.Config. Captions come from CultureHelper, so a
 * culture-change notification disposes everything and runs SetUp again, which registers the
 * buttons with captions in the new culture. The order-editor button clears earlier SailPlay
 * payments and opens the action selector.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views.Config;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Globalization;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий кнопок плагина.
    /// </summary>
    public sealed class PluginButtonsEventsHandler : IDisposable
    {
        /// <summary>
        /// Holds the culture subscription together with every button registration; SetUp replaces
        /// it on each call.
        /// </summary>
        private CompositeDisposable _disposable;

        public PluginButtonsEventsHandler()
        {
            SetUp();
        }

        public void Dispose()
        {
            _disposable?.Dispose();
        }

        /// <summary>
        /// Called when the UI culture changes; errors during the rebuild are logged and not
        /// rethrown.
        /// </summary>
        private void OnCurrentCultureChanged((CultureInfo OldValue, CultureInfo NewValue) obj)
        {
            try
            {
                // The old composite includes this culture subscription, so rebuilding does not
                // stack duplicate culture subscriptions.
                _disposable?.Dispose();
                SetUp();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        private void SetUp()
        {
            try
            {
                // Putting the culture subscription in the same composite lets a single Dispose
                // release it along with the buttons.
                _disposable = new CompositeDisposable
                {
                    PluginContext.Notifications.CurrentCultureChanged.Subscribe(OnCurrentCultureChanged),

                    // Кнопка в редакторе заказа для ручного переключения
                    PluginContext.Operations
                        .AddButtonToOrderEditScreen(
                            CultureHelper.GetCultureString("string_loyalty_program"),
                            OnOrderScreenButton),

                    // Кнопка настройки SailPlay
                    PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_sailplay_configuration"),
                        OpenSailPlayConfigurator),

                    // Кнопка настройки плагина
                    PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_sailplay_plugin_configuration"),
                        OpenPluginConfigurator)
                };

                // Кнопка настройки МТС Premium
                if (PluginContext.Config.EnabledMtsPremium)
                {
                    // The two optional buttons depend on config flags read at SetUp time, so a
                    // change to a flag takes effect at the next rebuild, for example after a
                    // culture change.
                    _disposable.Add(PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_mts_pass_configuration"),
                        OpenMtsPremiumConfigurator));
                }

                // Кнопка настройки МТС Cashback
                if (PluginContext.Config.EnabledMtsCashback)
                {
                    _disposable.Add(PluginContext.Operations.AddButtonToPluginsMenu(
                        CultureHelper.GetCultureString("string_mts_cashback_configuration"),
                        OpenMtsCashbackConfigurator));
                }
            }
            catch (Exception ex)
            {
                // Журналируем ошибку
                Log.Error(ex, ex.Message);
            }
        }

        private void OpenPluginConfigurator((IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg)
        {
            try
            {
                // The plugin's view session is closed in finally whether showing the view
                // succeeded or threw; the three other configurator handlers follow the same
                // pattern.
                PluginContext.ViewSession.ShowView(() => PluginConfiguratorView.Generator(arg.ViewManager));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        private void OpenSailPlayConfigurator((IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => SailPlayConfiguratorView.Generator(arg.ViewManager));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        private void OpenMtsCashbackConfigurator((IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => MtsCashbackConfiguratorView.Generator(arg.ViewManager));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        private void OpenMtsPremiumConfigurator((IViewManager ViewManager, IReceiptPrinter ReceiptPrinter) arg)
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => MtsPremiumConfiguratorView.Generator(arg.ViewManager));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        private void OnOrderScreenButton((IOrder Order, IOperationService OperationService, IViewManager ViewManager) arg)
        {
            try
            {
                // В доставке данный функционал скрываем
                if (arg.Order is IDeliveryOrder)
                {
                    // The button does nothing for delivery orders.
                    return;
                }

                try
                {
                    // Old SailPlay payments are removed first, and the changes are submitted
                    // through PluginContext.Operations instead of the service passed with the
                    // click.
                    arg.OperationService.CreateEditSession()
                        .ClearSailPlayPrefers(arg.Order)
                        .SubmitChanges(PluginContext.Operations);
                }
                catch (InvalidOperationException) { }
                catch (Exception ex)
                {
                    // Only InvalidOperationException is ignored silently; other failures are
                    // logged at Information level.
                    Log.Information(ex, ex.Message);
                }
                finally
                {
                    // The action selector opens from finally, so it is shown even when clearing
                    // the payments fails.
                    PluginContext.ViewSession.ShowView(() =>
                        ActionSelectorView.Generator(arg.Order.Id, arg.ViewManager, ex =>
                        {
                            /* Не используется */
                        }, arg.OperationService));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while processing a button click on the order editor screen: {ErrorMessage}", ex.Message);
            }
            finally
            {
                // The outer finally closes the view session after the selector call, and also
                // after the early return for a delivery order.
                PluginContext.ViewSession.Close();
            }
        }
    }
}
