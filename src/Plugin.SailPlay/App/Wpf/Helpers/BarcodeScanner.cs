/*
 * Ties a serial-port barcode reader to a window's lifetime: the port opens on Loaded with settings
 * from BarcodeScannerConfigLoader and closes on Closed. Incoming characters are accumulated until
 * a CR or LF, trimmed, and each non-empty code is posted to the window's dispatcher for the
 * handler. A failed open is only logged, which leaves the scanner inactive for that window.
 */
using Plugin.SailPlay.App.Helpers.Config;
using Serilog;
using System;
using System.IO.Ports;
using System.Text;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Helpers
{
    /// <summary>
    /// Сканер штрихкодов на последовательном порту: пока окно открыто, передаёт каждый считанный код обработчику.
    /// </summary>
    public class BarcodeScanner
    {
        private readonly Window _window;
        private readonly Action<string> _onScanned;
        private readonly StringBuilder _buffer = new StringBuilder();
        /// <summary>
        /// Set only after Open succeeds, so Close has nothing to release when opening failed.
        /// </summary>
        private SerialPort _port;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="BarcodeScanner"/>.
        /// </summary>
        /// <param name="window">Окно, пока открыто которое, читаются коды.</param>
        /// <param name="onScanned">Обработчик считанного кода (вызывается в потоке окна).</param>
        public BarcodeScanner(Window window, Action<string> onScanned)
        {
            _window = window ?? throw new ArgumentNullException(nameof(window));
            _onScanned = onScanned;

            _window.Loaded += (sender, e) => Open();
            _window.Closed += (sender, e) => Close();
        }

        /// <summary>
        /// Открывает порт сканера по настройкам из конфига.
        /// </summary>
        private void Open()
        {
            // Declared outside the try so the error log can still report the port name when
            // loading worked but opening failed.
            BarcodeScannerConfig config = null;

            try
            {
                config = new BarcodeScannerConfigLoader().Load();

                var port = new SerialPort(config.PortName, config.BaudRate, Parity.None, config.DataBits, config.StopBits);
                port.DataReceived += OnDataReceived;
                port.Open();

                _port = port;
            }
            catch (Exception e)
            {
                Log.Error(e, "Failed to open the barcode scanner port {PortName}: {ErrorMessage}", config?.PortName, e.Message);
            }
        }

        /// <summary>
        /// Закрывает порт сканера.
        /// </summary>
        private void Close()
        {
            var port = _port;
            // The field is cleared before closing, so a second Close finds null and returns.
            _port = null;

            if (port == null)
            {
                return;
            }

            try
            {
                port.DataReceived -= OnDataReceived;
                port.Close();
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);
            }
        }

        /// <summary>
        /// Собирает пришедшие данные в строки и передаёт каждую непустую строку обработчику.
        /// </summary>
        private void OnDataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                // DataReceived is raised on a secondary thread, so the buffer is locked and the
                // handler is marshalled to the dispatcher.
                var data = ((SerialPort)sender).ReadExisting();

                lock (_buffer)
                {
                    foreach (var symbol in data)
                    {
                        // A code may span several events and only CR or LF ends it: "12" then
                        // "34\r\n" yields "1234" at CR, and the LF then produces an empty code
                        // that is skipped.
                        if (symbol != '\r' && symbol != '\n')
                        {
                            _buffer.Append(symbol);
                            continue;
                        }

                        var code = _buffer.ToString().Trim();
                        _buffer.Clear();

                        if (code.Length > 0 && _onScanned != null)
                        {
                            // BeginInvoke queues the call without blocking this thread, and each
                            // iteration captures its own code.
                            _window.Dispatcher.BeginInvoke(new Action(() => _onScanned(code)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}
