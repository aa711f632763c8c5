using Clients.CofixDelivery.Clients;
using Clients.CofixDelivery.Models;
using Clients.MtsPremium.Extensions;
using RestSharp;
using RestSharp.Serializers.NewtonsoftJson;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Plugin.SailPlay.App.Helpers.CoffixAuthorization.Models;

namespace Plugin.SailPlay.App.Helpers.CoffixAuthorization
{
    /// <summary>
    /// Хелпер для работы с данными авторизации Cofix.
    /// </summary>
    public static class CoffixAuthorizationHelper
    {
        private const string configPath = "cofix_config.json";

        #region Token

        /// <summary>
        /// Проверяет валидность токена для Cofix API.
        /// </summary>
        /// <param name="cofixClientConfig">Конфигурация клиента Cofix.</param>
        /// <returns>Ответ сервера.</returns>
        public static RestResponse<CofixOrder> CheckToken(ICofixClientConfig cofixClientConfig)
        {
            // Callers treat HttpStatusCode.NotFound for this request as proof that the token is
            // accepted. Any other status is reported as an incorrect token.
            var client = new RestClient(cofixClientConfig.ApiUrl)
            {
                Authenticator = new DeliveryClientAuthenticator(cofixClientConfig)
            }.UseNewtonsoftJson();

            var request = new RestRequest
            {
                Resource = string.Format("/orders/{0}", 99999999),
                Method = Method.Get,
            };

            return client.Execute<CofixOrder>(request, Log.Logger);
        }

        #endregion

        #region Authentication Data
        /// <summary>
        /// Возвращает все данные аутентификации из ресурсов сборки плагина.
        /// </summary>
        /// <returns>Коллекция данных аутентификации для внешних сервисов</returns>
        public static IEnumerable<CoffixClientData> GetAuthenticationData()
        {
            // Any failure, such as a missing resource or invalid JSON, is logged and returns an
            // empty sequence instead of throwing.
            try
            {
                var assembly = Assembly.GetExecutingAssembly();
                // This must match the manifest name of the embedded data.json, or the stream is
                // null and the empty fallback applies.
                var resourceName = "Plugin.SailPlay.App.Helpers.CoffixAuthorization.data.json";

                using var stream = assembly.GetManifestResourceStream(resourceName);
                using var reader = new StreamReader(stream);

                return JsonConvert.DeserializeObject<List<CoffixClientData>>(reader.ReadToEnd());
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while getting authorization data from resources: {ErrorMessage}", e.Message);
                return Enumerable.Empty<CoffixClientData>();
            }
        }

        /// <summary>
        /// Возвращает данные аутентификации из ресурсов сборки плагина для указанного <see cref="Guid terminalsGroupId"/> если они есть.
        /// </summary>
        /// <returns>Данные аутентификации для внешнего сервиса</returns>
        public static CoffixClientData GetAuthenticationData(Guid terminalsGroupId)
        {
            // Re-reads the embedded resource on every call. Returns null when no entry has this
            // TerminalId.
            return GetAuthenticationData().FirstOrDefault(item => item.TerminalId == terminalsGroupId);
        }

        /// <summary>
        /// Пытается вернуть данные аутентификации из ресурсов сборки плагина для указанного <see cref="Guid terminalsGroupId"/>, если они есть.
        /// </summary>
        /// <returns>Данные аутентификации для внешнего сервиса</returns>
        public static CoffixClientData TryGetAuthenticationData(Guid terminalsGroupId)
        {
            // An embedded entry always wins. cofix_config.json in the configs directory is read
            // only when no embedded entry exists.
            try
            {
                var authenticationData = GetAuthenticationData(terminalsGroupId);

                // Если у нас нету данных для терминала в логике то пробуем считать из файла
                if (authenticationData == null)
                {
                    var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(),
                        configPath);
                    if (File.Exists(configFilePath))
                    {
                        var configFileResult = JsonConvert.DeserializeObject<CoffixClientData>(File.ReadAllText(configFilePath));

                        // The file's TerminalId is not compared. The file is accepted only when
                        // both AccessToken and ApiUrl are non-blank, otherwise the result is null.
                        return configFileResult is not null
                               && !string.IsNullOrWhiteSpace(configFileResult.AccessToken)
                               && !string.IsNullOrWhiteSpace(configFileResult.ApiUrl) ? configFileResult : null;
                    }

                    return null;
                }

                return authenticationData;
            }
            catch (Exception e)
            {
                // Any exception, including JSON parse errors, is logged and turned into null.
                Log.Error(e, "An error occurred while trying to get authorization data: {ErrorMessage}", e.Message);
                return null;
            }
        }

        #endregion
    }
}
