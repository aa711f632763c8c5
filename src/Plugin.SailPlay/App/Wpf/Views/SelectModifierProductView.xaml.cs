/*
 * Builds the window for choosing a product for a group modifier. Generator gives the model the
 * group modifier, the new order product stub, the order, the error callback, an edit session and
 * an operation service. It then combines that model, an empty view model and this view through
 * MvvmFactory.CreateWindow.
 */
using System;
using System.Windows.Controls;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.UI;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для SelectModifierProductView.xaml
    /// </summary>
    public partial class SelectModifierProductView
    {
        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="groupModifier"></param>
        /// <param name="product"></param>
        /// <param name="order"></param>
        /// <param name="onError"></param>
        /// <param name="session"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(
            IGroupModifier groupModifier,
            INewOrderProductItemStub product,
            IOrder order,
            Action<Exception> onError,
            IEditSession session,
            IOperationService operationService)
        {
            var view = new SelectModifierProductView();
            // Unlike the other views' generators, operationService gets no
            // PluginContext.Operations fallback here, so whatever is passed, including null,
            // reaches the model unchanged. The session and product stub are also forwarded as they
            // are.
            var model = new SelectModifierProductModel(groupModifier, product, order, onError, session, operationService);
            var viewModel = new SelectModifierProductViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public SelectModifierProductView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML content exists when the language
            // dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
