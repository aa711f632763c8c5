/*
 * Backs the plug-in settings window: five switches (extended logging, bonus write-off, cheque
 * processor, MTS Premium, MTS Cashback), two server addresses, the running assembly's version and
 * the latest version the update server reports. The constructor copies the seven editable values
 * from the saved plug-in config on a background task. When an update server is set, it also asks
 * that server for the latest release. Apply loads the config again, overwrites the same seven
 * values, saves it, drops the cached "PluginConfig" entry and closes the window. On error, Apply
 * logs, shows the message in iikoFront and leaves the window open.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Helpers.Config;
using Resto.Front.Api.UI;
using Serilog;
using System;
using System.Reflection;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Модель окна настройки плагина.
    /// </summary>
    public class PluginConfiguratorModel : ConfiguratorModel
    {
        /// <summary>
        /// Backing fields start at false and null until the constructor's background load assigns
        /// them, so bindings can see these defaults first.
        /// </summary>
        private bool _isEnabledExtendedLogging;
        private bool _enabledBonusWriteOff;
        private bool _enabledChequeProcessor;
        private bool _enabledMtsPremium;
        private bool _enabledMtsCashback;
        private string _updateServer;
        private string _sailPlayServer;
        /// <summary>
        /// Set only by the constructor's load, never by the keyboard methods.
        /// </summary>
        private string _lastVersion;

        /// <summary>
        /// Расширенное логирование.
        /// </summary>
        public bool IsEnabledExtendedLogging
        {
            get => _isEnabledExtendedLogging;
            set
            {
                // Every setter here follows one pattern: assign and raise PropertyChanged only
                // when the value differs, so reloading an identical config raises nothing.
                if (_isEnabledExtendedLogging != value)
                {
                    _isEnabledExtendedLogging = value;
                    OnPropertyChanged(nameof(IsEnabledExtendedLogging));
                }
            }
        }

        /// <summary>
        /// Списание бонусов.
        /// </summary>
        public bool EnabledBonusWriteOff
        {
            get => _enabledBonusWriteOff;
            set
            {
                if (_enabledBonusWriteOff != value)
                {
                    _enabledBonusWriteOff = value;
                    OnPropertyChanged(nameof(EnabledBonusWriteOff));
                }
            }
        }

        /// <summary>
        /// Обработчик чека.
        /// </summary>
        public bool EnabledChequeProcessor
        {
            get => _enabledChequeProcessor;
            set
            {
                if (_enabledChequeProcessor != value)
                {
                    _enabledChequeProcessor = value;
                    OnPropertyChanged(nameof(EnabledChequeProcessor));
                }
            }
        }

        /// <summary>
        /// Подключить MTS Premium.
        /// </summary>
        public bool EnabledMtsPremium
        {
            get => _enabledMtsPremium;
            set
            {
                if (_enabledMtsPremium != value)
                {
                    _enabledMtsPremium = value;
                    OnPropertyChanged(nameof(EnabledMtsPremium));
                }
            }
        }

        /// <summary>
        /// Подключить MTS Cashback.
        /// </summary>
        public bool EnabledMtsCashback
        {
            get => _enabledMtsCashback;
            set
            {
                if (_enabledMtsCashback != value)
                {
                    _enabledMtsCashback = value;
                    OnPropertyChanged(nameof(EnabledMtsCashback));
                }
            }
        }

        /// <summary>
        /// Адрес сервера со списком версий плагина.
        /// </summary>
        public string UpdateServer
        {
            get => _updateServer;
            set
            {
                if (_updateServer != value)
                {
                    _updateServer = value;
                    OnPropertyChanged(nameof(UpdateServer));
                }
            }
        }

        /// <summary>
        /// Адрес сервера SailPlay.
        /// </summary>
        public string SailPlayServer
        {
            get => _sailPlayServer;
            set
            {
                if (_sailPlayServer != value)
                {
                    _sailPlayServer = value;
                    OnPropertyChanged(nameof(SailPlayServer));
                }
            }
        }

        /// <summary>
        /// Версия плагина.
        /// </summary>
        public string PluginVersion { get; } = Assembly.GetExecutingAssembly().GetName().Version.ToString();

        /// <summary>
        /// Последняя версия плагина на сервере обновлений.
        /// </summary>
        public string LastVersion
        {
            get => _lastVersion;
            set
            {
                if (_lastVersion != value)
                {
                    _lastVersion = value;
                    OnPropertyChanged(nameof(LastVersion));
                }
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="PluginConfiguratorModel"/>.
        /// </summary>
        /// <param name="viewManager">Интерфейс iikoFront (клавиатура).</param>
        public PluginConfiguratorModel(IViewManager viewManager)
            : base(viewManager)
        {
            // The body runs on a thread-pool task, so these setters raise PropertyChanged off the
            // UI thread. An exception here is only logged by RunLoadingOperation, and the
            // properties not yet assigned keep their defaults.
            RunLoadingOperation(() =>
            {
                var config = new PluginConfigLoader().Load();
                IsEnabledExtendedLogging = config.IsEnabledExtendedLogging;
                EnabledBonusWriteOff = config.EnabledBonusWriteOff;
                EnabledChequeProcessor = config.EnabledChequeProcessor;
                EnabledMtsPremium = config.EnabledMtsPremium;
                EnabledMtsCashback = config.EnabledMtsCashback;
                // Assigned before the check below, which reads this property rather than
                // config.UpdateServer.
                UpdateServer = config.UpdateServer;
                SailPlayServer = config.SailPlayServer;

                // The version lookup is skipped for a blank address, leaving LastVersion null. It
                // happens only here, so editing UpdateServer later does not refresh LastVersion
                // until the window model is built again.
                if (!string.IsNullOrWhiteSpace(UpdateServer))
                {
                    // The query uses the simple name of the same assembly whose version fills
                    // PluginVersion, plus the "release" string, so the two versions shown refer to
                    // one assembly.
                    LastVersion = PluginVersionHelper.GetLastVersion(UpdateServer,
                        Assembly.GetExecutingAssembly().GetName().Name, "release");
                }
            });
        }

        #region Methods

        /// <summary>
        /// Ввести адрес сервера обновлений с клавиатуры.
        /// </summary>
        internal void ShowUpdateServerKeyboard() => UpdateServer = ShowKeyboard("string_update_server", UpdateServer);

        /// <summary>
        /// Ввести адрес сервера SailPlay с клавиатуры.
        /// </summary>
        internal void ShowSailPlayServerKeyboard() =>
            SailPlayServer = ShowKeyboard("string_sailplay_server", SailPlayServer);

        /// <summary>
        /// Применить настройки: сохранить и закрыть окно.
        /// </summary>
        internal void Apply()
        {
            RunLoadingOperation(() =>
            {
                try
                {
                    var loader = new PluginConfigLoader();
                    // The config is loaded afresh rather than kept from the constructor, and only
                    // the seven edited values are overwritten, so anything else the stored config
                    // holds is saved back as loaded.
                    var config = loader.Load();
                    config.IsEnabledExtendedLogging = IsEnabledExtendedLogging;
                    config.EnabledBonusWriteOff = EnabledBonusWriteOff;
                    config.EnabledChequeProcessor = EnabledChequeProcessor;
                    config.EnabledMtsPremium = EnabledMtsPremium;
                    config.EnabledMtsCashback = EnabledMtsCashback;
                    config.UpdateServer = UpdateServer;
                    config.SailPlayServer = SailPlayServer;
                    loader.Save(config);
                    // Removed only after Save succeeded; if Save throws, the cache entry and the
                    // window both stay.
                    PluginContext.AppCache.Remove("PluginConfig");

                    Close();
                }
                catch (Exception e)
                {
                    // Errors are logged and shown as an iikoFront error message, and the window is
                    // not closed, so the cashier can correct the values and apply again.
                    Log.Error(e, e.Message);
                    PluginContext.Operations.AddErrorMessage(e.Message);
                }
            });
        }

        #endregion Methods
    }
}
