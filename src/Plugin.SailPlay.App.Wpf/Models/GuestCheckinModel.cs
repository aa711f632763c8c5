/*
 * Collects the phone number or card number that identifies a guest, then looks the guest up with
 * UserClient.GetUserInfo and stores the result as the order's check-in data before opening the
 * guest info view. Phone and card number act as mutually exclusive inputs: changing one disables
 * input of the other, and both are enabled again when the keyboard leaves the changed field blank
 * or ClearingInputs runs. The constructor pre-fills one field from check-in data already on the
 * order, preferring the phone. A scanned barcode resets both fields and fills whichever one the
 * value validates as. GoToUserInfo also prefers the phone when both fields are set.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Clients.SailPlay.Base;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class GuestCheckinModel : BaseModel
    {
        /// <summary>
        /// The order whose check-in data is read on open and written in GoToUserInfo.
        /// </summary>
        private Guid _orderId;
        /// <summary>
        /// Receives an OperationCanceledException when the popup is closed, and is passed on to the
        /// views opened from here.
        /// </summary>
        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;

        public IViewManager ViewManager { get; private set; } = null;

        private string _phone = string.Empty;
        public string Phone
        {
            get
            {
                return _phone;
            }
            set
            {
                // The phone is normalised before comparison. "+" signs are removed and a leading 8
                // becomes 7, so "+89161234567" is stored as "79161234567".
                string newValue = value.Replace("+", "");

                if (!string.IsNullOrWhiteSpace(newValue) && newValue[0] == '8')
                {
                    newValue = newValue
                              .Remove(0, 1)
                              .Insert(0, "7");
                }

                if (!_phone.Equals(newValue))
                {
                    _phone = newValue;
                    // Only numbers starting "79" are cut to 11 digits. For example, "791612345678"
                    // (12 digits) becomes "79161234567"; other long values are kept whole.
                    if (!string.IsNullOrWhiteSpace(newValue))
                        if (_phone.Length > 11 && _phone[0] == '7' && _phone[1] == '9')
                            _phone = _phone.Substring(0, 11);


                    // Any change, including clearing the field, disables card-number input. Only
                    // the keyboard methods and ClearingInputs enable it again.
                    IsCardNumberEnabled = false;

                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        private string _cardNumber = string.Empty;
        public string CardNumber
        {
            get
            {
                return _cardNumber;
            }
            set
            {
                if (!_cardNumber.Equals(value))
                {
                    _cardNumber = value;

                    // This mirrors the Phone setter: any card-number change disables phone input.
                    // The card number is stored without normalisation.
                    IsPhoneEnabled = false;

                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }

        private bool _isPhoneEnabled = true;
        public bool IsPhoneEnabled
        {
            get
            {
                return _isPhoneEnabled;
            }
            set
            {
                if (!_isPhoneEnabled.Equals(value))
                {
                    _isPhoneEnabled = value;
                    OnPropertyChanged(nameof(IsPhoneEnabled));
                }
            }
        }

        private bool _isCardNumberEnabled = true;
        public bool IsCardNumberEnabled
        {
            get
            {
                return _isCardNumberEnabled;
            }
            set
            {
                if (!_isCardNumberEnabled.Equals(value))
                {
                    _isCardNumberEnabled = value;
                    OnPropertyChanged(nameof(IsCardNumberEnabled));
                }
            }
        }

        public GuestCheckinModel() { }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public GuestCheckinModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;

            // The existing check-in data is loaded during construction, inside a loading
            // operation.
            RunLoadingOperation(() =>
            {
                LoadCheckinData();
            });
        }

        [SuppressMessage("Design", "VSTHRD200:Используйте суффикс \"Async\" для асинхронных методов", Justification = "<Ожидание>")]
        public void LoadCheckinData()
        {
            IOrder order = null;

            try
            {
                order = PluginContext
                       .Operations
                       .GetOrderById(_orderId);

                // Phone is preferred. The card number (OriginId) is used only when the phone is
                // blank, so only one input ends up disabled.
                if (order.GetCheckinData() is var checkinData && checkinData != null)
                {
                    if (!string.IsNullOrWhiteSpace(checkinData.UserPhone))
                        Phone = checkinData.UserPhone;
                    else if (!string.IsNullOrWhiteSpace(checkinData.OriginId))
                        CardNumber = checkinData.OriginId;
                }
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the form stays empty. The order may still be null
                // here if the lookup itself threw.
                Log.Error(ex, "An error occurred while loading user data attached to order {OrderNum}:{OrderId}: {ErrorMessage}", order?.Number, order?.Id, ex.Message);
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ShowPhoneKeyboard()
        {
            try
            {
                // The "+" is removed from the current value before it is handed to the keyboard.
                // Whatever comes back goes through the Phone setter and its normalisation.
                Phone = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString(@"string_enter_phone_number_title"), Phone.Replace("+", ""), 12);

                // Leaving the field blank on the keyboard re-enables both inputs, which undoes the
                // lock set by the setter.
                if (string.IsNullOrWhiteSpace(Phone))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ShowCardNumberKeyboard()
        {
            try
            {
                // The returned value is assigned as it is, with no normalisation, unlike the
                // phone.
                CardNumber = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString(@"string_enter_card_number_title"), CardNumber, 10);

                if (string.IsNullOrWhiteSpace(CardNumber))
                {
                    IsPhoneEnabled = true;
                    IsCardNumberEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ClearingInputs()
        {
            // The flags are reset last because the setters above can set them to false when a
            // field changes from non-empty to empty.
            Phone = string.Empty;
            CardNumber = string.Empty;
            IsPhoneEnabled = true;
            IsCardNumberEnabled = true;
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToBackPopUp()
        {
            // Returns to the action selector for the same order without touching its data.
            PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ClosePopUp()
        {
            try
            {
                // Tells the caller the flow was cancelled. The finally block closes the view
                // session even if the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void GoToUserInfo()
        {
            RunLoadingOperation(() =>
            {
                var order = PluginContext.Operations.GetOrderById(_orderId);

                SetLoadingMessage(CultureHelper.GetCultureString(@"string_request_information_about_guest"));

                // Phone takes priority. The card number is used only when the phone is blank.
                if (!string.IsNullOrWhiteSpace(Phone))
                {
                    var userInfoResponse = PluginContext.UserClient.GetUserInfo(
                        new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, Phone));

                    // A null response, null data or any status other than success counts as
                    // failure. The error message is added and the user stays on this view.
                    if (userInfoResponse?.Data?.Status != BaseSailPlayResponceContent.SuccessStatus)
                    {
                        PluginContext.Operations.AddErrorMessage(string.Format(
                            CultureHelper.GetCultureString(@"string_failed_get_user_phone_number_info"), Phone));
                        return;
                    }

                    // On success the check-in data parsed from the response replaces the order's
                    // existing check-in data.
                    order.SetCheckinData(App.Models.CheckinData.Parse(userInfoResponse.Data), _operationService);
                }
                else if (!string.IsNullOrWhiteSpace(CardNumber))
                {
                    var userInfoResponse = PluginContext.UserClient.GetUserInfo(
                        new KeyValuePair<UserIdParam, object>(UserIdParam.UserCardCode, CardNumber));

                    if (userInfoResponse?.Data?.Status != BaseSailPlayResponceContent.SuccessStatus)
                    {
                        PluginContext.Operations.AddErrorMessage(
                            string.Format(CultureHelper.GetCultureString(@"string_failed_get_user_card_number_info"), CardNumber));
                        return;
                    }

                    order.SetCheckinData(App.Models.CheckinData.Parse(userInfoResponse.Data), _operationService);
                }
                else
                {
                    // Neither field is filled, so no request is made and the user stays on this
                    // view.
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString(@"string_you_must_enter_phone_or_card_number"));
                    return;
                }
                SetLoadingMessage(CultureHelper.GetCultureString(@"string_opening_information_about_guest"));
                PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // Clearing first drops any earlier input and re-enables both fields, so the
                    // scanned value alone decides which field is filled.
                    ClearingInputs();

                    // Phone validation is tried before card number. A value matching neither
                    // leaves both fields empty.
                    if (new PhoneValidator().Validate(value).IsValid)
                        Phone = value;
                    else if (new CardNumberValidator().Validate(value).IsValid)
                        CardNumber = value;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "An attempt to process the scanned value failed with an error: {ErrorMessage}", ex.Message);
                }
                finally
                {
                    // The finally block runs even after a failure. The command's availability is
                    // refreshed on the window's thread so the button reflects the new input.
                    ClearLoadingMessage();
                    ViewModel.Window.Dispatcher.Invoke(() =>
                    {
                        ((ViewModel as GuestCheckinViewModel).GoToUserInfoCommand as RelayCommand).RaiseCanExecuteChanged();
                    });

                }
            });
        }
    }
}
