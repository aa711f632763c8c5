using Plugin.SailPlay.App.Extensions;
using System.IO;
using System.Reflection;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Базовый загрузчик конфигов
    /// </summary>
    /// <typeparam name="TConfig">Тип конфига</typeparam>
    public abstract class BaseConfigLoader<TConfig> where TConfig : class
    {
        /// <summary>
        /// Имя конфига по умолчанию
        /// </summary>
        protected abstract string BaseConfigFileName { get; }

        /// <summary>
        /// Иия конфига
        /// </summary>
        protected abstract string ConfigFileName { get; }

        /// <summary>
        /// Получить конфиг по умочанию
        /// </summary>
        protected abstract TConfig GetDefaultConfig();

        /// <summary>
        /// Получить конфиг в виде строки
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        protected virtual string GetConfigAsString(TConfig config)
        {
            return config.ToXml();
        }

        /// <summary>
        /// Получить конфиг как объект
        /// </summary>
        /// <param name="config"></param>
        /// <returns></returns>
        protected virtual TConfig GetConfigAsObject(string config)
        {
            return config.FromXml<TConfig>();
        }

        /// <summary>
        /// Получить путь до базового конфига
        /// </summary>
        /// <returns></returns>
        protected virtual string GetBaseConfigFilePath()
        {
            // A null or blank name disables the base-config step in Load.
            if (string.IsNullOrWhiteSpace(BaseConfigFileName))
                return null;

            var currentPath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            return Path.Combine(currentPath, BaseConfigFileName);
        }

        /// <summary>
        /// Получить путь до конфига
        /// </summary>
        protected virtual string GetConfigFilePath()
        {
            var configFilePath = PluginContext.Integration.GetConfigsDirectoryPath();
            return Path.Combine(configFilePath, ConfigFileName);
        }

        /// <summary>
        /// Загрузить конфиг
        /// </summary>
        public virtual TConfig Load()
        {
            // Precedence: the file in the configs directory is returned as read and is not
            // rewritten. Otherwise the base file next to the assembly is copied into the configs
            // directory. Otherwise the defaults are written there.
            var defaultConfig = GetDefaultConfig();

            var configFilePath = GetConfigFilePath();
            if (configFilePath is not null && File.Exists(configFilePath))
            {
                return GetConfigAsObject(File.ReadAllText(configFilePath));
            }

            configFilePath = GetBaseConfigFilePath();
            if (configFilePath is not null && File.Exists(configFilePath))
            {
                defaultConfig = GetConfigAsObject(File.ReadAllText(configFilePath));
                Save(defaultConfig);

                return defaultConfig;
            }

            Save(defaultConfig);
            return defaultConfig;
        }

        /// <summary>
        /// Cохранить конфиг
        /// </summary>
        /// <param name="config">Конфиг</param>
        public virtual void Save(TConfig config)
        {
            // Writes with ToXml directly, so overriding GetConfigAsString does not change the
            // saved format.
            File.WriteAllText(GetConfigFilePath(), config.ToXml());
        }
    }
}
