using System;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Модель окна регистрации новой карты гостя: телефон, подтверждённый SMS-кодом, и номер карты.
    /// </summary>
    internal class NewCardModel : SmsConfirmationModel
    {
        public NewCardModel() { }

        public NewCardModel(Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
            : base(orderId, viewManager, onError, operationService)
        {
        }

        /// <summary>
        /// Можно ли привязать карту: телефон подтверждён и номер карты верен.
        /// </summary>
        public bool CanNewCardRegistration()
        {
            return IsPhoneConfirmed && IsCardNumberValid;
        }

        /// <summary>
        /// Привязать новую карту к гостю с этим телефоном, выполнить его чекин в заказе и открыть информацию о госте.
        /// </summary>
        public void NewCardRegistration()
        {
            var phone = Phone;
            var cardNumber = CardNumber;

            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_new_card_registration"));

                var response = PluginContext.UserClient.AddCard(phone, cardNumber);
                if (!CheckinGuest(response?.Data, "string_failed_to_register_new_card"))
                {
                    return;
                }

                if (_orderId.HasValue)
                {
                    PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId.Value, ViewManager, _onError, _operationService));
                }
                else
                {
                    PluginContext.ViewSession.Close();
                }
            });
        }
    }
}
