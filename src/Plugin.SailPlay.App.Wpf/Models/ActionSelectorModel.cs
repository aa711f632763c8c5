/*
 * Drives the action selection screen for one order, where staff choose registration, new card,
 * check-in or promo code, or scan a barcode. Each navigation method asks PluginContext.ViewSession
 * to show the next view, built from the same order id, view manager, error callback and operation
 * service, so these four values travel unchanged from screen to screen. OnBarcodeScanned sends the
 * scanned value to the first BarcodeScannedHelper handler whose validator accepts it, records
 * which button to highlight, then reopens this selector. ToOrder clears the order's check-in and
 * promo-code data before closing the window, while Close only closes it.
 */
using System;
using Clients.SailPlay.Base;
using FluentValidation;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using System.Diagnostics.CodeAnalysis;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
    public class ActionSelectorModel : BaseModel
    {
        /// <summary>
        /// The order is kept only by id. Every property and method fetches the order again through
        /// PluginContext.Operations, so each one sees the order's current state.
        /// </summary>
        private Guid _orderId;
        /// <summary>
        /// Handed on to every view opened from here, and cleared in Dispose.
        /// </summary>
        private Action<Exception> _onError = null;
        private readonly IOperationService _operationService = null;

        /// <summary>
        /// Cache for OrderPromocode. Once it holds non-blank text, the getter returns it without
        /// reading the order again, so changes made to the order after the first read are not
        /// shown.
        /// </summary>
        private string _orderPromocode;

        /// <summary>
        /// Fetches the order on every read. ClearOrderData reads it twice, once to test for null
        /// and once to get the phone.
        /// </summary>
        public App.Models.CheckinData OrderCheckinData => PluginContext.Operations.GetOrderById(_orderId).GetCheckinData();

        public string OrderPromocode
        {
            get
            {
                // A blank result is never cached, so an order with no promo code is checked again
                // on every read.
                if (!string.IsNullOrWhiteSpace(_orderPromocode))
                    return _orderPromocode;

                var order = PluginContext.Operations.GetOrderById(_orderId);
                var promocode = order.GetPromocodeData();
                var premiumClientId = order.GetPremiumClientId();

                // A premium client id takes priority over both the cashback gift and the plain
                // promo code.
                if (premiumClientId != null)
                    return _orderPromocode = CultureHelper.GetCultureString("string_mts_pass_applied_successfully");

                var cashbackGiftId = order.GetCashbackGiftId();
                // With a cashback gift id set, "???" is shown if the gift product is missing,
                // inactive, or the promo-code check is not Default. Otherwise the text depends on
                // whether the gift is already in the order.
                if (cashbackGiftId != null)
                {
                    var cashbackGift = PluginContext.Operations.TryGetProductById(cashbackGiftId.Value);
                    if (cashbackGift == null)
                        return _orderPromocode = "???";

                    if (!cashbackGift.IsActive)
                        return _orderPromocode = "???";

                    if (PromocodeHelper.CheckPromocode(promocode) != PromocodeHelper.PromocodeStatus.Default)
                        return _orderPromocode = "???";

                    if (order.CashbackGiftAdded())
                        return _orderPromocode = CultureHelper.GetCultureString("string_mts_cashback_applied_successfully");

                    return _orderPromocode = CultureHelper.GetCultureString("string_add_mts_cashback_gift_platter_to_your_order");
                }

                // Plain promo code from the order, cached only when it is not blank.
                return _orderPromocode = promocode;
            }
        }
        public Guid OrderId => _orderId;
        public IViewManager ViewManager { get; private set; } = null;

        /// <summary>
        /// Leaves the order id empty and ViewManager null. The navigation methods pass these values
        /// on to the next view as they are.
        /// </summary>
        public ActionSelectorModel() { }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public ActionSelectorModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            ViewManager = viewManager;
            _operationService = operationService;
            _orderId = orderId;
            _onError = onError;
        }


        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToRegistrationPopUp()
        {
            // The same pattern serves all four navigation methods. ShowView receives a factory
            // delegate rather than a built view.
            RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => GuestRegistrationView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToNewCardPopUp()
        {
            RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => NewCardView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToCheckInPopUp()
        {
            RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => GuestCheckinView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToPromocodePopUp()
        {
            RunLoadingOperation(() =>
            {
                PluginContext.ViewSession.ShowView(() => AnonymousPreferencesView
                    .Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                // The order is fetched before validation because the promo-code validator needs
                // the check-in phone.
                var order = PluginContext.Operations.GetOrderById(_orderId);

                // Validators are tried in a fixed order and the first match wins. A value that
                // several validators would accept is handled as a bonus link first, then as a
                // cashback barcode, phone, card number and finally promo code.
                if (new BonusLinkValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnBonusLinkScanned(
                        value,
                        order,
                        _operationService,
                        ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else if (new CashbackBarcodeValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnCashbackBarcodeScanned(
                        value,
                        order,
                        _operationService,
                        ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else if (new PhoneValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnPhoneCheckInScanned(
                        value,
                        order,
                        _operationService,
                        ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Checkin);
                }
                else if (new CardNumberValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnCardCheckInScanned(
                        value,
                        order,
                        _operationService,
                        ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Checkin);
                }
                else if (new PromocodeValidator(order.GetCheckinData()?.UserPhone).Validate(value).IsValid)
                {
                    // The promo-code validator gets the checked-in user's phone, or null when the
                    // order has no check-in data.
                    BarcodeScannedHelper.OnPromocodeScanned(
                        value,
                        order,
                        _operationService,
                        ViewManager);
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);
                }
                else
                    ((ActionSelectorViewModel)ViewModel).SetLastPressedButton(ActionSelectorViewModel.ActionSelectorButton.Promocode);

                // Runs for every scanned value, including unrecognised ones, which apply nothing
                // and only mark the Promocode button. The selector is rebuilt so it reflects
                // whatever the handler changed on the order.
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ToOrder()
        {
            RunLoadingOperation(() =>
            {
                // Data is cleared before the window closes, so the order loses its check-in and
                // promo code even though the user only returns to it.
                ClearOrderData();
                // The close is sent to the window's dispatcher because a WPF window may only be
                // used from the thread that owns it.
                ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
            });
        }

        private void ClearOrderData()
        {
            // CheckinStop is sent only when the order has check-in data, using that data's phone.
            if (OrderCheckinData != null)
                PluginContext.UserClient.CheckinStop(OrderCheckinData?.UserPhone);

            // Each Clear call returns the order, so promo-code data is cleared first and check-in
            // data second in one chain.
            PluginContext.Operations
                .GetOrderById(_orderId)
                .ClearPromocodeData(_operationService)
                .ClearCheckinData(_operationService);
        }

        /// <summary>
        /// Unlike ToOrder, this leaves the order's promo-code and check-in data in place.
        /// </summary>
        public void Close()
        {
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }

        protected override void Dispose(bool disposing)
        {
            // Only the references handed on to other views are released here. The operation
            // service and the order id are kept.
            if (disposing)
            {
                ViewManager = null;
                _onError = null;
            }
            base.Dispose(disposing);
        }
    }
}
