using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Фабрика окон: связывает модель, вью-модель и представление.
    /// </summary>
    public static class MvvmFactory
    {
        /// <summary>
        /// Создать окно.
        /// </summary>
        /// <param name="model">Модель.</param>
        /// <param name="viewModel">Вью-модель.</param>
        /// <param name="view">Представление.</param>
        /// <returns>Окно с установленным контекстом данных.</returns>
        public static Window CreateWindow(BaseModel model, BaseViewModel viewModel, Window view)
        {
            viewModel.Model = model;
            viewModel.Window = view;
            model.ViewModel = viewModel;
            view.DataContext = viewModel;
            view.Closed += (sender, e) => model.Dispose();

            return view;
        }
    }
}
