/*
 * Routes a scanned code to one of five handlers by testing it against validators in turn. The
 * handlers cover an MTS premium link, an MTS cashback code, phone or card check-in, and a promo
 * code, and they store the result on the order through extension methods. OnBarcodeScanned does
 * the matching and closes the current plugin view first. Each handler then calls a client from
 * PluginContext, writes order data with the operation service and opens a follow-up view when none
 * is current. A true result means the plugin took the code; false means no validator matched or
 * the handler gave up.
 */
using Clients.SailPlay.Enums;
using Clients.SailPlay.Models;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using System;
using System.Collections.Generic;
using Serilog;
using Clients.MtsPremium.Enum;
using Clients.MtsPremium.Helpers;
using FluentValidation;
using Plugin.SailPlay.App.Extensions;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    ///     Сканер кодов.
    /// </summary>
    public static class BarcodeScannedHelper
    {
        /// <summary>
        /// Closes whatever view the plugin session currently shows before a recognised code reaches
        /// its handler. The handlers open their own view only when the session reports none as
        /// current.
        /// </summary>
        private static void CheckViewAndClose()
        {
            PluginContext.ViewSession.CurrentView?.Close();
        }

        /// <summary>
        ///     Метод обработки события "OnBarcodeScanned".
        /// </summary>
        /// <param name="barcode">Отсканированный код.</param>
        /// <param name="order">Заказ.</param>
        /// <returns>true - если код обработан плагином, false - в противном случае.</returns>
        public static bool OnBarcodeScanned(string barcode, IOrder order, IOperationService os, IViewManager vm)
        {
            // Every line feed is removed before validation, so a code ending in "\n" is checked
            // without it.
            barcode = barcode.Replace("\n","");
            #region BonusLink

            // The validators are tried in a fixed order and the first that accepts the code wins.
            // A code that several validators would accept goes to the earliest, so reordering
            // these blocks changes which handler runs.
            if (new BonusLinkValidator().Validate(barcode).IsValid)
            {
                // The handler's result is returned as is, so a recognised code whose handling
                // fails still reports false after the view was closed.
                CheckViewAndClose();
                return OnBonusLinkScanned(barcode, order, os, vm);
            }

            #endregion

            #region CashBackBarcode

            if (new CashbackBarcodeValidator().Validate(barcode).IsValid)
            {
                CheckViewAndClose();
                return OnCashbackBarcodeScanned(barcode, order, os, vm);
            }

            #endregion

            #region PhoneBarcode

            if (new PhoneValidator().Validate(barcode).IsValid)
            {
                CheckViewAndClose();
                return OnPhoneCheckInScanned(barcode, order, os, vm);
            }

            #endregion

            #region Card Check-in

            if (new CardNumberValidator().Validate(barcode).IsValid)
            {
                CheckViewAndClose();
                return OnCardCheckInScanned(barcode, order, os, vm);
            }

            #endregion
            
            #region Promo Code

            // The promo code validator receives the phone from the order's check-in data, or null
            // when no guest is checked in.
            if (new PromocodeValidator(order.GetCheckinData()?.UserPhone).Validate(barcode).IsValid)
            {
                CheckViewAndClose();
                return OnPromocodeScanned(barcode, order, os, vm);
            }
            

            #endregion

            // No validator accepted the code, so it is reported as not handled by the plugin.
            return false;
        }

        #region Holders

        #region BonusLink

        /// <summary>
        ///     Метод обработки событии "OnBonusLinkCheckInScanned".
        /// </summary>
        /// <param name="link">Ссылка на карту.</param>
        /// <param name="order">Заказ.</param>
        /// <returns></returns>
        public static bool OnBonusLinkScanned(string link, IOrder order, IOperationService os, IViewManager vm)
        {
            // With MTS Premium switched off in the plugin config, the link is reported as not
            // handled.
            if (!PluginContext.Config.EnabledMtsPremium)
            {
                return false;
            }
            
            // The GUID taken from the link serves as the client id and, with the MTS location id
            // and the order id, forms the status request.
            var clientId = BonusLinkHelper.GetGuidFromLink(link);
            var premiumStatusResponse = PluginContext.PremiumClient.GetPremiumStatus(PluginContext.MtsConfig.LocationId, order.Id, clientId);
            // A failed request returns false without any message and leaves the order's stored
            // status untouched.
            if (premiumStatusResponse.IsSuccessful)
            {
                // A successful response with no data counts as PremiumStatus.None. The status is
                // written to the order whatever its value.
                var premiumStatus = premiumStatusResponse.Data?.Status ?? PremiumStatus.None;
                order.SetPremiumStatus(premiumStatus, os);

                if (premiumStatus == PremiumStatus.Success)
                {
                    // Only a successful pass stores the client id and clears the order's promo
                    // code. The promo code handler clears the premium data in turn, so an order
                    // keeps a pass or a promo code, not both.
                    order.SetPremiumClientId(clientId, os);
                    order.SetPromocodeData(null, os);

                    // The preferences view opens only when no plugin view is current, so an open
                    // view is not replaced.
                    if (PluginContext.ViewSession.CurrentView == null)
                    {
                        PluginContext.ViewSession.ShowView(
                            () => AnonymousPreferencesView.Generator(order.Id, vm, null, os)
                        );
                    }

                    return true;
                }

                // Any status other than Success shows a six-second error and reports the link as
                // not handled.
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_mts_pass_not_applied"), TimeSpan.FromSeconds(6));
                return false;
            }

            return false;
        }
        
        /// <summary>
        ///     Метод обработки события "OnCashbackBarcodeScanned".
        /// </summary>
        /// <param name="barcode">Штрихкод кешбэка.</param>
        /// <param name="order">Заказ.</param>
        /// <returns></returns>
        public static bool OnCashbackBarcodeScanned(string barcode, IOrder order, IOperationService os, IViewManager vm)
        {
            // With MTS Cashback switched off, the code is reported as not handled.
            if (!PluginContext.Config.EnabledMtsCashback)
            {
                return false;
            }

            // All '@' characters are dropped and the rest is split on '&'. Exactly two parts are
            // required: the gift GUID first, then the promo code. For example "@A&B" gives
            // ["A","B"], while "A&B&C" has three parts and is rejected.
            var cashbackCodes = barcode.Replace("@", "").Split('&');
            if (cashbackCodes.Length != 2)
            {
                return false;
            }

            var promocode = cashbackCodes[1];
            // If the first part does not parse as a GUID, the code is not handled and nothing is
            // written to the order.
            var isActiveGift = Guid.TryParse(cashbackCodes[0], out var currentCashbackGiftId);
            if (isActiveGift)
            {
                // The promo code is stored first, and the gift id is set on the result of that
                // call. Unlike the promo code handler, this leaves the premium status and client
                // id as they are.
                order.SetPromocodeData(promocode, os)
                    .SetCashbackGiftId(currentCashbackGiftId, os);

                if (PluginContext.ViewSession.CurrentView == null)
                {
                    PluginContext.ViewSession.ShowView(
                        () => AnonymousPreferencesView.Generator(order.Id, vm, null, os)
                    );
                }
                
                return true;
            }

            return false;
        }
        #endregion

        #region CardCheckin

        /// <summary>
        ///     Метод обработки событии "OnCardCheckInScanned".
        /// </summary>
        /// <param name="barcode">Номер карты.</param>
        /// <param name="order">Заказ.</param>
        /// <returns></returns>
        public static bool OnCardCheckInScanned(string barcode, IOrder order, IOperationService os, IViewManager vm)
        {
            // Card check-in runs regardless of the MTS settings and looks the guest up by the
            // scanned card number.
            var userInfoWrapper = PluginContext.UserClient.GetUserInfo(
                new KeyValuePair<UserIdParam, object>(UserIdParam.CardNumber, barcode)
            );

            // A missing response body or any non-Ok status shows an error naming the card number
            // and stops before the order is changed.
            if (userInfoWrapper.Data is null || userInfoWrapper.Data.Status != ResponceStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), barcode));
                return false;
            }

            // The parsed check-in data is stored on the order. OnBarcodeScanned later reads its
            // phone for the promo code validator.
            order.SetCheckinData(CheckinData.Parse(userInfoWrapper.Data), os);

            // The guest info view opens only when no plugin view is current.
            if (PluginContext.ViewSession.CurrentView == null)
            {
                PluginContext.ViewSession.ShowView(
                    () => OrderGuestInfoView.Generator(order.Id, vm, null, os)
                );
            }

            return true;
        }

        #endregion

        #region PhoneCheckin

        /// <summary>
        ///     Метод обработки событии "OnPhoneCheckInScanned".
        /// </summary>
        /// <param name="barcode">Номер телефона.</param>
        /// <param name="order">Заказ.</param>
        /// <returns></returns>
        public static bool OnPhoneCheckInScanned(string barcode, IOrder order, IOperationService os, IViewManager vm)
        {
            // Every '+' is stripped, so "+123" is looked up as "123". After that the phone handler
            // follows the card handler step for step.
            barcode = barcode.Replace("+", "");

            var userInfoWrapper = PluginContext.UserClient.GetUserInfo(
                new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, barcode)
            );

            if (userInfoWrapper.Data is null || userInfoWrapper.Data.Status != ResponceStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), barcode));
                return false;
            }

            order.SetCheckinData(CheckinData.Parse(userInfoWrapper.Data), os);

            if (PluginContext.ViewSession.CurrentView == null)
            {
                PluginContext.ViewSession.ShowView(
                    () => OrderGuestInfoView.Generator(order.Id, vm, null, os)
                );
            }

            return true;
        }

        #endregion

        #region PromoCode

        /// <summary>
        ///     Метод обработки событии "OnPromocodeScanned".
        /// </summary>
        /// <param name="barcode">Номер промокода.</param>
        /// <param name="order">Заказ.</param>
        /// <returns></returns>
        public static bool OnPromocodeScanned(string barcode, IOrder order, IOperationService os, IViewManager vm)
        {
            // The scanned text is stored as the promo code without being checked against the
            // service here.
            order.SetPromocodeData(barcode, os);
            // Clearing the premium status and client id drops any MTS pass on the order, the
            // counterpart of the bonus link handler clearing the promo code.
            order.SetPremiumStatus(PremiumStatus.None, os);
            order.SetPremiumClientId(null, os);

            if (PluginContext.ViewSession.CurrentView == null)
            {
                // Without check-in data the anonymous preferences view opens, otherwise the guest
                // info view, either one only when no plugin view is current. The code is reported
                // as handled in both cases.
                if (order.GetCheckinData() == null)
                {
                    PluginContext.ViewSession.ShowView(
                        () => AnonymousPreferencesView.Generator(order.Id, vm, null, os)
                    );
                }
                else
                {
                    PluginContext.ViewSession.ShowView(
                        () => OrderGuestInfoView.Generator(order.Id, vm, null, os)
                    );
                }
            }

            return true;
        }

        #endregion
        #endregion
    }
}
