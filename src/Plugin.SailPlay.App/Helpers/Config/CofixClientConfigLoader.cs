/*
 * Loads the Cofix client configuration. It first runs the base loader for cofix_config.xml, which
 * creates the file from an empty config if it is missing. Authentication data is then looked up
 * for the host terminals group: first in the embedded list, then in cofix_config.json. When data
 * is found, a new config is built from its token and URL. That token is checked with a probe
 * request, and the new config is returned whatever the check result. The built config is not saved
 * back to the XML file.
 */
using Clients.CofixDelivery.Models;
using Plugin.SailPlay.App.Helpers.CoffixAuthorization;
using RestSharp;
using Serilog;
using System.Net;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Загрузчик конфиг файла клиента Cofix
    /// </summary>
    internal sealed class CofixClientConfigLoader : BaseConfigLoader<CofixClientConfig>
    {
        /// <inheritdoc/>
        protected override string BaseConfigFileName => null;

        /// <inheritdoc/>
        protected override string ConfigFileName => "cofix_config.xml";

        /// <summary>
        /// Загружает конфигурацию клиента Cofix
        /// </summary>
        /// <returns>Конфигурация клиента Cofix</returns>
        public override CofixClientConfig Load()
        {
            var defaultConfig = base.Load();

            var terminalsGroupId = PluginContext.Operations.GetHostTerminalsGroup().Id;
            // This returns null when there is no embedded entry for the group, when the JSON
            // fallback is missing or lacks AccessToken or ApiUrl, or when any error occurs.
            var authenticationData = CoffixAuthorizationHelper.TryGetAuthenticationData(terminalsGroupId);
            if (authenticationData is not null)
            {
                Log.Information("Authorization token received.");
                Log.Information("HostTerminalsGroupID: {HostTerminalsGroupId}", terminalsGroupId);

                var configFileResult = new CofixClientConfig
                {
                    AccessToken = authenticationData.AccessToken,
                    ApiUrl = authenticationData.ApiUrl
                };

                // The probe asks the API for an order that should not exist. A NotFound reply
                // means the token was accepted, so any other status is logged as an incorrect
                // token.
                var restResponse = CoffixAuthorizationHelper.CheckToken(configFileResult);
                Log.Information("Check Token result: {StatusCode}", restResponse.StatusCode);
                if (restResponse.StatusCode != HttpStatusCode.NotFound)
                {
                    Log.Error("Incorrect token TerminalId:{TerminalId} {@RestResponse}",
                        terminalsGroupId, restResponse);
                }

                return configFileResult;
            }

            // This is the config read from cofix_config.xml by the base loader, not a bare
            // default.
            return defaultConfig;
        }

        /// <inheritdoc/>
        protected override CofixClientConfig GetDefaultConfig()
        {
            return new CofixClientConfig();
        }
    }
}
