using System.Xml.Serialization;
using Plugin.SailPlay.App.Interfaces;

namespace Plugin.SailPlay.App.Models
{
    /// <inheritdoc />
    public class PluginConfig : IPluginConfig
    {
        /// <summary>
        ///     Адрес сервера, где расположен файл со списком версий плагина.
        ///     <para>По умолчанию: <see langword="https://plugin.updates.example"/>.</para>
        /// </summary>
        [XmlElement] public string UpdateServer { get; set; }

        /// <summary>
        ///     Расширенное логирование.
        ///     <para>По умолчанию: <see langword="true"/>.</para>
        /// </summary>
        [XmlElement] public bool IsEnabledExtendedLogging { get; set; } = true;

        /// <summary>
        ///     Списание бонусов.
        ///     <para>По умолчанию: <see langword="true"/>.</para>
        /// </summary>
        [XmlElement] public bool EnabledBonusWriteOff { get; set; } = true;

        /// <summary>
        ///     Обработчик чека.
        ///     <para>По умолчанию: <see langword="true"/>.</para>
        /// </summary>
        [XmlElement] public bool EnabledChequeProcessor { get; set; } = true;

        /// <summary>
        ///     Подключить MTS Premium.
        ///     <para>По умолчанию: <see langword="true"/>.</para>
        /// </summary>
        [XmlElement] public bool EnabledMtsPremium { get; set; } = true;

        /// <summary>
        ///     Подключить MTS Cashback.
        ///     <para>По умолчанию: <see langword="true"/>.</para>
        /// </summary>
        [XmlElement] public bool EnabledMtsCashback { get; set; } = true;

        /// <summary>
        ///     Адрес сервера с SailPlay.
        ///     <para>По умолчанию: <see langword="https://sailplay.ru"/>.</para>
        /// </summary>
        [XmlElement] public string SailPlayServer { get; set; }

        /// <summary>
        ///     Десятичный код подразделения, по которому плагин определяет, какие заказы подходят под бизнес-логику.
        /// </summary>
        /// <remarks>Если равно 0, то интеграция работает для всех заведений.</remarks>
        [XmlElement] public int StoreDepartmentKey { get; set; }

        /// <summary>
        ///     Id подразделения, по которому плагин определяет, какие заказы подходят под бизнес-логику.
        /// </summary>
        [XmlElement] public int StoreDepartmentId { get; set; }

        /// <summary>
        ///     Пин.
        /// </summary>
        [XmlElement] public int PinCode { get; set; }

        /// <summary>
        ///     Тестовый конфиг.
        /// </summary>
        public static PluginConfig Default => new PluginConfig
        {
            UpdateServer = "https://plugin.updates.example",
            IsEnabledExtendedLogging = true,
            EnabledBonusWriteOff = false,
            EnabledMtsPremium = true,
            EnabledMtsCashback = true,
            EnabledChequeProcessor = true,
            SailPlayServer = "https://sailplay.ru",
            PinCode = 0,
            StoreDepartmentId = 0,
            StoreDepartmentKey = 0
        };
    }
}
