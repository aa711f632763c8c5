/*
 * Creates a window from a model built on an address string, a new view model and this view, all
 * combined by MvvmFactory.CreateWindow.
 */
using System.Windows.Controls;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Models.Config;
using Plugin.SailPlay.App.Wpf.ViewModels.Config;
using Plugin.SailPlay.App.Wpf.Base;

namespace Plugin.SailPlay.App.Wpf.Views.Config
{
    /// <summary>
    /// Логика взаимодействия для CheckingPointSaleDataView.xaml
    /// </summary>
    public partial class CheckingPointSaleDataView
    {
        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(string address)
        {
            var view = new CheckingPointSaleDataView();
            // The address goes straight to the model with no checking here, so null or empty
            // strings reach it unchanged.
            var model = new CheckingPointSaleDataModel(address);
            var viewModel = new CheckingPointSaleDataViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public CheckingPointSaleDataView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML-built content exists before the
            // view's language dictionary is set.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
