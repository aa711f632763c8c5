/*
 * Backs the SailPlay settings window, which edits the server address, the point of sale's pin code
 * and the store department id and key. The constructor loads these values from the saved config on
 * a background task. Apply saves nothing until SailPlay accepts a login with the entered values
 * and the cashier confirms, in a dialog, the point-of-sale address SailPlay returns. Only then
 * does it save, drop the cached "SailPlayConfig" entry and close. A failed login, a declined
 * dialog or an error keeps the window open and leaves the stored config unchanged.
 */
using Clients.SailPlay.Base;
using Clients.SailPlay.Models;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Plugin.SailPlay.App.Wpf.Views.Config;
using Resto.Front.Api.UI;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Модель окна настройки SailPlay.
    /// </summary>
    public class SailPlayConfiguratorModel : ConfiguratorModel
    {
        private string _server;
        private string _pinCode;
        private string _storeDepartmentId;
        private string _storeDepartmentKey;

        /// <summary>
        /// Адрес сервера SailPlay.
        /// </summary>
        public string Server
        {
            get => _server;
            set
            {
                if (_server != value)
                {
                    _server = value;
                    OnPropertyChanged(nameof(Server));
                }
            }
        }

        /// <summary>
        /// Пин-код кассовой точки.
        /// </summary>
        public string PinCode
        {
            get => _pinCode;
            set
            {
                if (_pinCode != value)
                {
                    _pinCode = value;
                    OnPropertyChanged(nameof(PinCode));
                }
            }
        }

        /// <summary>
        /// Id подразделения.
        /// </summary>
        public string StoreDepartmentId
        {
            get => _storeDepartmentId;
            set
            {
                if (_storeDepartmentId != value)
                {
                    _storeDepartmentId = value;
                    OnPropertyChanged(nameof(StoreDepartmentId));
                }
            }
        }

        /// <summary>
        /// Ключ подразделения.
        /// </summary>
        public string StoreDepartmentKey
        {
            get => _storeDepartmentKey;
            set
            {
                if (_storeDepartmentKey != value)
                {
                    _storeDepartmentKey = value;
                    OnPropertyChanged(nameof(StoreDepartmentKey));
                }
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="SailPlayConfiguratorModel"/>.
        /// </summary>
        /// <param name="viewManager">Интерфейс iikoFront (клавиатура).</param>
        public SailPlayConfiguratorModel(IViewManager viewManager)
            : base(viewManager)
        {
            RunLoadingOperation(() =>
            {
                var config = new SailPlayConfigLoader().Load();
                Server = config.Server;
                PinCode = config.PinCode;
                StoreDepartmentId = config.StoreDepartmentId;
                StoreDepartmentKey = config.StoreDepartmentKey;
            });
        }

        #region Methods

        /// <summary>
        /// Ввести адрес сервера с клавиатуры.
        /// </summary>
        internal void ShowServerKeyboard() => Server = ShowKeyboard("string_server", Server);

        /// <summary>
        /// Ввести пин-код с клавиатуры.
        /// </summary>
        internal void ShowPinCodeKeyboard() => PinCode = ShowKeyboard("string_pin_code", PinCode);

        /// <summary>
        /// Ввести Id подразделения с клавиатуры.
        /// </summary>
        internal void ShowStoreDepartmentIdKeyboard() =>
            StoreDepartmentId = ShowKeyboard("string_store_department_id", StoreDepartmentId);

        /// <summary>
        /// Ввести ключ подразделения с клавиатуры.
        /// </summary>
        internal void ShowStoreDepartmentKeyKeyboard() =>
            StoreDepartmentKey = ShowKeyboard("string_store_department_key", StoreDepartmentKey);

        /// <summary>
        /// Применить настройки: войти в SailPlay, подтвердить адрес кассовой точки, сохранить и закрыть окно.
        /// </summary>
        internal void Apply()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    // Built from the four window fields instead of loaded, so it can be tried at
                    // login before anything is written; any property not set here keeps its
                    // default in what Save receives.
                    var config = new SailPlayConfig
                    {
                        Server = Server,
                        PinCode = PinCode,
                        StoreDepartmentId = StoreDepartmentId,
                        StoreDepartmentKey = StoreDepartmentKey
                    };

                    var response = PluginContext.LoginClient.Login(config);
                    // A null response or null Data gives a null status for this comparison; any
                    // status other than SuccessStatus stops Apply here with nothing saved.
                    if (response?.Data?.Status != BaseSailPlayResponceContent.SuccessStatus)
                    {
                        // The text shows SailPlay's own Message when Data carries one, otherwise
                        // the response's ErrorMessage, inserted into the localized login-failed
                        // string.
                        PluginContext.Operations.AddErrorMessage(string.Format(
                            CultureHelper.GetCultureString("string_sailplay_login_failed"),
                            response?.Data?.Message ?? response?.ErrorMessage));
                        return;
                    }

                    // Apply runs on a background task, so the dialog is created and shown through
                    // the window's dispatcher, which blocks this task until the dialog closes and
                    // hands back its result.
                    var confirmed = ViewModel.Window.Dispatcher.Invoke(() =>
                    {
                        var dialog = CheckingPointSaleDataView.Generator(response.Data.Address);
                        // Owned by the settings window, so the dialog stays on top of it.
                        dialog.Owner = ViewModel.Window;
                        return dialog.ShowDialog();
                    });

                    // ShowDialog returns a nullable bool; only true continues, so false or null
                    // ends Apply with nothing saved.
                    if (confirmed != true)
                    {
                        return;
                    }

                    new SailPlayConfigLoader().Save(config);
                    // Removed right after the save succeeds; if Save throws, the cached entry is
                    // left as it was.
                    PluginContext.AppCache.Remove("SailPlayConfig");

                    Close();
                }
                catch (Exception e)
                {
                    // Exceptions from the login, the dialog or the save are logged and shown in
                    // iikoFront, and the window stays open.
                    Log.Error(e, e.Message);
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        #endregion Methods
    }
}
