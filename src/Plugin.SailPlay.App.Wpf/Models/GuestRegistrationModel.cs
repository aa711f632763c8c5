using System;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Модель окна регистрации гостя в SailPlay: телефон, подтверждённый SMS-кодом, и необязательная карта.
    /// </summary>
    internal class GuestRegistrationModel : SmsConfirmationModel
    {
        public GuestRegistrationModel() { }

        public GuestRegistrationModel(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
        }

        /// <summary>
        /// Можно ли зарегистрировать гостя: телефон подтверждён, карта не введена или верна.
        /// </summary>
        public bool CanRegistration()
        {
            return IsPhoneConfirmed && (string.IsNullOrWhiteSpace(CardNumber) || IsCardNumberValid);
        }

        /// <summary>
        /// Зарегистрировать гостя в SailPlay, выполнить его чекин в заказе и открыть заполнение профиля.
        /// </summary>
        public void Registration()
        {
            var phone = Phone;
            var cardNumber = string.IsNullOrWhiteSpace(CardNumber) ? null : CardNumber;

            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_guest_registration"));

                var response = PluginContext.UserClient.AddUser(phone, cardNumber);
                if (!CheckinGuest(response?.Data, "string_failed_to_register_guest"))
                {
                    return;
                }

                PluginContext.ViewSession.ShowView(() => GuestProfileView.Generator(phone, _orderId, ViewManager, _onError, _operationService));
            });
        }
    }
}
