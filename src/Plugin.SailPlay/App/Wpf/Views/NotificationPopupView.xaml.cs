/*
 * Shows a notification text in a popup window built by MvvmFactory.CreateWindow from a text model,
 * a view model and this view. The popup is closed through its button handler.
 */
using System.Windows;
using System.Windows.Controls;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Plugin.SailPlay.App.Wpf.Models;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для NotificationPopupView.xaml
    /// </summary>
    public partial class NotificationPopupView
    {
        public NotificationPopupView()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// Метод-генератор<br/>
        /// Является обязательным к использованию
        /// </summary>
        /// <param name="notificationText"></param>
        /// <returns></returns>
        public static System.Windows.Window Generator(string notificationText)
        {
            var view = new NotificationPopupView();
            // The notification text is the only data the popup receives, and it lives in the
            // model.
            var model = new NotificationPopupModel(notificationText);
            var viewModel = new NotificationPopupViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }

        /// <summary>
        /// Close is marshalled through the view's Dispatcher with Invoke, which runs it
        /// synchronously on the dispatcher's thread even if the handler is reached from another
        /// thread.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Dispatcher.Invoke(Close);
        }
    }
}
