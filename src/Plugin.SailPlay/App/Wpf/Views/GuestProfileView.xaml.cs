using System;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.UI;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для GuestProfileView.xaml
    /// </summary>
    public partial class GuestProfileView
    {
        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="phone">Телефон гостя.</param>
        /// <param name="orderId">Заказ, в котором выполнить чекин гостя после сохранения (если есть).</param>
        /// <param name="viewManager"></param>
        /// <param name="onError"></param>
        /// <param name="operationService"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(
            string phone,
            Guid? orderId,
            IViewManager viewManager,
            Action<Exception> onError,
            IOperationService operationService)
        {
            var view = new GuestProfileView();
            var model = new GuestProfileModel(phone, orderId, viewManager, onError, operationService ?? PluginContext.Operations);
            var viewModel = new GuestProfileViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        public GuestProfileView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
        }
    }
}
