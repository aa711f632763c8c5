/*
 * Starts and stops a CleaningNotificationWorker, built with a four-hour TimeSpan, in step with
 * cafe sessions. Session opening starts the worker, and session closing stops it. The constructor
 * also starts it right away if a session is already open, because that session's opening
 * notification came before this handler subscribed. Dispose releases the worker and then the
 * subscriptions.
 */
using Plugin.SailPlay.App.Workers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reactive.Disposables;

namespace Plugin.SailPlay.App.Handlers
{
    /// <summary>
    /// Обработчик событий открытия\закрытия смен для уведомлений об уборке.
    /// </summary>
    public sealed class CleaningEventsHandler : IDisposable
    {
        private readonly CompositeDisposable _disposable;
        private readonly CleaningNotificationWorker _worker;

        /// <summary>
        /// Конструктор.
        /// </summary>
        public CleaningEventsHandler()
        {
            // The worker is created once and reused, so every session opening calls Start and
            // every closing calls Stop on this same instance.
            _worker = new CleaningNotificationWorker(TimeSpan.FromHours(4));

            _disposable = new CompositeDisposable
            {
                PluginContext.Notifications.CafeSessionClosing.Subscribe(DisableCleaningNotifications),
                PluginContext.Notifications.CafeSessionOpening.Subscribe(EnableCleaningNotifications)
            };

            // This check covers a plugin that loads mid-shift, when no opening event will arrive
            // for the session that is already open.
            if (!PluginContext.Operations.IsAllCafeSessionsClosed())
            {
                EnableCleaningNotifications();
            }
        }

        /// <summary>
        /// Освобождает ресурсы <see cref="CleaningEventsHandler" />.
        /// </summary>
        public void Dispose()
        {
            _worker?.Dispose();
            _disposable?.Dispose();
        }

        #region EnableCleaningNotifications

        /// <summary>
        /// The tuple payload is ignored. The extra catch covers anything the inner method lets
        /// escape, so nothing is thrown back into the notification stream.
        /// </summary>
        private void EnableCleaningNotifications((IReceiptPrinter, IViewManager) obj)
        {
            try
            {
                EnableCleaningNotifications();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while enabling cleaning notifications: {ErrorMessage}", e.Message);
            }
        }

        private void EnableCleaningNotifications()
        {
            try
            {
                _worker?.Start();
                Log.Information("Cleaning notifications started.");
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while processing the shift open event: {ErrorMessage}", e.Message);
            }
        }

        #endregion
        #region DisableCleaningNotifications

        private void DisableCleaningNotifications((IReceiptPrinter, IViewManager) obj)
        {
            try
            {
                DisableCleaningNotifications();
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while handling the shift close event: {ErrorMessage}", e.Message);
            }
        }

        private void DisableCleaningNotifications()
        {
            _worker?.Stop();
            Log.Information("Cleaning notifications stopped.");
        }

        #endregion
    }
}
