/*
 * Shows the guest checked into one order, that guest's SailPlay balance, the points to write off
 * and the promo code, and keeps the order in step with them. The constructor starts LoadGuestInfo
 * as a loading operation. It reads the check-in from the order, queries SailPlay by phone or card,
 * fills the properties, and then removes points or a promo code the guest cannot use. Setters
 * raise PropertyChanged, which BaseViewModel forwards to the bound view. Points and promo code
 * changes are written back to the order through _operationService, and the other actions replace
 * this window through PluginContext.ViewSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Clients.SailPlay.Base;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Validators;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    /// <summary>
    /// Модель окна информации о госте заказа: гость, баланс баллов, баллы к списанию и промокод.
    /// </summary>
    internal class OrderGuestInfoModel : BaseModel
    {
        /// <summary>
        /// Only the id is kept; every use of Order looks the order up again by it.
        /// </summary>
        private readonly Guid _orderId;
        /// <summary>
        /// Not called here; it is only handed to the next window's generator.
        /// </summary>
        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;

        private string _phone = string.Empty;
        private string _cardNumber = string.Empty;
        private string _guestName = string.Empty;
        /// <summary>
        /// Filled from SailPlay and stays at its previous value, 0 at first, when the lookup fails;
        /// the Points setter caps input at this value.
        /// </summary>
        private int _pointsBalance;
        /// <summary>
        /// Mirrors the point count stored in the order; LoadGuestInfo assigns it directly so that
        /// the setter's checks and write-back are skipped.
        /// </summary>
        private int _points;
        private string _promocode = string.Empty;
        private bool _isPromocodeActivated;

        /// <summary>
        /// Менеджер окон iikoFront (клавиатура).
        /// </summary>
        public IViewManager ViewManager { get; }

        /// <summary>
        /// Телефон гостя.
        /// </summary>
        public string Phone
        {
            get => _phone;
            set
            {
                if (_phone != value)
                {
                    _phone = value;
                    OnPropertyChanged(nameof(Phone));
                }
            }
        }

        /// <summary>
        /// Номер карты гостя.
        /// </summary>
        public string CardNumber
        {
            get => _cardNumber;
            set
            {
                if (_cardNumber != value)
                {
                    _cardNumber = value;
                    OnPropertyChanged(nameof(CardNumber));
                }
            }
        }

        /// <summary>
        /// Фамилия, имя и отчество гостя.
        /// </summary>
        public string GuestName
        {
            get => _guestName;
            set
            {
                if (_guestName != value)
                {
                    _guestName = value;
                    OnPropertyChanged(nameof(GuestName));
                }
            }
        }

        /// <summary>
        /// Баланс баллов гостя.
        /// </summary>
        public int PointsBalance
        {
            get => _pointsBalance;
            set
            {
                if (_pointsBalance != value)
                {
                    _pointsBalance = value;
                    OnPropertyChanged(nameof(PointsBalance));
                }
            }
        }

        /// <summary>
        /// Разрешено ли списание баллов.
        /// </summary>
        public bool IsBonusWriteOffEnabled => PluginContext.Config.EnabledBonusWriteOff;

        /// <summary>
        /// Баллы к списанию в заказе: не больше баланса и только при разрешённом списании.
        /// </summary>
        public int Points
        {
            get => _points;
            set
            {
                if (_points == value)
                {
                    return;
                }

                // Example: with a balance of 120, entering 150 or -5 shows the error and keeps the
                // old count; entering 100 is stored and written to the order.
                if (!IsBonusWriteOffEnabled || value < 0 || value > PointsBalance)
                {
                    PluginContext.Operations.AddErrorMessage(string.Format(
                        CultureHelper.GetCultureString("string_points_cannot_be_written_off"), PointsBalance));
                }
                else
                {
                    _points = value;
                    Order.SetSailPlayPointsCount(value, _operationService);
                }

                // Raised even for rejected input, so the bound control reads the unchanged value
                // back and drops what was typed.
                OnPropertyChanged(nameof(Points));
            }
        }

        /// <summary>
        /// Промокод.
        /// </summary>
        public string Promocode
        {
            get => _promocode;
            set
            {
                if (_promocode != value)
                {
                    // The null-to-empty step runs after the comparison, so assigning null when the
                    // field is already empty still raises the event.
                    _promocode = value ?? string.Empty;
                    OnPropertyChanged(nameof(Promocode));
                }
            }
        }

        /// <summary>
        /// Применён ли промокод к заказу.
        /// </summary>
        public bool IsPromocodeActivated
        {
            get => _isPromocodeActivated;
            set
            {
                if (_isPromocodeActivated != value)
                {
                    _isPromocodeActivated = value;
                    OnPropertyChanged(nameof(IsPromocodeActivated));
                    // Makes WPF re-query the CanExecute of bound commands once the flag has
                    // changed.
                    RefreshCommands();
                }
            }
        }

        /// <summary>
        /// Fetched on each access rather than cached, so later changes made to the order elsewhere
        /// are seen.
        /// </summary>
        private IOrder Order => PluginContext.Operations.GetOrderById(_orderId);

        public OrderGuestInfoModel() { }

        public OrderGuestInfoModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _orderId = orderId;
            ViewManager = viewManager;
            _onError = onError;
            _operationService = operationService;

            // The factory links ViewModel only after this constructor returns, which is why
            // RefreshCommands tolerates a null ViewModel.
            RunLoadingOperation(LoadGuestInfo);
        }

        /// <summary>
        /// Ввести баллы к списанию с клавиатуры iikoFront.
        /// </summary>
        public void ShowPointsKeyboard()
        {
            try
            {
                // The current count is the initial text; ViewModel.Window must already be set by
                // the factory, otherwise the exception is only logged.
                var text = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_points_count"), Points.ToString(), 6);

                // Cancelled or non-numeric input leaves Points as it was; parsed numbers still go
                // through the setter's range check.
                if (int.TryParse(text, out var points))
                {
                    Points = points;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Ввести промокод с клавиатуры iikoFront.
        /// </summary>
        public void ShowPromocodeKeyboard()
        {
            try
            {
                Promocode = KeyboardHelper.ShowKeyboard(ViewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_promo_code"), Promocode, 12);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Проверить промокод для гостя и, если он доступен, применить его к заказу.
        /// </summary>
        public void ActivatePromocode()
        {
            // Captured before the loading operation so later edits to the field do not change
            // which code is applied.
            var promocode = Promocode;

            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString("string_request_for_information_by_promo_code"));
                // Any status other than Default stops here without touching the order; GuestPhone
                // passes null when no phone is known.
                if (PromocodeHelper.CheckPromocode(promocode, GuestPhone) != PromocodeHelper.PromocodeStatus.Default)
                {
                    return;
                }

                SetLoadingMessage(CultureHelper.GetCultureString("string_application_of_promo_code"));
                Order.SetPromocodeData(promocode, _operationService);
                // Set only after the order holds the code, so the flag never shows a code that was
                // not applied.
                IsPromocodeActivated = true;

                PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_promo_code_has_been_applied"));
            });
        }

        /// <summary>
        /// Убрать промокод из окна и из заказа.
        /// </summary>
        public void RemovePromocode()
        {
            try
            {
                // The window is cleared before the order; if clearing the order throws, the window
                // stays cleared and the error is only logged.
                Promocode = string.Empty;
                IsPromocodeActivated = false;
                Order.ClearPromocodeData(_operationService);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Открыть профиль гостя.
        /// </summary>
        public void GoToProfile()
        {
            // Copied to a local so the generator uses the phone as it was when the button was
            // pressed.
            var phone = Phone;
            ShowView(() => GuestProfileView.Generator(phone, _orderId, ViewManager, _onError, _operationService));
        }

        /// <summary>
        /// Вернуться к выбору действия.
        /// </summary>
        public void GoToBack()
        {
            ShowView(() => ActionSelectorView.Generator(_orderId, ViewManager, _onError, _operationService));
        }

        /// <summary>
        /// Вернуться к заказу (закрыть окно).
        /// </summary>
        public void ToOrder()
        {
            // Dispatcher.Invoke lets this run from a non-UI thread; closing fires Closed, which
            // MvvmFactory wires to dispose this model.
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }

        /// <summary>
        /// Обработать отсканированный код: ссылку МТС Premium, код МТС Cashback, телефон, карту или промокод.
        /// </summary>
        /// <param name="value">Отсканированный код.</param>
        public void OnBarcodeScanned(string value)
        {
            RunLoadingOperation(() =>
            {
                // Fetched once so every branch works on the same order instance.
                var order = Order;
                var showPreferences = false;

                // The first matching validator wins, so a value that passes both the phone and the
                // card checks is handled as a phone; a value that matches none changes nothing,
                // and this window is simply reopened.
                if (new BonusLinkValidator().Validate(value).IsValid)
                {
                    // Only the bonus-link and cashback branches can ask for the preferences
                    // window.
                    showPreferences = BarcodeScannedHelper.OnBonusLinkScanned(value, order, _operationService, ViewManager);
                }
                else if (new CashbackBarcodeValidator().Validate(value).IsValid)
                {
                    showPreferences = BarcodeScannedHelper.OnCashbackBarcodeScanned(value, order, _operationService, ViewManager);
                }
                else if (new PhoneValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnPhoneCheckInScanned(value, order, _operationService, ViewManager);
                }
                else if (new CardNumberValidator().Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnCardCheckInScanned(value, order, _operationService, ViewManager);
                }
                else if (new PromocodeValidator(order.GetCheckinData()?.UserPhone).Validate(value).IsValid)
                {
                    BarcodeScannedHelper.OnPromocodeScanned(value, order, _operationService, ViewManager);
                }

                // МТС Premium и МТС Cashback выбираются в окне предпочтений, остальное видно здесь
                PluginContext.ViewSession.ShowView(() => showPreferences
                    ? AnonymousPreferencesView.Generator(_orderId, ViewManager, _onError, _operationService)
                    : OrderGuestInfoView.Generator(_orderId, ViewManager, _onError, _operationService));
            });
        }

        /// <summary>
        /// Maps a blank phone to null so promo code checks never receive an empty string.
        /// </summary>
        private string GuestPhone => string.IsNullOrWhiteSpace(Phone) ? null : Phone;

        /// <summary>
        /// Загрузить гостя из чекина заказа, его баланс из SailPlay, баллы и промокод заказа.
        /// </summary>
        private void LoadGuestInfo()
        {
            SetLoadingMessage(CultureHelper.GetCultureString("string_getting_information_about_guest"));

            var order = Order;
            var checkinData = order.GetCheckinData();
            // Without check-in data the fields stay empty and the points and promo code in the
            // order are left unchecked.
            if (checkinData == null)
            {
                return;
            }

            // The phone is preferred; the card code in OriginId is used only when the check-in has
            // no phone, e.g. an empty phone with card "123" looks the guest up by card code.
            var userId = string.IsNullOrWhiteSpace(checkinData.UserPhone)
                ? new KeyValuePair<UserIdParam, object>(UserIdParam.UserCardCode, checkinData.OriginId)
                : new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, checkinData.UserPhone);

            // Shown at once from the check-in; a successful lookup below replaces both values.
            Phone = checkinData.UserPhone;
            CardNumber = checkinData.OriginId;

            var userInfo = PluginContext.UserClient.GetUserInfo(userId)?.Data;
            // A null response and a non-success status are handled alike: an error naming the id
            // used, with name and balance left unchanged.
            if (userInfo?.Status != BaseSailPlayResponceContent.SuccessStatus)
            {
                PluginContext.Operations.AddErrorMessage(string.Format(
                    CultureHelper.GetCultureString("string_failed_to_get_information_about_user_number"), userId.Value));
            }
            else
            {
                Phone = userInfo.Phone;
                CardNumber = userInfo.CardNumber;
                // Blank parts are skipped, so a last and first name with no middle name gives
                // "Last First" with a single space.
                GuestName = string.Join(" ", new[] { userInfo.LastName, userInfo.FirstName, userInfo.MiddleName }
                    .Where(name => !string.IsNullOrWhiteSpace(name)));
                PointsBalance = userInfo.Points;
            }

            // Баллы, которые нельзя списать (другой гость, списание выключено), убираются из заказа
            var points = order.GetSailPlayPointsCount();
            // When the lookup failed the balance is unknown, so points are kept unless write-off
            // is disabled. Example: 200 points in the order and a balance of 150 resets both to 0.
            if (points != 0 && (!IsBonusWriteOffEnabled || (userInfo?.Status == BaseSailPlayResponceContent.SuccessStatus && points > PointsBalance)))
            {
                points = 0;
                order.SetSailPlayPointsCount(points, _operationService);
            }

            // Bypasses the setter so the reconciled value is neither re-validated nor written to
            // the order again; the event is raised by hand.
            _points = points;
            OnPropertyChanged(nameof(Points));

            // Промокод заказа проверяется для этого гостя; недоступный убирается
            var promocode = order.GetPromocodeData();
            if (!string.IsNullOrWhiteSpace(promocode))
            {
                Promocode = promocode;
                IsPromocodeActivated = PromocodeHelper.CheckPromocode(promocode, GuestPhone) == PromocodeHelper.PromocodeStatus.Default;

                if (!IsPromocodeActivated)
                {
                    // Only the order is cleared; the window still shows the code, with
                    // IsPromocodeActivated false.
                    Order.ClearPromocodeData(_operationService);
                }
            }

            // Run at the end so that commands reflect all the values just loaded.
            RefreshCommands();
        }

        /// <summary>
        /// Показать другое окно плагина вместо этого.
        /// </summary>
        private void ShowView(Func<System.Windows.Window> generator)
        {
            try
            {
                // A failed switch is only logged, and this window stays open.
                PluginContext.ViewSession.ShowView(generator);
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Перепроверить доступность команд окна.
        /// </summary>
        private void RefreshCommands()
        {
            // Does nothing until the factory has linked the view model and window; Invoke runs the
            // requery on the window's UI thread.
            ViewModel?.Window?.Dispatcher.Invoke(() => CommandManager.InvalidateRequerySuggested());
        }
    }
}
