using Clients.MtsPremium.Extensions;
using RestSharp;
using System;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Помощник для получения информации о версии плагина.
    /// </summary>
    public static class PluginVersionHelper
    {
        /// <summary>
        /// Получить указанную версию по ссылке <paramref name="uri"/>.
        /// </summary>
        /// <param name="uri">Строка ссылки.</param>
        /// <param name="projectName">Имя проекта.</param>
        /// <param name="releaseType">Тип релиза.</param>
        /// <returns>Версия последнего обновления.</returns>
        public static string GetLastVersion(string uri, string projectName, string releaseType)
        {
            // new Uri throws on a malformed string before the try block of the overload, so this
            // call can throw.
            return GetLastVersion(new Uri(uri), projectName, releaseType);
        }

        /// <summary>
        /// Получить указанную версию по ссылке <paramref name="uri"/>.
        /// </summary>
        /// <param name="uri">Ссылка.</param>
        /// <param name="projectName">Имя проекта.</param>
        /// <param name="releaseType">Тип релиза.</param>
        /// <returns>Версия последнего обновления.</returns>
        public static string GetLastVersion(Uri uri, string projectName, string releaseType)
        {
            try
            {
                var client = new RestClient(uri);
                // Example: project "p" and release type "release" request
                // "p/plugin/release/version" relative to the server.
                var request = new RestRequest($"{projectName}/plugin/{releaseType}/version");
                var response = client.Execute(request, Log.Logger);
                // Any status other than 200, or no response at all, yields null rather than an
                // exception.
                if (response?.StatusCode != HttpStatusCode.OK)
                {
                    return null;
                }

                // Removes all whitespace and curly braces, so a body of "{ 1.2.3 }\n" becomes
                // "1.2.3".
                return Regex.Replace(response.Content, @"(([\s{}])*)", "");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred while getting the current version of the plugin: {ErrorMessage}", ex.Message);
                return null;
            }
        }
    }
}
