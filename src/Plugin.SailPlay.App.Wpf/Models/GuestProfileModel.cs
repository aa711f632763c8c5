/*
 * Edits the profile of a guest identified by phone number. The constructor loads the current birth
 * date, name and gender through UserClient.GetUserInfo, keyboard methods edit single fields, and
 * Save sends every field back with UpdateUser using the same phone as key. The birth date is held
 * as eight digits in day-month-year order, and CorrectBirthDate rewrites it as year-month-day for
 * validation and for the update request. With an order id, a successful save stores the response
 * as the order's check-in data and opens the guest info view; without one, the view session is
 * simply closed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using Clients.SailPlay.Enums;
using Clients.SailPlay.Params;
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Views;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models
{
    internal class GuestProfileModel : BaseModel
    {
        /// <summary>
        /// The key for both the load and the update request. It cannot change after construction.
        /// </summary>
        private readonly string _phone;

        /// <summary>
        /// Null means the profile is edited without an order, so Save closes the session instead of
        /// updating check-in data.
        /// </summary>
        private Guid? _orderId;
        private readonly IViewManager _viewManager;

        private readonly Action<Exception> _onError;
        private readonly IOperationService _operationService;

        private string _birthDate = string.Empty;
        public string BirthDate
        {
            get
            {
                return _birthDate;
            }
            set
            {
                if (_birthDate != value)
                {
                    _birthDate = value;
                    OnPropertyChanged(nameof(BirthDate));
                }
            }
        }

        /// <summary>
        /// Female is the default, and LoadUserInfo also maps NotSpecified to Female.
        /// </summary>
        private Gender _gender = Gender.Female;
        public Gender Gender
        {
            get
            {
                return _gender;
            }
            set
            {
                if (_gender != value)
                {
                    _gender = value;
                    OnPropertyChanged(nameof(Gender));
                }
            }
        }

        private string _firstName = string.Empty;
        public string FirstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (_firstName != value)
                {
                    _firstName = value;
                    OnPropertyChanged(nameof(FirstName));
                }
            }
        }

        private string _lastName = string.Empty;
        public string LastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (_lastName != value)
                {
                    _lastName = value;
                    OnPropertyChanged(nameof(LastName));
                }
            }
        }

        private string _middleName = string.Empty;
        public string MiddleName
        {
            get
            {
                return _middleName;
            }
            set
            {
                if (_middleName != value)
                {
                    _middleName = value;
                    OnPropertyChanged(nameof(MiddleName));
                }
            }
        }

        /// <summary>
        /// This assumes at least eight characters. For example, "25031990" gives "1990-03-25". A
        /// shorter value throws IndexOutOfRangeException, which IsValidDate catches. Blank gives
        /// null, and Save sends that null.
        /// </summary>
        public string CorrectBirthDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return null;

                var day = $"{_birthDate[0]}{_birthDate[1]}";
                var month = $"{_birthDate[2]}{_birthDate[3]}";
                var year = $"{_birthDate[4]}{_birthDate[5]}{_birthDate[6]}{_birthDate[7]}";
                return $"{year}-{month}-{day}";
            }
        }

        /// <summary>
        /// Rejects blank values, values longer than eight characters, values shorter than eight
        /// (through the index exception), impossible dates and dates not before now. For example,
        /// "31021990" becomes "1990-02-31", DateTime.Parse throws FormatException, and the result
        /// is false.
        /// </summary>
        public bool IsValidDate
        {
            get
            {
                if (string.IsNullOrWhiteSpace(_birthDate))
                    return false;

                if (_birthDate.Length > 8)
                    return false;

                try
                {
                    var birthDate = DateTime.Parse(CorrectBirthDate);
                    // The date is compared with the current local time, so today's date at
                    // midnight still counts as past.
                    return birthDate < DateTimeOffset.Now.DateTime;
                }
                catch (IndexOutOfRangeException)
                {
                    return false;
                }
                catch (FormatException)
                {
                    return false;
                }
            }
        }

        public GuestProfileModel() { }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public GuestProfileModel(string phone, Guid? orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            _operationService = operationService;
            _viewManager = viewManager;

            // With no view manager but with an order id, the action selector for that order is
            // shown before the profile is loaded.
            if (_viewManager == null && orderId != null)
                PluginContext.ViewSession.ShowView(() => ActionSelectorView.Generator((Guid)orderId, viewManager, onError, _operationService));

            _phone = phone;

            _orderId = orderId;
            _onError = onError;

            // The profile is loaded during construction. If the load fails, the fields keep their
            // defaults.
            RunLoadingOperation(() =>
            {
                SetLoadingMessage(CultureHelper.GetCultureString(@"string_getting_information_about_guest"));
                LoadUserInfo();
            });
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ShowBirthDateKeyboard()
        {
            try
            {
                var result = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window,
                    CultureHelper.GetCultureString("string_enter_guest_date_birth"), BirthDate, 10);
                // Dots are removed, so "25.03.1990" is stored as "25031990". A null result keeps
                // the previous birth date.
                result = result?.Replace(".", "");
                BirthDate = result ?? BirthDate;
                // An invalid date is not kept. The user sees an error and the field is reset to
                // empty.
                if (!IsValidDate)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString(@"string_invalid_date_entered"));
                    BirthDate = string.Empty;
                }
            }
            catch (Exception ex)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString(@"string_invalid_date_entered"));
                Log.Error(ex, ex.Message);
                BirthDate = string.Empty;
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ShowFirstNameKeyboard()
        {
            try
            {
                // The keyboard result is assigned directly, so whatever it returns, including
                // null, replaces the first name.
                FirstName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window,
                CultureHelper.GetCultureString("string_enter_guest_name"), FirstName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ShowLastNameKeyboard()
        {
            try
            {
                LastName = KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window,
                CultureHelper.GetCultureString("string_enter_guest_last_name"), LastName, 25);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        public void MaleSelect()
        {
            Gender = Gender.Male;
        }

        public void FemaleSelect()
        {
            Gender = Gender.Female;
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void ClosePopUp()
        {
            try
            {
                // Reports cancellation to the caller. The finally block closes the view session
                // even if the callback throws.
                _onError?.Invoke(new OperationCanceledException());
            }
            finally
            {
                PluginContext.ViewSession.Close();
            }
        }

        [SuppressMessage("Usage", "VSTHRD100:Обрабатывайте исключения в пустых функциях, запущенных асинхронно.")]
        public void Save()
        {
            RunLoadingOperation(() =>
            {

                SetLoadingMessage(CultureHelper.GetCultureString(@"string_saving_information_about_guest"));
                // Every field is sent, including empty strings and a null birth date. MiddleName
                // has no keyboard here, so it is sent as loaded.
                var updateResponse = PluginContext.UserClient.UpdateUser(
                        new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, _phone),
                        new Dictionary<UpdateUserParam, object>
                        {
                    {UpdateUserParam.UserBirthDate, CorrectBirthDate},
                    {UpdateUserParam.UserLastName, LastName},
                    {UpdateUserParam.UserFirstName, FirstName},
                    {UpdateUserParam.UserMiddleName, MiddleName},
                    {UpdateUserParam.UserGender, Gender}
                        });

                // On failure the error is shown, the order is left unchanged, and the user stays
                // on this view.
                if (updateResponse?.Data?.Status != Clients.SailPlay.Base.BaseSailPlayResponceContent.SuccessStatus)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString(@"string_failed_to_save_user_data"));
                    return;
                }

                if (_orderId == null)
                {
                    PluginContext.ViewSession.Close();
                    return;
                }

                // The update response, not the earlier lookup, becomes the order's check-in data.
                PluginContext
                    .Operations
                    .GetOrderById((Guid)_orderId)
                    .SetCheckinData(App.Models.CheckinData.Parse(updateResponse.Data), _operationService);

                PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator((Guid)_orderId, _viewManager, _onError, _operationService));
            });

        }

        [SuppressMessage("Design", "VSTHRD200:Используйте суффикс \"Async\" для асинхронных методов", Justification = "<Ожидание>")]
        private void LoadUserInfo()
        {

            // The lookup uses the phone given at construction. A failed lookup shows an error and
            // leaves the fields unchanged.
            var userInfoResponse = PluginContext.UserClient.GetUserInfo(
                new KeyValuePair<UserIdParam, object>(UserIdParam.UserPhone, _phone));

            if (userInfoResponse?.Data?.Status != Clients.SailPlay.Base.BaseSailPlayResponceContent.SuccessStatus)
            {
                PluginContext.Operations.AddErrorMessage(
                    string.Format(CultureHelper.GetCultureString(@"string_failed_to_get_information_about_user_number"), _phone));
                return;
            }

            // NotSpecified is shown as Female, so the next save sends Female for such a guest.
            Gender = userInfoResponse.Data.Sex == Gender.NotSpecified ? Gender.Female : userInfoResponse.Data.Sex;
            FirstName = userInfoResponse.Data.FirstName;
            LastName = userInfoResponse.Data.LastName;
            MiddleName = userInfoResponse.Data.MiddleName;

            // Formatted as ddMMyyyy so the value fits the eight-digit layout CorrectBirthDate
            // expects. A missing date becomes empty.
            BirthDate = userInfoResponse.Data.BirthDate?.ToString(@"ddMMyyyy") ?? string.Empty;
        }
    }
}
