/*
 * Creates a configuration window by giving MvvmFactory.CreateWindow a model that holds the view
 * manager, a fresh view model and this view.
 */
using System.Windows.Controls;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.ViewModels.Config;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views.Config
{
    /// <summary>
    /// Логика взаимодействия для MtsCashbackConfiguratorView.xaml
    /// </summary>
    public partial class MtsCashbackConfiguratorView
    {
        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="viewManager"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(IViewManager viewManager)
        {
            var view = new MtsCashbackConfiguratorView();
            // The view manager is handed to the model unchanged, with no null fallback, unlike the
            // order-related views that substitute a default operation service.
            var model = new MtsCashbackConfiguratorModel(viewManager);
            var viewModel = new MtsCashbackConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public MtsCashbackConfiguratorView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML-built content exists before the
            // language dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
