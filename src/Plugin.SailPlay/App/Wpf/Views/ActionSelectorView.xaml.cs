/*
 * Builds the action-selector window from a view, a model and a view model, which
 * MvvmFactory.CreateWindow joins. The model gets the order id, the view manager, the error
 * callback and an operation service; when no service is passed, it gets PluginContext.Operations.
 */
using System;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для ActionSelectorView.xaml
    /// </summary>
    public partial class ActionSelectorView
    {
        public BarcodeScanner BarcodeScanner { get; private set; }

        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="orderId"></param>
        /// <param name="viewManager"></param>
        /// <param name="onError"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(
            Guid orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new ActionSelectorView();
            var model = new ActionSelectorModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new ActionSelectorViewModel();

            // The scanner is made from the view and the model's OnBarcodeScanned before the window
            // is created, and is kept in BarcodeScanner.
            view.BarcodeScanner = new BarcodeScanner(view, model.OnBarcodeScanned);

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public ActionSelectorView()
        {
            InitializeComponent();
            // The language dictionary is set after InitializeComponent, once the XAML content has
            // been loaded.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
