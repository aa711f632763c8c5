/*
 * Builds the window for a new card. Generator pairs this view and an empty view model with a model
 * that holds an optional order id, the view manager, the error callback and an operation service,
 * then combines them through MvvmFactory.CreateWindow.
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

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для NewCardView.xaml
    /// </summary>
    public partial class NewCardView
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
            var view = new NewCardView();
            // A null orderId is passed through to the model unchanged, while a null
            // operationService falls back to PluginContext.Operations.
            var model = new NewCardModel(orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new NewCardViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public NewCardView()
        {
            InitializeComponent();
            // This runs after InitializeComponent, so the XAML content exists when the language
            // dictionary is applied.
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
