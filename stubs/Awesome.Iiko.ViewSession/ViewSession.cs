// Stand-in for the Awesome.Iiko.ViewSession library (not available here): one plug-in window at a time on a
// UI thread of its own, written from how Plugin.SailPlay calls it.
using Awesome.Iiko.ViewSession.Enums;
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;

namespace Awesome.Iiko.ViewSession.Enums
{
    /// <summary>К какому процессу прикрепляются окна.</summary>
    public enum ProcessAttachingType
    {
        CurrentAppDomainProcess
    }
}

namespace Awesome.Iiko.ViewSession
{
    /// <summary>Сессия окон плагина.</summary>
    public interface IViewSession
    {
        /// <summary>Текущее окно или null.</summary>
        Window CurrentView { get; }

        /// <summary>Закрывает текущее окно и показывает новое; ждёт, пока окна сессии не закроются.</summary>
        void ShowView(Func<Window> viewFactory);

        /// <summary>Закрывает текущее окно.</summary>
        void Close();
    }

    /// <summary>Сессия окон на собственном потоке UI.</summary>
    public class ViewSession : IViewSession
    {
        private readonly ManualResetEventSlim _closed = new ManualResetEventSlim(true);
        private Dispatcher _dispatcher;

        public ViewSession(ProcessAttachingType attachingType)
        {
        }

        public Window CurrentView { get; private set; }

        public void ShowView(Func<Window> viewFactory)
        {
            var dispatcher = GetDispatcher();
            _closed.Reset();
            dispatcher.Invoke(() =>
            {
                var previous = CurrentView;
                var view = viewFactory();
                CurrentView = view;
                view.Closed += (sender, e) =>
                {
                    if (CurrentView == view)
                    {
                        CurrentView = null;
                        _closed.Set();
                    }
                };
                previous?.Close();
                view.Show();
            });

            if (!dispatcher.CheckAccess())
            {
                _closed.Wait();
            }
        }

        public void Close()
        {
            var view = CurrentView;
            view?.Dispatcher.Invoke(view.Close);
        }

        private Dispatcher GetDispatcher()
        {
            lock (_closed)
            {
                if (_dispatcher == null)
                {
                    var started = new ManualResetEventSlim();
                    var thread = new Thread(() =>
                    {
                        _dispatcher = Dispatcher.CurrentDispatcher;
                        started.Set();
                        Dispatcher.Run();
                    });
                    thread.SetApartmentState(ApartmentState.STA);
                    thread.IsBackground = true;
                    thread.Start();
                    started.Wait();
                }

                return _dispatcher;
            }
        }
    }
}
