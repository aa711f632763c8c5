/*
 * Builds the guest registration window. Generator creates the view, a model holding an optional
 * order id, the view manager, the error callback and an operation service, and an empty view
 * model. MvvmFactory.CreateWindow then combines the three into the window that is returned.
 */
using System;
using System.Windows.Controls;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Controls;
using Plugin.SailPlay.App.Wpf.Helpers;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для GuestRegistrationView.xaml
    /// </summary>
    public partial class GuestRegistrationView
    {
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
            Guid? orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new GuestRegistrationView();
            // orderId is nullable and is passed on as it is, so the model receives null when no
            // order is given. A null operationService is replaced by PluginContext.Operations.
            var model = new GuestRegistrationModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            // The view model is created empty; everything the window needs is given to the model.
            var viewModel = new GuestRegistrationViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public GuestRegistrationView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML content exists when the language
            // dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
