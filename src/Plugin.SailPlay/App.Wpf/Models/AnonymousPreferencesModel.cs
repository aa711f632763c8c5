/*
 * Backs the window where a cashier applies a promocode, a premium pass or a cashback code to an
 * anonymous order, and keeps the order's stored data in step with the on-screen notification,
 * panels and promocode field. The constructor and most actions re-read the order by its id from
 * PluginContext and re-run CheckOrderMtsPremium, CheckOrderPromocode and CheckOrderMtsCashback.
 * These checks may each overwrite the single notification slot, so whichever writes last decides
 * what is shown. Scanned barcodes are routed to the bonus-link, cashback or promocode path, in
 * that order. The premium and cashback paths set PromocodeStatus to Disabled, which blocks manual
 * activation, and CanContinue gates the continue button on the resulting order state.
 */
using Plugin.SailPlay.App.Extensions.Order.Mts;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Controls.NotificationBar;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using System;
using System.Linq;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class AnonymousPreferencesModel : BaseModel
    {
        /// <summary>
        /// Products whose presence in the order counts as the premium offer being used; CanContinue
        /// and CheckOrderMtsPremium test the order against every entry.
        /// </summary>
        private readonly Guid[] _mtsPremiumProductIds = {
            Guid.Parse("573d4298-bb5f-42a7-b6ac-d3177cd3eff6"),
            Guid.Parse("846f0f23-eadc-4fe3-9264-c61743594151"),
            Guid.Parse("a446a1e9-27bf-4ccf-ab52-db6fb4af9e97"),
            Guid.Parse("674a6b22-c119-4e91-9d54-bd78cc4f7c0d"),
            Guid.Parse("9d073b78-c713-4edd-bd92-f32e47b6dc4e"),
            Guid.Empty,
            Guid.Empty
        };

        /// <summary>
        /// These getters read the array by fixed index, so the array must keep at least seven
        /// entries or the higher getters throw IndexOutOfRangeException.
        /// </summary>
        public Guid PremiumProductId_0 => _mtsPremiumProductIds[0];
        public Guid PremiumProductId_1 => _mtsPremiumProductIds[1];
        public Guid PremiumProductId_2 => _mtsPremiumProductIds[2];
        public Guid PremiumProductId_3 => _mtsPremiumProductIds[3];
        public Guid PremiumProductId_4 => _mtsPremiumProductIds[4];
        public Guid PremiumProductId_5 => _mtsPremiumProductIds[5];
        public Guid PremiumProductId_6 => _mtsPremiumProductIds[6];


        private Visibility _mtsPremiumVisible;
        private string _promocode = string.Empty;
        private readonly IOperationService _operationService;
        private readonly Guid _orderId;
        private readonly IViewManager _viewManager;
        private readonly Action<Exception> _onError;
        private bool _isPromocodeActivated;
        /// <summary>
        /// Set when a newline arrives in Promocode; the next assignment to Promocode is then
        /// handled as a reset instead of being stored as typed.
        /// </summary>
        private bool _clear = false;
        private PromocodeHelper.PromocodeStatus _promocodeStatus;
        private NotificationBar.NotificationType _notificationType;
        private string _notificationTitle;
        private string _notificationText;
        private Guid? _cashbackGiftProductId;

        public Visibility PremiumVisible
        {
            get => _mtsPremiumVisible;
            set
            {
                _mtsPremiumVisible = value;
                OnPropertyChanged(nameof(PremiumVisible));
            }
        }

        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => _promocodeStatus;
            set
            {
                _promocodeStatus = value;
                OnPropertyChanged(nameof(PromocodeStatus));
            }
        }


        public string Promocode
        {
            get => _promocode;
            // The setter handles three cases: a pending clear, a value containing a newline, or a
            // plain value. A newline starts activation of the text already stored, does not store
            // the new value, and arms _clear. The next assignment deactivates the promocode on the
            // order and stores the new value with the old code removed. Example: with "ABC"
            // stored, "ABC\n" activates "ABC", then "ABCD" stores "D". If nothing was stored, that
            // next value is dropped.
            set
            {
                if (_clear)
                {
                    IsPromocodeActivated = false;
                    if ((_promocode?.Length ?? 0) > 0)
                        _promocode = (value ?? "").Replace(_promocode, string.Empty);
                    _clear = false;
                }
                else if ((value ?? "").Contains("\n"))
                {
                    _clear = true;
                    Activate();
                }
                else
                    _promocode = value;

                OnPropertyChanged(nameof(Promocode));
            }
        }

        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            // Every set re-reads the order. Setting false also clears the promocode data stored on
            // the order, while setting true writes nothing, so the code must already be on the
            // order (see PromocodeActivate).
            set
            {
                _isPromocodeActivated = value;

                var order = PluginContext.Operations.GetOrderById(_orderId);

                if (!_isPromocodeActivated)
                    order.ClearPromocodeData(_operationService);

                OnPropertyChanged(nameof(IsPromocodeActivated));
            }
        }

        public NotificationBar.NotificationType NotificationType
        {
            get => _notificationType;
            set
            {
                _notificationType = value;
                OnPropertyChanged(nameof(NotificationType));
            }
        }

        public string NotificationTitle
        {
            get => _notificationTitle;
            set
            {
                if (_notificationTitle != value)
                {
                    _notificationTitle = value;
                    OnPropertyChanged(nameof(NotificationTitle));
                }
            }
        }

        public string NotificationText
        {
            get => _notificationText;
            set
            {
                if (_notificationText != value)
                {
                    _notificationText = value;
                    OnPropertyChanged(nameof(NotificationText));
                }
            }
        }

        public Guid? CashbackGiftProductId
        {
            get => _cashbackGiftProductId;
            // After storing the id, this moves keyboard focus to the gift panel on the window's UI
            // thread; if ViewModel or Window is null the focus step is skipped.
            set
            {
                _cashbackGiftProductId = value;
                ViewModel?.Window?.Dispatcher.Invoke(() =>
                {
                    var view = ViewModel.Window as AnonymousPreferencesView;
                    view.GiftPanel.Focus();
                });

                OnPropertyChanged(nameof(CashbackGiftProductId));
            }
        }

        public AnonymousPreferencesModel() { }

        /// <summary>
        /// Resets the notification and status to neutral values, then runs the three checks in a
        /// fixed order. Premium runs first because it may remove and disable the promocode; the
        /// stored promocode comes next; cashback runs last, so its notification and Disabled status
        /// win. Failures inside the checks are only logged, but the order is fetched outside the
        /// try block.
        /// </summary>
        public AnonymousPreferencesModel(Guid orderGuid, IViewManager viewManager, Action<Exception> onError,
            IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderGuid;
            _viewManager = viewManager;
            _onError = onError;

            var order = PluginContext.Operations.GetOrderById(orderGuid);

            AddNoneNotification();

            PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;
            CashbackGiftProductId = null;
            PremiumVisible = Visibility.Collapsed;

            RunLoadingOperation(() =>
            {
                try
                {
                    CheckOrderMtsPremium(order);
                    CheckOrderPromocode(order);
                    CheckOrderMtsCashback(order);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, e.Message);
                }
            });
        }

        /// <summary>
        /// Removes the current promocode from the order before editing, so any edited value has to
        /// be activated again; the old text is passed as the keyboard's starting value. The result
        /// goes through the Promocode setter, so a result containing a newline starts activation.
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                var oldValue = Promocode;
                RemovePromocode();

                AddNoneNotification();

                Promocode = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window,
                     CultureHelper.GetCultureString("string_enter_promo_code"), oldValue, 12);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Acts as a toggle. When inactive, it checks the code, passing the checked-in user's phone
        /// or null when that phone is blank. Only status Default counts as usable: the code is then
        /// written to the order and the flag flips to true. Any other status shows an error and
        /// returns with the flag still false. When already active, flipping the flag to false
        /// clears the code from the order.
        /// </summary>
        private void PromocodeActivate()
        {
            var order = PluginContext.Operations.GetOrderById(_orderId);
            if (!IsPromocodeActivated)
            {
                var phone = order.GetCheckinData()?.UserPhone;
                phone = string.IsNullOrWhiteSpace(phone) ? null : phone;

                SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
                PromocodeStatus = PromocodeHelper.CheckPromocode(Promocode, phone);

                if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Default)
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
                    order.SetPromocodeData(Promocode, _operationService);

                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_promo_code_has_been_applied"));
                }
                else
                {
                    AddErrorNotification(CultureHelper.GetCultureString("string_promo_code_not_available_for_use"));
                    return;
                }
            }

            IsPromocodeActivated = !IsPromocodeActivated;
        }

        public void Activate()
        {
            RunLoadingOperation(PromocodeActivate);
        }

        public void ClearingInput()
        {
            RemovePromocode();
        }

        /// <summary>
        /// Opens the action selector view for the same order and context; errors are only logged.
        /// </summary>
        public void GoToBackPopUp()
        {
            try
            {
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(
                    _orderId, _viewManager, _onError, _operationService));
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Closes the window on its UI thread without setting DialogResult.
        /// </summary>
        public void ToOrder()
        {
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.Close();
            });
        }

        /// <summary>
        /// Tries the bonus-link format first, then the cashback format, and treats anything else as
        /// a promocode, so a barcode valid for both formats takes the bonus-link path.
        /// PremiumVisible is collapsed first, so the panel reappears only if CheckOrderMtsPremium
        /// finds a premium client with no premium product yet.
        /// </summary>
        public void OnBarcodeScanned(string barcode)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var order = PluginContext.Operations.GetOrderById(_orderId);

                    PremiumVisible = Visibility.Collapsed;

                    if (new Validators.BonusLinkValidator().Validate(barcode).IsValid)
                    {
                        // A successful pass removes any promocode and disables manual entry.
                        // CheckOrderMtsPremium then runs either way and may overwrite the
                        // notification just set.
                        if (BarcodeScannedHelper.OnBonusLinkScanned(barcode, order, _operationService, _viewManager))
                        {
                            AddInformationNotification(CultureHelper.GetCultureString(
                                "string_mts_pass_applied_successfully"));

                            RemovePromocode();
                            PromocodeStatus = PromocodeHelper.PromocodeStatus.Disabled;

                        }
                        else
                        {
                            AddErrorNotification(CultureHelper.GetCultureString("string_mts_pass_subscription_not_active"));
                        }

                        CheckOrderMtsPremium(order);
                    }
                    else if (new Validators.CashbackBarcodeValidator().Validate(barcode).IsValid)
                    {
                        // On success, the notification comes entirely from CheckOrderMtsCashback.
                        if (BarcodeScannedHelper.OnCashbackBarcodeScanned(barcode, order, _operationService, _viewManager))
                        {
                            CheckOrderMtsCashback(order);
                        }
                        else
                        {
                            AddErrorNotification(CultureHelper.GetCultureString(
                                "string_invalid_mts_cashback_promo_code"));
                        }
                    }
                    else
                    {
                        // The empty assignment inside RemovePromocode consumes any pending newline
                        // clear, so the barcode is stored as is, and PromocodeActivate then checks
                        // it with the flag already false.
                        RemovePromocode();
                        AddNoneNotification();

                        Promocode = barcode;
                        PromocodeActivate();
                    }

                    // CanContinue depends on the order state changed above, so the continue
                    // button's command is told to re-query it on the UI thread.
                    ViewModel.Window.Dispatcher.Invoke(() =>
                    {
                        var view = ((AnonymousPreferencesView)ViewModel.Window);
                        var continueButtonCommand = (RelayCommand) view.ContinueButton.Command;
                        continueButtonCommand.RaiseCanExecuteChanged();
                    });
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "An attempt to process the scanned value failed with an error: " +
                                         "{ErrorMessage}", e.Message);
                }
            });
        }

        /// <summary>
        /// Resets the field, the activation flag and the status together, then writes a null
        /// promocode to the order. The empty assignment goes through the setter, so a pending
        /// newline clear is consumed here.
        /// </summary>
        public void RemovePromocode()
        {
            Promocode = string.Empty;
            IsPromocodeActivated = false;
            PromocodeStatus = PromocodeHelper.PromocodeStatus.Default;

            var order = PluginContext.Operations.GetOrderById(_orderId);

            order.SetPromocodeData(null, _operationService);
        }

        /// <summary>
        /// Continuing is allowed when the order holds any premium product, when the promocode
        /// status is Default (also the starting status), or when the order carries a cashback gift
        /// id. A missing order gives false; other exceptions are not caught here.
        /// </summary>
        public bool CanContinue()
        {
            try
            {
                var order = PluginContext.Operations.GetOrderById(_orderId);

                return (_mtsPremiumProductIds.Any(productId => order.CheckProductAdded(productId)) || PromocodeStatus == PromocodeHelper.PromocodeStatus.Default || order.GetCashbackGiftId().HasValue);
            }
            catch (EntityNotFoundException)
            {
                return false;
            }
        }

        /// <summary>
        /// Manual activation needs non-blank text and a status other than Disabled, which the
        /// premium and cashback paths set.
        /// </summary>
        public bool CanPromocodeActivate()
        {
            return !string.IsNullOrWhiteSpace(Promocode) &&
                   PromocodeStatus != PromocodeHelper.PromocodeStatus.Disabled;
        }

        /// <summary>
        /// A null id is a no-op. The extension returns the updated order, and the premium and
        /// cashback checks re-run on it so the panels and notification reflect the new item.
        /// Failures are logged and also shown through AddErrorMessage.
        /// </summary>
        public void AddProduct(Guid? productId)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    if (!productId.HasValue)
                        return;

                    var order = PluginContext.Operations.GetOrderById(_orderId);
                    order = order.AddSailPlayPreferenceProduct(productId.Value, _operationService);

                    CheckOrderMtsPremium(order);
                    CheckOrderMtsCashback(order);
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, e.Message);
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        /// <summary>
        /// Returns false for a null id, an unknown product or any exception; otherwise it returns
        /// the product's IsActive flag.
        /// </summary>
        public bool CanAddProduct(Guid? productId)
        {
            try
            {
                if (!productId.HasValue)
                    return false;

                var product = PluginContext.Operations.TryGetProductById(productId.Value);
                if (product == null)
                    return false;

                return product.IsActive;
            }
            catch (Exception)
            {
                return false;
            }
        }


        /// <summary>
        /// If the order has a premium client id, the promocode is removed and disabled. The premium
        /// panel is shown only while none of the premium products is in the order, and the extra
        /// notification text appears once one is. Without a client id the panel is hidden and
        /// nothing else changes.
        /// </summary>
        private void CheckOrderMtsPremium(IOrder order)
        {
            var premiumClientId = order.GetPremiumClientId();
            if (premiumClientId.HasValue)
            {
                AddNoneNotification();

                RemovePromocode();
                PromocodeStatus = PromocodeHelper.PromocodeStatus.Disabled;

                if (_mtsPremiumProductIds.Any(productId => order.CheckProductAdded(productId)))
                {
                    PremiumVisible = Visibility.Collapsed;

                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_mts_pass_applied_successfully"),
                        CultureHelper.GetCultureString("string_there_are_positions_in_order_for_promotion_to_work"));
                }
                else
                {
                    PremiumVisible = Visibility.Visible;

                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_mts_pass_applied_successfully"));
                }
            }
            else
            {
                PremiumVisible = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Picks the cashback notification in priority order: gift product unknown, gift product
        /// inactive, stored promocode not Default, gift already in the order. Otherwise the gift id
        /// is exposed through CashbackGiftProductId. In every branch with a cashback id, the
        /// promocode text is emptied and the status set to Disabled. The order's stored code is
        /// cleared here only if a newline clear is pending.
        /// </summary>
        private void CheckOrderMtsCashback(IOrder order)
        {
            CashbackGiftProductId = null;

            var cashbackId = order.GetCashbackGiftId();
            if (cashbackId.HasValue)
            {
                var product = PluginContext.Operations.TryGetProductById(cashbackId.Value);
                if (product == null)
                {
                    AddWarningNotification(
                        CultureHelper.GetCultureString(
                            "string_gift_with_mts_cashback_promo_code_is_not_sold_in_this_coffee_shop"));
                }
                else if (!product.IsActive)
                {
                    AddWarningNotification(
                        CultureHelper.GetCultureString(
                            "string_gift_with_mts_cashback_promo_code_is_not_sold_in_this_coffee_shop"));
                }
                else if (PromocodeHelper.CheckPromocode(order.GetPromocodeData()) != PromocodeHelper.PromocodeStatus.Default)
                {
                    AddErrorNotification(
                        CultureHelper.GetCultureString("string_invalid_mts_cashback_promo_code"));
                }
                else if (order.CashbackGiftAdded())
                {
                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_mts_cashback_applied_successfully"),
                        CultureHelper.GetCultureString("string_there_are_positions_in_order_for_promotion_to_work"));
                }
                else
                {
                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_mts_cashback_applied_successfully"));
                    CashbackGiftProductId = cashbackId;
                }

                Promocode = "";
                PromocodeStatus = PromocodeHelper.PromocodeStatus.Disabled;
            }
            else
            {
                CashbackGiftProductId = null;
            }
        }

        /// <summary>
        /// Restores a code already stored on the order. The field and the activation flag are set
        /// without writing back to the order, and the status is recomputed from the code alone;
        /// only a Default status shows the applied notification.
        /// </summary>
        private void CheckOrderPromocode(IOrder order)
        {
            var code = order.GetPromocodeData();

            if (!string.IsNullOrWhiteSpace(code))
            {
                Promocode = code;
                IsPromocodeActivated = !string.IsNullOrWhiteSpace(Promocode);
                PromocodeStatus = IsPromocodeActivated
                    ? PromocodeHelper.CheckPromocode(Promocode)
                    : PromocodeHelper.PromocodeStatus.Disabled;

                if (PromocodeStatus == PromocodeHelper.PromocodeStatus.Default)
                {
                    AddInformationNotification(
                        CultureHelper.GetCultureString("string_promo_code_has_been_applied"));
                }
            }
        }

        /// <summary>
        /// Each notification helper sets type, title and text together and turns a null text into
        /// an empty string. There is only one slot, so each call replaces the previous message.
        /// </summary>
        private void AddErrorNotification(string title, string text = null)
        {
            NotificationType = NotificationBar.NotificationType.Error;
            NotificationTitle = title;
            NotificationText = text ?? string.Empty;
        }

        private void AddInformationNotification(string title, string text = null)
        {
            NotificationType = NotificationBar.NotificationType.Information;
            NotificationTitle = title;
            NotificationText = text ?? string.Empty;
        }

        private void AddWarningNotification(string title, string text = null)
        {
            NotificationType = NotificationBar.NotificationType.Warning;
            NotificationTitle = title;
            NotificationText = text ?? string.Empty;
        }

        private void AddNoneNotification()
        {
            NotificationType = NotificationBar.NotificationType.None;
            NotificationTitle = string.Empty;
            NotificationText = string.Empty;  
        }
    }
}
