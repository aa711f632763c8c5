using System;
using System.Windows.Input;
using Clients.SailPlay.Base;
using Clients.SailPlay.ResponceContent;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Базовая модель окна, где телефон гостя подтверждается SMS-кодом и вводится номер карты
    /// (регистрация гостя, регистрация новой карты).
    /// </summary>
    internal abstract class SmsConfirmationModel : BaseModel
    {
        /// <summary>
        /// Идентификатор заказа (нет, если окно открыто вне заказа).
        /// </summary>
        internal readonly Guid? _orderId;

        /// <summary>
        /// Обработчик ошибок вызвавшей стороны.
        /// </summary>
        protected readonly Action<Exception> _onError;

        /// <summary>
        /// Сервис операций iikoFront.
        /// </summary>
        protected readonly IOperationService _operationService;

        private readonly SailPlaySmsHelper _smsHelper;
        private string _phone = string.Empty;
        private string _code = string.Empty;
        private string _cardNumber = string.Empty;
        private int _numberSecondsBeforeSending;
        private string _resendButtonText;

        /// <summary>
        /// Телефон, на который отправлен последний SMS-код.
        /// </summary>
        private string _smsPhone;

        /// <summary>
        /// Телефон, подтверждённый SMS-кодом.
        /// </summary>
        private string _confirmedPhone;

        /// <summary>
        /// Менеджер окон iikoFront (клавиатура).
        /// </summary>
        public IViewManager ViewManager { get; }

        /// <summary>
        /// Телефон гостя (без «+», с 7 вместо начальной 8).
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                var newValue = (value ?? string.Empty).Replace("+", "");

                if (newValue.Length > 0 && newValue[0] == '8')
                {
                    newValue = "7" + newValue.Substring(1);
                }

                if (newValue.Length > 11 && newValue.StartsWith("79"))
                {
                    newValue = newValue.Substring(0, 11);
                }

                if (_phone != newValue)
                {
                    _phone = newValue;
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        /// <summary>
        /// Введённый SMS-код; проверяется, как только набраны все его цифры.
        /// </summary>
        public string Code
        {
            get => _code;
            set
            {
                if (_code != value)
                {
                    _code = value ?? string.Empty;
                    _confirmedPhone = _smsPhone == Phone && (_smsHelper?.SmsCodeCheck(_code) ?? false) ? Phone : null;
                    OnPropertyChanged(nameof(Code));
                }
            }
        }

        /// <summary>
        /// Номер карты.
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                if (_cardNumber != value)
                {
                    _cardNumber = value ?? string.Empty;
                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }

        /// <summary>
        /// Секунд до возможности повторной отправки SMS-кода.
        /// </summary>
        public int NumberSecondsBeforeSending
        {
            get => _numberSecondsBeforeSending;
            set
            {
                if (_numberSecondsBeforeSending != value)
                {
                    _numberSecondsBeforeSending = value;
                    OnPropertyChanged(nameof(NumberSecondsBeforeSending));
                }
            }
        }

        /// <summary>
        /// Надпись кнопки отправки SMS-кода (с обратным отсчётом).
        /// </summary>
        public string ResendButtonText
        {
            get => _resendButtonText;
            set
            {
                if (_resendButtonText != value)
                {
                    _resendButtonText = value;
                    OnPropertyChanged(nameof(ResendButtonText));
                }
            }
        }

        /// <summary>
        /// Подтверждён ли текущий телефон SMS-кодом.
        /// </summary>
        protected bool IsPhoneConfirmed => _confirmedPhone != null && _confirmedPhone == Phone;

        /// <summary>
        /// Верен ли номер карты.
        /// </summary>
        protected bool IsCardNumberValid => new CardNumberValidator().Validate(CardNumber).IsValid;

        protected SmsConfirmationModel() { }

        protected SmsConfirmationModel(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;
            _operationService = operationService;
            _smsHelper = new SailPlaySmsHelper(OnCountdown);

            OnCountdown(0);
        }

        /// <summary>
        /// Отправить SMS-код на введённый телефон.
        /// </summary>
        public void SendSmsCode()
        {
            var phone = Phone;

            RunLoadingOperation(() =>
            {
                _smsPhone = phone;
                _smsHelper?.SendAndGetSmsCode(phone);
            });
        }

        /// <summary>
        /// Ввести телефон с клавиатуры iikoFront.
        /// </summary>
        public void ShowPhoneKeyboard()
        {
            try
            {
                Phone = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_phone_number_title"), Phone, 12);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Ввести SMS-код с клавиатуры iikoFront.
        /// </summary>
        public void ShowSmsCodeKeyboard()
        {
            try
            {
                Code = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_sms_code"), Code, 4);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Ввести номер карты с клавиатуры iikoFront.
        /// </summary>
        public void ShowCardNumberKeyboard()
        {
            try
            {
                CardNumber = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_card_number_title"), CardNumber, 10);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Очистить поля ввода.
        /// </summary>
        public void ClearingInput()
        {
            Phone = string.Empty;
            Code = string.Empty;
            CardNumber = string.Empty;
        }

        /// <summary>
        /// Вернуться к выбору действия.
        /// </summary>
        public void GoToBack()
        {
            try
            {
                if (_orderId.HasValue)
                {
                    PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId.Value, ViewManager, _onError, _operationService));
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Закрыть окно.
        /// </summary>
        public void ClosePopUp()
        {
            try
            {
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        /// <summary>
        /// Проверить ответ SailPlay с данными гостя и, если есть заказ, выполнить чекин гостя в нём.
        /// </summary>
        /// <param name="userInfo">Данные гостя из ответа SailPlay.</param>
        /// <param name="errorKey">Ключ строки ошибки (с местом для сообщения SailPlay).</param>
        /// <returns>Успешен ли ответ.</returns>
        protected bool CheckinGuest(UserInfoResponceContent userInfo, string errorKey)
        {
            if (userInfo?.Status != BaseSailPlayResponceContent.SuccessStatus)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString(errorKey), userInfo?.Message));
                return false;
            }

            if (_orderId.HasValue)
            {
                PluginContext.Operations
                    .GetOrderById(_orderId.Value)
                    .SetCheckinData(App.Models.CheckinData.Parse(userInfo), _operationService);
            }

            return true;
        }

        /// <summary>
        /// Обновить обратный отсчёт до повторной отправки SMS-кода.
        /// </summary>
        /// <param name="seconds">Секунд до повторной отправки.</param>
        private void OnCountdown(int seconds)
        {
            NumberSecondsBeforeSending = seconds;
            ResendButtonText = seconds > 0
                ? string.Format(CultureHelper.GetCultureString("string_resend_sms_code_in"), seconds)
                : CultureHelper.GetCultureString("string_send_sms_code");

            ViewModel?.Window?.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
        }

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _smsHelper?.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
