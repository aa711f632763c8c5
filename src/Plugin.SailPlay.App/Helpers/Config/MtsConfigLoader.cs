/*
 * Loads the MTS configuration from mts_config.xml through the base loader, which may copy
 * base.mts_config.xml or a default into place. If the loaded token is blank, LocationId and
 * AuthorizationToken are filled from an embedded JSON list. The first entry matching the host
 * terminal id wins; failing that, the first entry matching the terminals group id is used. The
 * result is always saved.
 */
using Clients.MtsPremium.Models;
using Plugin.SailPlay.App.Helpers.MtsAuthorization.Models;
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Загрузчик конфиг файла плагина MTS
    /// </summary>
    internal sealed class MtsConfigLoader : BaseConfigLoader<MtsConfig>
    {
        /// <inheritdoc/>
        protected override string BaseConfigFileName => "base.mts_config.xml";

        /// <inheritdoc/>
        protected override string ConfigFileName => "mts_config.xml";

        /// <summary>
        /// Загружает конфигурацию клиента MTS
        /// </summary>
        /// <returns>Конфигурация клиента MTS</returns>
        public override MtsConfig Load()
        {
            var result = base.Load();

            //Внешний конфиг может не содержать всех параметров.
            if (string.IsNullOrWhiteSpace(result.AuthorizationToken))
            {
                // Guid.ToString gives the lowercase hyphenated form. The OrdinalIgnoreCase
                // comparison below still matches ids written in uppercase in the embedded data.
                var terminalId = PluginContext.Operations.GetHostTerminal().Id.ToString();

                //По тернминалу
                var authenticationData = GetAuthenticationData()
                    .FirstOrDefault(item => item.TerminalId.Equals(terminalId, StringComparison.OrdinalIgnoreCase));

                if (authenticationData is not null)
                {
                    // Both fields are overwritten by the matched entry, including a LocationId
                    // that was already set in the file.
                    result.LocationId = authenticationData.LocationId;
                    result.AuthorizationToken = authenticationData.AuthorizationToken;
                }
                else
                {
                    //По группе терминалов
                    terminalId = PluginContext.Operations.GetHostTerminalsGroup().Id.ToString();
                    // This is reached only when no entry matches the individual terminal. The
                    // group id is then tried against the same list.
                    authenticationData = GetAuthenticationData()
                        .FirstOrDefault(item => item.TerminalId.Equals(terminalId, StringComparison.OrdinalIgnoreCase));

                    if (authenticationData is not null)
                    {
                        result.LocationId = authenticationData.LocationId;
                        result.AuthorizationToken = authenticationData.AuthorizationToken;
                    }
                }
            }

            // Saving even when nothing changed writes any filled-in token back to disk. On the
            // next Load the token is no longer blank, so the lookup is skipped.
            Save(result);

            return result;
        }

        /// <inheritdoc/>
        protected override MtsConfig GetDefaultConfig()
        {
            return MtsConfig.Default;
        }

        /// <summary>
        /// Возвращает данные аутентификации из ресурсов сборки плагина.
        /// </summary>
        /// <returns>Коллекция данных аутентификации для внешнего сервиса</returns>
        public IEnumerable<MtsClientData> GetAuthenticationData()
        {
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                var resourceName = "Plugin.SailPlay.App.Helpers.MtsAuthorization.data.json";

                // If the resource is missing, GetManifestResourceStream returns null and the
                // StreamReader constructor throws. The catch then logs it and returns an empty
                // sequence.
                using var stream = assembly.GetManifestResourceStream(resourceName);
                using var reader = new StreamReader(stream);

                return JsonConvert.DeserializeObject<List<MtsClientData>>(reader.ReadToEnd());
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting authorization data from resources: {ErrorMessage}", e.Message);
                return Enumerable.Empty<MtsClientData>();
            }
        }
    }
}
