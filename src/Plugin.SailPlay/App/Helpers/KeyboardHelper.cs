/*
 * Shows the host's on-screen keyboard while the plugin window is minimized, and restores the
 * window afterwards on every path.
 */
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Помощник для действий с подключенной клавиатурой.
    /// </summary>
    internal static class KeyboardHelper
    {
        /// <summary>
        /// Открыть клавиатуру.
        /// </summary>
        /// <param name="viewManager">Интерфейс.</param>
        /// <param name="window">Основное окно загрузки.</param>
        /// <param name="title"></param>
        /// <param name="initialText"></param>
        /// <param name="maxLength"></param>
        /// <returns></returns>
        public static string ShowKeyboard(IViewManager viewManager, Window window, string title, string initialText, int maxLength = 1000)
        {
            try
            {
                // Without a view manager the initial text comes back unchanged, yet the finally
                // block still maximizes the window.
                if (viewManager == null)
                {
                    return initialText;
                }

                // Window state changes go through the window's dispatcher, which makes them valid
                // from any calling thread.
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Minimized);
                // A null result from the keyboard falls back to the initial text.
                return viewManager.ShowKeyboard(title, initialText, false, maxLength, false) ?? initialText;
            }
            catch (Exception e)
            {
                // Any exception is logged and the initial text is returned.
                Log.Error(e, e.Message);
                return initialText;
            }
            finally
            {
                // The window is maximized at once and again 0.1 s later on a background task. The
                // delayed call repeats the restore without blocking the return.
                window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);

                Task.Run(() =>
                {
                    Thread.Sleep(TimeSpan.FromSeconds(0.1));
                    window.Dispatcher.Invoke(() => window.WindowState = WindowState.Maximized);
                });
            }
        }
    }
}
