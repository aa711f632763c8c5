/*
 * Loads the SailPlay configuration from sail_play_config.xml in the configs directory, falling
 * back to an empty config if parsing gives null. If the file does not exist, it builds the config
 * from the plugin config's pin code, server, and store department fields, converting each to a
 * string. In both cases the result is saved, so the XML file exists after the first call.
 */
using Plugin.SailPlay.App.Extensions;
using Clients.SailPlay.Models;
using System.IO;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Загрузчик конфиг файла плагина SailPlay
    /// </summary>
    internal sealed class SailPlayConfigLoader : BaseConfigLoader<SailPlayConfig>
    {
        /// <inheritdoc/>
        protected override string BaseConfigFileName => "base.sail_play_config.xml";

        /// <inheritdoc/>
        protected override string ConfigFileName => "sail_play_config.xml";

        /// <inheritdoc/>
        public override SailPlayConfig Load()
        {
            SailPlayConfig result;

            string configPath = Path.Combine(PluginContext.Integration.GetConfigsDirectoryPath(), ConfigFileName);

            if (File.Exists(configPath))
            {
                result = File.ReadAllText(configPath).FromXml<SailPlayConfig>() ?? GetDefaultConfig();
            }
            else
            {
                // Loading the plugin config here can itself write sail_play_plugin_config.xml,
                // because of that loader's fallback saves.
                var pluginConfig = new PluginConfigLoader().Load();
                result = new SailPlayConfig
                {
                    PinCode = pluginConfig.PinCode.ToString(),
                    Server = pluginConfig.SailPlayServer,
                    StoreDepartmentId = pluginConfig.StoreDepartmentId.ToString(),
                    StoreDepartmentKey = pluginConfig.StoreDepartmentKey.ToString()
                };
            }

            // A file that failed to parse is overwritten here by the empty default.
            Save(result);

            return result;
        }

        /// <inheritdoc/>
        protected override SailPlayConfig GetDefaultConfig()
        {
            return new SailPlayConfig();
        }
    }
}
