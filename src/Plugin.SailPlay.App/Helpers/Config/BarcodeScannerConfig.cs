using System.IO.Ports;
using System.Xml.Serialization;

namespace Plugin.SailPlay.App.Helpers.Config
{
    /// <summary>
    /// Для хранения настроек сканера штрихкодов.
    /// </summary>
    public class BarcodeScannerConfig
    {
        /// <summary>
        /// Имя порта
        /// </summary>
        [XmlElement] public string PortName { get; set; }

        /// <summary>
        /// Скорость порта
        /// </summary>
        [XmlElement] public int BaudRate { get; set; }

        /// <summary>
        /// Биты данных
        /// </summary>
        [XmlElement] public int DataBits { get; set; }

        /// <summary>
        /// Стоп биты
        /// </summary>
        [XmlElement] public StopBits StopBits { get; set; }

        /// <summary>
        /// Конфиг по умочанию
        /// </summary>
        public static BarcodeScannerConfig Default => new BarcodeScannerConfig
        {
            PortName = "COM1",
            BaudRate = 9600,
            DataBits = 8,
            StopBits = StopBits.One
        };
    }
}
