/*
 * Sends an SMS confirmation code to a phone through the SailPlay sender client, keeps the code the
 * service returns and compares what the cashier types against it. After each successful send, a
 * BackgroundWorker counts down 30 seconds and reports each second to the callback given at
 * construction. While the countdown runs, a new send is refused. The countdown handler is attached
 * per send and detached when the countdown ends, so repeated sends do not run it twice. Dispose
 * releases the worker.
 */
using Clients.SailPlay.Enums;
using System;
using System.ComponentModel;
using System.Threading;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Помощник для работы с SMS-кодом.
    /// </summary>
    internal sealed class SailPlaySmsHelper : IDisposable
    {
        /// <summary>
        /// Обратный вызов для обратного счетчика секунд.
        /// </summary>
        private readonly Action<int> _timerAction;

        /// <summary>
        /// Выполнить события в фоне.
        /// </summary>
        private readonly BackgroundWorker _countdownBackgroundWorker;

        /// <summary>
        /// Проверочный СМС-код.
        /// </summary>
        private string _code;

        /// <summary>
        /// Секунд до повторной отправки.
        /// </summary>
        private int _secondsBeforeSending;

        /// <summary>
        /// Создать экземпляр образца <seealso cref="SailPlaySmsHelper"/>.
        /// </summary>
        /// <param name="timerAction">Обратный вызов для обратного счетчика секунд.</param>
        public SailPlaySmsHelper(Action<int> timerAction)
        {
            _timerAction = timerAction;
            _countdownBackgroundWorker = new BackgroundWorker();
            // Starting with an empty code makes SmsCodeCheck return false until a send succeeds.
            _code = string.Empty;
        }

        /// <summary>
        /// Отсчитать обратный отсчет секунд.
        /// </summary>
        /// <param name="sender">Источник события.</param>
        /// <param name="e">Аргументы события.</param>
        private void CountdownAction(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Each countdown restarts at 30 seconds.
                _secondsBeforeSending = 30;
                // The callback receives 30, 29 … 1, one value per second. It runs on the worker's
                // background thread, not the UI thread.
                while (_secondsBeforeSending > 0 || e.Cancel)
                {
                    _timerAction?.Invoke(_secondsBeforeSending);
                    Thread.Sleep(TimeSpan.FromSeconds(1));
                    _secondsBeforeSending -= 1;
                }
            }
            catch (Exception e1)
            {
                Log.Error(e1, e1.Message);
            }
            finally
            {
                try
                {
                    // After the loop, or after an error in it, the callback gets 0, the int
                    // default, marking the end of the countdown.
                    _timerAction?.Invoke(default);
                }
                catch (Exception e2)
                {
                    Log.Error(e2, e2.Message);
                }
            
                // Автоотписка после события.
                if (_countdownBackgroundWorker != null)
                {
                    // Detaching here lets the next successful send attach the handler again
                    // without it running twice.
                    _countdownBackgroundWorker.DoWork -= CountdownAction;
                }
            }
        }

        /// <summary>
        /// Отправить и получить смс-код.
        /// </summary>
        /// <param name="phone">Номер телефона.</param>
        public void SendAndGetSmsCode(string phone)
        {
            try
            {
                // A running countdown means the last code went out less than about 30 seconds ago,
                // so the send is refused with a message.
                if (_countdownBackgroundWorker?.IsBusy ?? false)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_is_not_available_for_sending_at_moment"));
                    return;
                }
            
                var codeResponseWrapper = PluginContext.SenderClient.SendSmsCode(phone);
                // Only a non-null body with Ok status counts as sent; anything else shows the
                // not-sent message.
                if (codeResponseWrapper.Data is not null and { Status: ResponceStatus.Ok })
                {
                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_sms_code_sent"));

                    // The code kept for comparison is the one the service returned, and it
                    // replaces any earlier code. Checking it later needs no further request.
                    _code = codeResponseWrapper.Data.SmsCode;

                    // The handler is attached just before the worker starts, and CountdownAction
                    // detaches it when done.
                    _countdownBackgroundWorker.DoWork += CountdownAction;
                    _countdownBackgroundWorker.RunWorkerAsync();
                }
                else
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from starting the worker, is logged and shown as
                // the not-sent message.
                Log.Error(e, e.Message);
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
            }
        }
        
        /// <summary>
        /// Проверить смс-код.
        /// </summary>
        /// <param name="code">Код.</param>
        /// <returns>Результат проверки.</returns>
        public bool SmsCodeCheck(string code)
        {
            try
            {
                // Before any successful send nothing can match, so the check fails with no
                // message.
                if (string.IsNullOrWhiteSpace(_code))
                {
                    return false;
                }
            
                // Only four-character input is compared. Other lengths and null return false
                // without a message; "12345", for example, gives false.
                if (code?.Length == 4)
                {
                    // The comparison is exact and case-sensitive: a match shows a confirmation, a
                    // mismatch an error. The stored code is kept, so a correct retry still
                    // succeeds.
                    if (code == _code)
                    {
                        PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_code_confirmed"));
                        return true;
                    }

                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_sms_code"));
                    return false;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }

            return false;
        }

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        public void Dispose()
        {
            // Disposing does not reset the stored code or the seconds counter.
            _countdownBackgroundWorker?.Dispose();
        }
    }
}
