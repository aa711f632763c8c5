using Plugin.SailPlay.App.Helpers;
using Serilog;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Базовая модель окна.
    /// </summary>
    public abstract class BaseModel : INotifyPropertyChanged, IDisposable
    {
        private string _loadingMessage;

        /// <summary>
        /// Событие изменения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Вью-модель окна.
        /// </summary>
        public BaseViewModel ViewModel { get; internal set; }

        /// <summary>
        /// Сообщение о загрузке, пока выполняется операция.
        /// </summary>
        public string LoadingMessage
        {
            get => _loadingMessage;
            private set
            {
                if (_loadingMessage != value)
                {
                    _loadingMessage = value;
                    OnPropertyChanged(nameof(LoadingMessage));
                }
            }
        }

        /// <summary>
        /// Сообщает об изменении свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Выполняет операцию вне потока UI, пока показано сообщение о загрузке.
        /// </summary>
        /// <param name="action">Операция.</param>
        protected void RunLoadingOperation(Action action)
        {
            Task.Run(() =>
            {
                try
                {
                    SetLoadingMessage(CultureHelper.GetCultureString("string_loading"));
                    action();
                }
                catch (Exception e)
                {
                    Log.Error(e, "The operation failed: {ErrorMessage}", e.Message);
                }
                finally
                {
                    ClearLoadingMessage();
                }
            });
        }

        /// <summary>
        /// Устанавливает сообщение о загрузке.
        /// </summary>
        /// <param name="message">Сообщение.</param>
        protected void SetLoadingMessage(string message)
        {
            LoadingMessage = message;
        }

        /// <summary>
        /// Убирает сообщение о загрузке.
        /// </summary>
        protected void ClearLoadingMessage()
        {
            LoadingMessage = null;
        }

        /// <summary>
        /// Освобождает ресурсы модели.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        /// <param name="disposing">Признак освобождения управляемых ресурсов.</param>
        protected virtual void Dispose(bool disposing)
        {
        }
    }
}
