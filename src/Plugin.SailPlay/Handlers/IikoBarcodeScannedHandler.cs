/*
 * Subscribes to barcode scans in the order editor and hands each scan to BarcodeScannedHelper,
 * unless a plugin window is already open. The subscription lasts until Dispose is called on the
 * handler.
 */
using Plugin.SailPlay.App.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий сканирования Iiko штрих-кода.
    /// </summary>
    public sealed class IikoBarcodeScannedHandler : IDisposable
    {
        private readonly IDisposable _subscription;

        internal IikoBarcodeScannedHandler()
        {
            _subscription = new CompositeDisposable
            {
                PluginContext.Notifications.OrderEditBarcodeScanned.Subscribe(OnOrderEditBarcodeScanned)
            };
        }

        public void Dispose()
        {
            _subscription.Dispose();
            GC.SuppressFinalize(this);
        }

        private bool OnOrderEditBarcodeScanned((string Barcode, IOrder Order, IOperationService OperationService, IViewManager ViewManager) arg)
        {
            try
            {
                // Пропускаем проверку штриход-кода, если текущее окно плагина активно.
                if (PluginContext.ViewSession.CurrentView != null)
                {
                    // A plugin view is open, so the scan is reported back as true without any
                    // processing here.
                    return true;
                }

                Log.Information("Barcode iiko scanned: {Barcode}", arg.Barcode);

                // The helper's result becomes the handler's return value.
                return BarcodeScannedHelper.OnBarcodeScanned(arg.Barcode, arg.Order, arg.OperationService, arg.ViewManager);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Barcode scanned operation failed.");

                // Exceptions are logged and turned into false, so they do not reach the
                // notification source.
                return false;
            }
        }
    }
}
