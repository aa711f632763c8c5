/*
 * Subscribes to the front-end's cafe session opening and closing notifications and writes their
 * results to the log. On opening, it runs a series of startup checks in a fixed order: plugin
 * credentials, the SailPlay bonus payment type, the SailPlay discount payment type, a list of all
 * payment types, and a request for MTS Premium location data. Each check has its own try block, so
 * a failure in one is logged and the next still runs. On closing, it only logs. Both subscriptions
 * live in one CompositeDisposable that Dispose releases.
 */
using Plugin.SailPlay.App.Extensions;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Linq;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий открытия\закрытия смен для кафе.
    /// </summary>
    public sealed class CafeSessionEventsHandler : IDisposable
    {
        private readonly CompositeDisposable _disposable;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public CafeSessionEventsHandler()
        {
            // Both subscriptions go into one CompositeDisposable so that a single Dispose call
            // detaches the handler from both notifications at once.
            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.CafeSessionClosing.Subscribe(OnCafeSessionClosing),
                PluginContext.Notifications.CafeSessionOpening.Subscribe(OnCafeSessionOpening),
            };
        }

        /// <summary>
        /// Освобождает ресурсы <see cref="CafeSessionEventsHandler" />.
        /// </summary>
        public void Dispose()
        {
            // The field is assigned in the constructor, so the null-conditional only matters if
            // construction threw before the assignment.
            _disposable?.Dispose();
        }

        #region CafeSessionOpening

        /// <summary>
        /// The printer and view manager in the tuple are not used. This wrapper exists so that an
        /// exception from the checks is logged here and does not escape the subscriber callback.
        /// </summary>
        private void OnCafeSessionOpening((IReceiptPrinter, IViewManager) obj)
        {
            try
            {
                OnCafeSessionOpening();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while processing the shift open event: {ErrorMessage}", e.Message);
            }
        }

        private void OnCafeSessionOpening()
        {
            Log.Information("Cafe Session Opening.");

            try
            {
                // A null Credentials is logged as an error, but the checks after it still run.
                if (PluginContext.Credentials is null)
                {
                    Log.Error("Failed to get plugin account by pincode.");
                }
                else
                {
                    Log.Information("Managed to get plugin account by pincode.");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to get plugin account by pincode.");
            }

            try
            {
                // A null result and a thrown exception are handled alike: both are logged as an
                // error, and the handler moves on to the discount check.
                if (PluginContext.Operations.GetSailPlayPaymentType() is null)
                {
                    Log.Error("Failed to get SailPlay bonus payment type.");
                }
                else
                {
                    Log.Information("Managed to get the SailPlay bonus payment type.");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to get SailPlay bonus payment type.");
            }

            try
            {
                if (PluginContext.Operations.GetSailPlayDiscountPaymentType() is null)
                {
                    Log.Error("Failed to get discount payment type SailPlay.");
                }
                else
                {
                    Log.Information("I managed to get the SailPlay discount payment type.");
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to get discount payment type SailPlay.");
            }

            try
            {
                // Each payment type is projected to four fields so the log shows only name and
                // flags. GetPaymentTypes runs here, but the Select is deferred until Serilog
                // captures the sequence on the next line, which is still inside this try.
                var paymentTypes = PluginContext.Operations.GetPaymentTypes().Select(item => new
                {
                    item.Name,
                    item.IsCombinable,
                    item.IsEnabled,
                    item.IsHidden
                });

                Log.Information("Payment types: {PaymentTypes}", paymentTypes);
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to get payment types.");
            }

            try
            {
                // A blank or whitespace LocationId skips the Premium request and only logs a
                // warning.
                var locationId = PluginContext.MtsConfig.LocationId;
                if (!string.IsNullOrWhiteSpace(locationId))
                {
                    // The returned value is discarded, so the call is made only for its effect.
                    // Any exception from it is caught below and logged with its own message.
                    _ = PluginContext.PremiumClient.GetLocationData(locationId);
                }
                else
                {
                    Log.Warning("No access to MTS Premium.");
                }
            }
            catch (Exception e)
            {

                Log.Error(e, e.Message);
            }
        }

        #endregion
        #region CafeSessionClosing

        /// <summary>
        /// The closing wrapper follows the same pattern as the opening one: the tuple is ignored,
        /// and any exception is logged instead of propagating.
        /// </summary>
        private void OnCafeSessionClosing((IReceiptPrinter printer, IViewManager viewManager) obj)
        {
            try
            {
                OnCafeSessionClosing();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while handling the shift close event: {ErrorMessage}", e.Message);
            }
        }

        private void OnCafeSessionClosing()
        {
            Log.Information("Cafe Session Closing.");
        }

        #endregion
    }
}
