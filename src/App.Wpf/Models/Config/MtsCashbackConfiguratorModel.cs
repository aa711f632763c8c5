/*
 * Backs the MTS Cashback settings window. The constructor loads the saved server address and
 * authorization token into two bindable properties on a background task. The keyboard methods
 * replace those values with what the cashier types. Apply writes them back and closes the window.
 * Loading and saving both run through RunLoadingOperation, so they happen off the UI thread while
 * the loading message is shown, and closing goes through the window's dispatcher.
 */
using Plugin.SailPlay.App.Helpers.Config;
using Resto.Front.Api.UI;
using Serilog;
using System;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Модель окна настройки MTS Cashback.
    /// </summary>
    public class MtsCashbackConfiguratorModel : ConfiguratorModel
    {
        private string _server;
        private string _authorizationToken;

        /// <summary>
        /// Адрес сервера MTS Cashback.
        /// </summary>
        public string Server
        {
            get => _server;
            set
            {
                // Notifies only on a real change, so loading a value equal to the current one
                // raises no PropertyChanged.
                if (_server != value)
                {
                    _server = value;
                    OnPropertyChanged(nameof(Server));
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
        /// Инициализирует экземпляр класса <see cref="MtsCashbackConfiguratorModel"/>.
        /// </summary>
        /// <param name="viewManager">Интерфейс iikoFront (клавиатура).</param>
        public MtsCashbackConfiguratorModel(IViewManager viewManager)
            : base(viewManager)
        {
            RunLoadingOperation(() =>
            {
                var config = new MtsCashbackConfigLoader().Load();
                Server = config.Server;
                AuthorizationToken = config.AuthorizationToken;
            });
        }

        #region Methods

        /// <summary>
        /// Ввести адрес сервера с клавиатуры.
        /// </summary>
        internal void ShowServerKeyboard() => Server = ShowKeyboard("string_server", Server);

        /// <summary>
        /// Ввести токен авторизации с клавиатуры.
        /// </summary>
        internal void ShowAuthorizationTokenKeyboard() =>
            AuthorizationToken = ShowKeyboard("string_authorization_token", AuthorizationToken);

        /// <summary>
        /// Применить настройки: сохранить и закрыть окно.
        /// </summary>
        internal void Apply()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var loader = new MtsCashbackConfigLoader();
                    // The loaded config is edited in place and saved, so whatever else it holds
                    // goes back to Save as it was loaded; only the server and token change.
                    var config = loader.Load();
                    config.Server = Server;
                    config.AuthorizationToken = AuthorizationToken;
                    loader.Save(config);

                    // Reached only if Save did not throw; on an exception the window stays open
                    // and the message is logged and shown as an iikoFront error.
                    Close();
                }
                catch (Exception e)
                {
                    Log.Error(e, e.Message);
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        #endregion Methods
    }
}
