/*
 * Backs the MTS Premium settings window, which edits a location id and an authorization token and
 * shows whether MTS Premium answers for that location. The constructor loads both values from the
 * saved config and runs the access check, all on a background task through RunLoadingOperation.
 * Apply saves the edited values, drops the cached "MtsConfig" entry and checks access again. It
 * closes the window only when the check succeeds, so a failing setup leaves the window open with
 * AccessStatus at Fail.
 */
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Wpf.Enums;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Net;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Модель окна настройки MTS Premium.
    /// </summary>
    public class MtsPremiumConfiguratorModel : ConfiguratorModel
    {
        private string _locationId;
        private string _authorizationToken;
        private AccessStatus _accessStatus;

        /// <summary>
        /// Id заведения.
        /// </summary>
        public string LocationId
        {
            get => _locationId;
            set
            {
                if (_locationId != value)
                {
                    _locationId = value;
                    OnPropertyChanged(nameof(LocationId));
                }
            }
        }

        /// <summary>
        /// Токен авторизации.
        /// </summary>
        public string AuthorizationToken
        {
            get => _authorizationToken;
            set
            {
                if (_authorizationToken != value)
                {
                    _authorizationToken = value;
                    OnPropertyChanged(nameof(AuthorizationToken));
                }
            }
        }

        /// <summary>
        /// Результат проверки доступа к MTS Premium с сохранёнными настройками.
        /// </summary>
        public AccessStatus AccessStatus
        {
            get => _accessStatus;
            set
            {
                if (_accessStatus != value)
                {
                    _accessStatus = value;
                    OnPropertyChanged(nameof(AccessStatus));
                }
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="MtsPremiumConfiguratorModel"/>.
        /// </summary>
        /// <param name="viewManager">Интерфейс iikoFront (клавиатура).</param>
        public MtsPremiumConfiguratorModel(IViewManager viewManager)
            : base(viewManager)
        {
            RunLoadingOperation(() =>
            {
                var config = new MtsConfigLoader().Load();
                LocationId = config.LocationId;
                AuthorizationToken = config.AuthorizationToken;

                // Runs after both properties are set, since the check reads LocationId, so the
                // window reports the status of the saved settings without waiting for Apply.
                CheckAccess();
            });
        }

        #region Methods

        /// <summary>
        /// Ввести Id заведения с клавиатуры.
        /// </summary>
        internal void ShowLocationIdKeyboard() => LocationId = ShowKeyboard("string_location_id", LocationId);

        /// <summary>
        /// Ввести токен авторизации с клавиатуры.
        /// </summary>
        internal void ShowAuthorizationTokenKeyboard() =>
            AuthorizationToken = ShowKeyboard("string_authorization_token", AuthorizationToken);

        /// <summary>
        /// Применить настройки: сохранить, проверить доступ и при успехе закрыть окно.
        /// </summary>
        internal void Apply()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var loader = new MtsConfigLoader();
                    var config = loader.Load();
                    config.LocationId = LocationId;
                    config.AuthorizationToken = AuthorizationToken;
                    loader.Save(config);
                    // Removed after Save and before CheckAccess, in that order.
                    PluginContext.AppCache.Remove("MtsConfig");

                    CheckAccess();
                    // CheckAccess catches its own errors, so a failed check arrives here as Fail
                    // rather than in the catch below, and the window stays open.
                    if (AccessStatus == AccessStatus.Success)
                    {
                        Close();
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        /// <summary>
        /// Проверить доступ к MTS Premium (клиент строится по сохранённому конфигу).
        /// </summary>
        private void CheckAccess()
        {
            try
            {
                // Reset to None first, so while the request runs the window shows neither the
                // previous Success nor the previous Fail.
                AccessStatus = AccessStatus.None;
                // A blank or whitespace-only LocationId skips the request, and the null response
                // then yields Fail; for example, LocationId " " gives Fail with no call made.
                var response = string.IsNullOrWhiteSpace(LocationId)
                    ? null
                    : PluginContext.PremiumClient.GetLocationData(LocationId);

                // Only HTTP 200 counts as Success; any other status code, other 2xx codes
                // included, gives Fail.
                AccessStatus = response?.StatusCode == HttpStatusCode.OK ? AccessStatus.Success : AccessStatus.Fail;
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
                // Errors from the request are logged and mapped to Fail instead of propagating,
                // which lets Apply and the constructor's operation carry on.
                AccessStatus = AccessStatus.Fail;
            }
        }

        #endregion Methods
    }
}
