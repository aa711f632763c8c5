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
    /// Логика взаимодействия для PluginConfiguratorView.xaml
    /// </summary>
    public partial class PluginConfiguratorView
    {
        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="viewManager"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(IViewManager viewManager)
        {
            var view = new PluginConfiguratorView();
            // The view manager is handed to the model unchanged, with no null fallback, so a null
            // value reaches the model as it is.
            var model = new PluginConfiguratorModel(viewManager);
            var viewModel = new PluginConfiguratorViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public PluginConfiguratorView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML-built content exists before the
            // language dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
