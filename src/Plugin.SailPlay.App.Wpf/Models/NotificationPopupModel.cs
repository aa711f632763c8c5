/*
 * Holds the text shown in a notification popup and raises PropertyChanged whenever it changes, so
 * a bound view updates.
 */
using Plugin.SailPlay.App.Extensions;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.ViewModels;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Models
{
    public class NotificationPopupModel : BaseModel
    {
        private string _notificationText;

        public string NotificationText
        {
            get { return _notificationText; }
            set
            {
                // Setting the same text again raises no change notification.
                if (_notificationText != value)
                {
                    _notificationText = value;
                    OnPropertyChanged(nameof(NotificationText));
                }
            }
        }

        public NotificationPopupModel()
        { }

        public NotificationPopupModel(string notificationText)
        {
            // Assigned through the property so the first value also raises PropertyChanged.
            NotificationText = notificationText;
        }
    }
}
