using System.ComponentModel;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Базовая вью-модель окна.
    /// </summary>
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private BaseModel _model;

        /// <summary>
        /// Событие изменения свойства.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Модель окна.
        /// </summary>
        public BaseModel Model
        {
            get => _model;
            set
            {
                if (_model != null)
                {
                    _model.PropertyChanged -= OnModelPropertyChanged;
                }

                _model = value;

                if (_model != null)
                {
                    _model.PropertyChanged += OnModelPropertyChanged;
                }

                OnPropertyChanged(string.Empty);
            }
        }

        /// <summary>
        /// Окно.
        /// </summary>
        public Window Window { get; set; }

        /// <summary>
        /// Сообщение о загрузке модели.
        /// </summary>
        public string LoadingMessage => _model?.LoadingMessage;

        /// <summary>
        /// Сообщает об изменении свойства.
        /// </summary>
        /// <param name="propertyName">Имя свойства.</param>
        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(e.PropertyName);
        }
    }
}
