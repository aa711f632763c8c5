using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    /// <summary>
    /// Базовая модель окна настройки: ввод с клавиатуры iikoFront и закрытие окна.
    /// </summary>
    public abstract class ConfiguratorModel : BaseModel
    {
        private readonly IViewManager _viewManager;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="ConfiguratorModel"/>.
        /// </summary>
        /// <param name="viewManager">Интерфейс iikoFront (клавиатура).</param>
        protected ConfiguratorModel(IViewManager viewManager)
        {
            _viewManager = viewManager;
        }

        /// <summary>
        /// Не применять настройки.
        /// </summary>
        internal void Cancel() => Close();

        /// <summary>
        /// Показать клавиатуру для ввода значения.
        /// </summary>
        /// <param name="titleKey">Ключ строки заголовка.</param>
        /// <param name="value">Текущее значение.</param>
        /// <returns>Введённое значение.</returns>
        protected string ShowKeyboard(string titleKey, string value)
        {
            return KeyboardHelper.ShowKeyboard(_viewManager, ViewModel.Window, CultureHelper.GetCultureString(titleKey), value);
        }

        /// <summary>
        /// Закрыть окно.
        /// </summary>
        protected void Close()
        {
            ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
        }
    }
}
