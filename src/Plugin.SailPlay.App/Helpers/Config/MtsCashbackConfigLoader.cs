using Clients.MtsCashback.Models;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Загрузчик конфиг файла плагина MTS CashBack
    /// </summary>
    internal sealed class MtsCashbackConfigLoader : BaseConfigLoader<MtsCashbackConfig>
    {
        /// <inheritdoc/>
        protected override string BaseConfigFileName => "base.mts_cashback_config.xml";

        /// <inheritdoc/>
        protected override string ConfigFileName => "mts_cashback_config.xml";

        /// <summary>
        /// Загружает конфигурацию клиента MTS Cashback
        /// </summary>
        /// <returns>Конфигурация клиента MTS Cashback</returns>
        public override MtsCashbackConfig Load()
        {
            // A base or saved file missing AuthorizationToken is replaced by the built-in
            // defaults.
            var result = base.Load();

            //Внешний конфиг может не содержать всех параметров.
            if (string.IsNullOrWhiteSpace(result.AuthorizationToken))
            {
                // Every other value read from the file is discarded here, and the defaults are
                // written back over the file.
                result = GetDefaultConfig();
                Save(result);
            }

            return result;
        }

        /// <inheritdoc/>
        protected override MtsCashbackConfig GetDefaultConfig()
        {
            return new MtsCashbackConfig
            {
                Server = "https://freecom-app.mts.ru/i/certificateservice",
                AuthorizationToken = "YOUR_MTS_CASHBACK_AUTHORIZATION_TOKEN",
            };
        }
    }
}
