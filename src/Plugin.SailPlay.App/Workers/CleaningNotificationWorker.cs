/*
 * Shows a cleaning reminder popup on a fixed period, using a thread-pool timer that Start creates
 * and Stop disposes, with one lock so the two calls cannot interleave. The first reminder fires
 * one interval after Start, then once per interval. Dispose only calls Stop, and a Start after
 * Stop builds a fresh timer.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Serilog;
using System;
using System.Threading;

namespace Plugin.SailPlay.App.Workers
{
    /// <summary>
    /// Показывает напоминание об уборке с заданным интервалом.
    /// </summary>
    public sealed class CleaningNotificationWorker : IDisposable
    {
        private readonly TimeSpan _interval;
        private readonly object _lock = new object();
        private Timer _timer;

        /// <summary>
        /// Конструктор.
        /// </summary>
        /// <param name="interval">Интервал напоминаний.</param>
        public CleaningNotificationWorker(TimeSpan interval)
        {
            _interval = interval;
        }

        /// <summary>
        /// Запускает напоминания.
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                // The ??= turns repeated Start calls into no-ops while a timer exists; because
                // dueTime equals period, a 30-minute interval first shows the reminder at 30
                // minutes, not immediately.
                _timer ??= new Timer(_ => ShowNotification(), null, _interval, _interval);
            }
        }

        /// <summary>
        /// Останавливает напоминания.
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                _timer?.Dispose();
                // Clearing the field is what lets a later Start create a new timer.
                _timer = null;
            }
        }

        /// <summary>
        /// Освобождает ресурсы <see cref="CleaningNotificationWorker" />.
        /// </summary>
        public void Dispose()
        {
            Stop();
        }

        private void ShowNotification()
        {
            // This runs on a timer thread, so any exception is caught and logged here rather than
            // left unhandled on that thread.
            try
            {
                PluginContext.ViewSession.ShowView(() => NotificationPopupView.Generator(CultureHelper.GetCultureString("string_cleaning_reminder")));
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while showing the cleaning notification: {ErrorMessage}", e.Message);
            }
        }
    }
}
