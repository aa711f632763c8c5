/*
 * Starts and stops the SailPlay plug-in inside iikoFront. The constructor first points the global
 * Serilog logger at a daily file in the logs folder under the configs directory. It then builds
 * the Ninject controller, stores it in App.PluginContext.Controller and creates the event handlers
 * one by one. Dispose undoes this in reverse order: the handlers, then the controller, then the
 * log.
 */
using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.DependencyInjection.Modules;
using Plugin.SailPlay.App.Handlers;
using Resto.Front.Api;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;

namespace Plugin.SailPlay
{
    /// <summary>
    /// Плагин SailPlay для iikoFront.
    /// </summary>
    public sealed class SailPlayFrontPlugin : IFrontPlugin
    {
        /// <summary>
        /// A stack, so Dispose releases the handlers in reverse order of creation: the buttons
        /// handler first and the cafe session handler last.
        /// </summary>
        private readonly Stack<IDisposable> _handlers = new Stack<IDisposable>();
        private readonly NinjectController _controller;

        /// <summary>
        /// Запускает плагин: журнал, DI-контекст и обработчики событий.
        /// </summary>
        public SailPlayFrontPlugin()
        {
            Log.Logger = new LoggerConfiguration()
                .WriteTo.File(Path.Combine(Resto.Front.Api.PluginContext.Integration.GetConfigsDirectoryPath(), "logs", "sailplay-.log"),
                    rollingInterval: RollingInterval.Day)
                .CreateLogger();

            Log.Information("Plugin starting.");

            _controller = new NinjectController(new PluginContextModule());
            App.PluginContext.Controller = _controller;

            // If a handler's constructor throws, the handlers after it are not created. Those
            // already pushed stay on the stack, and Dispose still releases them.
            try
            {
                _handlers.Push(new CafeSessionEventsHandler());
                _handlers.Push(new CleaningEventsHandler());
                _handlers.Push(new DeliveryOrderHandler());
                _handlers.Push(new IikoBarcodeScannedHandler());
                _handlers.Push(new NavigatingScreenEventsHandler());
                _handlers.Push(new OrderEventsHandler());

                // Последним: кнопкам нужен WPF.
                _handlers.Push(new PluginButtonsEventsHandler());

                Log.Information("Plugin started.");
            }
            catch (Exception e)
            {
                Log.Error(e, "An error occurred while starting the plugin: {ErrorMessage}", e.Message);
            }
        }

        /// <summary>
        /// Останавливает плагин: отписывает обработчики и освобождает DI-контекст.
        /// </summary>
        public void Dispose()
        {
            while (_handlers.Count > 0)
            {
                _handlers.Pop().Dispose();
            }

            _controller.Dispose();

            Log.Information("Plugin stopped.");
            // Closing the logger last lets the stop message above reach the file.
            Log.CloseAndFlush();
        }
    }
}
