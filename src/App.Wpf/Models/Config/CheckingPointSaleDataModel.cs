using Plugin.SailPlay.App.Wpf.Base;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Модель кассовой точки.
    /// </summary>
    public class CheckingPointSaleDataModel : BaseModel
    {
        private string _address;

        /// <summary>
        /// Адрес кассовой точки.
        /// </summary>
        public string Address
        {
            get => _address;
            set
            {
                // Change is raised only for a different value, so assigning the same address does
                // not refresh bindings.
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged(nameof(Address));
                }
            }
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="CheckingPointSaleDataModel"/>.
        /// </summary>
        /// <param name="address">Адрес кассовой точки.</param>
        public CheckingPointSaleDataModel(string address)
        {
            // The initial address is set through the loading wrapper, not assigned directly, so
            // its change notification is raised inside that operation.
            RunLoadingOperation(() =>
            {
                Address = address;
            });
        }

        #region Methods

        /// <summary>
        /// Не применять настройки.
        /// </summary>
        internal void Cancel()
        {
            // Runs on the window's dispatcher, so it can be called from any thread. DialogResult
            // is set before Close so that the ShowDialog caller receives false.
            ViewModel.Window.Dispatcher.Invoke(() =>
                {
                    ViewModel.Window.DialogResult = false;
                    ViewModel.Window.Close();
                });
        }

        /// <summary>
        /// Применить настройки.
        /// </summary>
        internal void Apply()
        {
            // Same as Cancel, but the caller of ShowDialog receives true.
            ViewModel.Window.Dispatcher.Invoke(() =>
                {
                    ViewModel.Window.DialogResult = true;
                    ViewModel.Window.Close();
                });
        }
        #endregion Methods

        #region Overrided Methods

        /// <summary>
        /// Выполняет определяемые приложением задачи, связанные с удалением, высвобождением или сбросом неуправляемых ресурсов.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }

        #endregion Overrided Methods
    }
}
