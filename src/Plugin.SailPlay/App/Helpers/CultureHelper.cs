using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Clients.MtsPremium.Extensions;
using Newtonsoft.Json;
using Serilog;

namespace Plugin.SailPlay.App.Helpers
{
    /// <summary>
    /// Помощник для работы с языком UI.
    /// </summary>
    public static class CultureHelper
    {
        /// <summary>
        /// {0} is the culture key; for example, "ru-RU" resolves to Strings.ru-RU.xaml in this
        /// assembly.
        /// </summary>
        private const string CultureStringsResPathFormat = "/Plugin.SailPlay;component/App/Wpf/Res/Strings/Strings.{0}.xaml";

        /// <summary>
        /// Cache of the last loaded dictionary, keyed by the culture key it was loaded for.
        /// </summary>
        private static string _lastLangKey = string.Empty;
        private static ResourceDictionary _lastResourceDictionary;

        /// <summary>
        /// Получить ключ текущей выбранной культуры.
        /// </summary>
        /// <example>ru-RU, en-US.</example>
        /// <returns>Ключ текущей выбранной культуры.</returns>
        public static string GetUICultureKey()
            => PluginContext.Operations.GetHostTerminalSettings()?.UICulture?.ToString();

        /// <summary>
        /// Получить справочник ресурсов по текущей культуре.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="ArgumentNullException"></exception>
        public static ResourceDictionary GetCultureResourceDictionary()
        {
            try
            {
                var recentLangKey = GetUICultureKey();
                // The dictionary is rebuilt only when the culture key differs from the last one
                // loaded. Otherwise the cached instance is shared by every caller.
                var langKeyHasChanged = _lastLangKey != recentLangKey;
                if (!langKeyHasChanged)
                {
                    return _lastResourceDictionary;
                }
                
                // The key is stored before loading. If loading then fails, later calls with the
                // same key return the en-US fallback from the catch block and do not retry.
                _lastLangKey = recentLangKey;
                
                var fileUri = new Uri(string.Format(CultureStringsResPathFormat, recentLangKey), UriKind.Relative);
                var resourceDictionary = new ResourceDictionary
                {
                    Source = fileUri
                };

                _lastResourceDictionary = resourceDictionary;
                return resourceDictionary;
            }
            catch (Exception)
            {
                // Any failure falls back to the en-US strings file, which is also cached.
                var fileUri = new Uri(string.Format(CultureStringsResPathFormat, "en-US"), UriKind.Relative);
                _lastResourceDictionary = new ResourceDictionary
                {
                    Source = fileUri
                };
                return _lastResourceDictionary;
            }
        }

        /// <summary>
        /// Получить локальный путь к выбранному языку.
        /// </summary>
        /// <returns>Путь к языку.</returns>
        public static string GetCultureUriPath()
            => GetCultureResourceDictionary().Source.OriginalString;

        /// <summary>
        /// Получить строку по ключу из выбранной по умолчанию культуры в интерфейсе.
        /// </summary>
        /// <param name="key">Ключ получения значения в файле культуры.</param>
        /// <returns>Значение ключа в файле культуры.</returns>
        public static string GetCultureString(string key)
            => GetCultureResourceDictionary()[key] as string;

        /// <summary>
        /// Установить локализационный словарь в окне.
        /// </summary>
        /// <param name="window">Окно интерфейса.</param>
        public static void SetLanguageDictionary(Window window)
        {
            SetLanguageDictionary(window.Resources);
        }

        /// <summary>
        /// Установить локализационный словарь в пользовательском элементе управления.
        /// </summary>
        /// <param name="userControl">Пользовательский элемент управления.</param>
        public static void SetLanguageDictionary(UserControl userControl)
        {
            SetLanguageDictionary(userControl.Resources);
        }

        /// <summary>
        /// Установить локализационный словарь.
        /// </summary>
        /// <param name="resourceDictionary">Хранилище локализации.</param>
        /// <exception cref="ArgumentNullException"></exception>
        public static void SetLanguageDictionary(ResourceDictionary resourceDictionary)
        {
            // A null dictionary is rejected up front; the Window and UserControl overloads pass
            // their Resources here.
            if (resourceDictionary == null)
            {
                throw new ArgumentNullException(nameof(resourceDictionary));
            }

            var parentCultureResourceDictionary = GetCultureResourceDictionary();

            var mergedDictionaries = resourceDictionary.MergedDictionaries;
            // Only merged dictionaries whose source contains "Strings." are treated as
            // localization dictionaries and overwritten.
            var cultureDictionaries = mergedDictionaries.Where(item => item.Source.OriginalString.Contains("Strings."));

            foreach (var cultureDictionary in cultureDictionaries)
            {
                foreach (string key in parentCultureResourceDictionary.Keys)
                {
                    string stringValue = null;

                    try
                    {
                        stringValue = parentCultureResourceDictionary[key] as string;
                        // Blank values are skipped so the control keeps its own text instead of
                        // showing an empty label.
                        if (!string.IsNullOrWhiteSpace(stringValue))
                        {
                            cultureDictionary[key] = stringValue;
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one key is logged and the loop continues with the remaining
                        // keys.
                        Log.Error(e, 
                            "Failed to set key {Key} to localized value {Value}: {ErrorMessage}",
                            key, 
                            stringValue, 
                            e.Message);
                    }
                }
            }
        }
    }
}
