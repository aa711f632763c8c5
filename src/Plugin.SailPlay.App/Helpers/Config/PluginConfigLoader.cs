/*
 * Replaces the base load order with its own chain. It reads sail_play_plugin_config.xml from the
 * configs directory; otherwise it uses a legacy config.json beside the assembly, then
 * base.sail_play_plugin_config.xml beside the assembly, then the default. Every fallback branch
 * saves its result into the configs directory, so the next Load takes the first branch. A file
 * that parses to null is replaced by the default config.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Models;
using System.IO;
using System.Reflection;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Загрузчик конфиг файла плагина
    /// </summary>
    internal sealed class PluginConfigLoader : BaseConfigLoader<PluginConfig>
    {
        /// <summary>
        /// Старый конфиг по умолчанию
        /// </summary>
        private const string BaseOldConfigFileName = "config.json";

        /// <inheritdoc/>
        protected override string BaseConfigFileName => "base.sail_play_plugin_config.xml";

        /// <inheritdoc/>
        protected override string ConfigFileName => "sail_play_plugin_config.xml";

        /// <summary>
        /// Загружает конфигурацию плагина
        /// </summary>
        /// <returns>Конфигурация плагина</returns>
        public override PluginConfig Load()
        {
            // This default is only returned by the last branch. The other branches replace it or
            // fall back to a fresh default.
            var pluginConfig = GetDefaultConfig();
            var configFilePath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);

            if (File.Exists(configFilePath))
            {
                // An existing file is returned as parsed and is not saved again.
                pluginConfig = File.ReadAllText(configFilePath).FromXml<PluginConfig>() ?? GetDefaultConfig();
                return pluginConfig;
            }

            configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseOldConfigFileName);
            if (File.Exists(configFilePath))
            {
                // The legacy file is read as JSON and saved as XML, which moves it into the
                // current format on first run.
                pluginConfig = File.ReadAllText(configFilePath).FromJson<PluginConfig>() ?? GetDefaultConfig();
                Save(pluginConfig);
                return pluginConfig;
            }

            configFilePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), BaseConfigFileName);
            if (File.Exists(configFilePath))
            {
                pluginConfig = File.ReadAllText(configFilePath).FromXml<PluginConfig>() ?? GetDefaultConfig();
                Save(pluginConfig);
                return pluginConfig;
            }

            Save(pluginConfig);
            return pluginConfig;
        }

        /// <inheritdoc/>
        protected override PluginConfig GetDefaultConfig()
        {
            return PluginConfig.Default;
        }
    }
}
