using System.Windows;
using System.Windows.Media;

namespace Plugin.SailPlay.App.Wpf.Controls.NotificationBar
{
    /// <summary>
    /// Панель уведомления: заголовок и текст, цвет по типу уведомления; скрыта, когда уведомления нет.
    /// </summary>
    public partial class NotificationBar
    {
        /// <summary>
        /// Тип уведомления.
        /// </summary>
        public enum NotificationType
        {
            /// <summary> Нет уведомления (панель скрыта). </summary>
            None,

            /// <summary> Информация. </summary>
            Information,

            /// <summary> Предупреждение. </summary>
            Warning,

            /// <summary> Ошибка. </summary>
            Error
        }

        /// <summary>
        /// Свойство зависимости <see cref="Type"/>.
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            nameof(Type), typeof(NotificationType), typeof(NotificationBar),
            new PropertyMetadata(NotificationType.None, OnTypeChanged));

        /// <summary>
        /// Свойство зависимости <see cref="Title"/>.
        /// </summary>
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            nameof(Title), typeof(string), typeof(NotificationBar), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Свойство зависимости <see cref="Text"/>.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            nameof(Text), typeof(string), typeof(NotificationBar), new PropertyMetadata(string.Empty));

        /// <summary>
        /// Тип уведомления.
        /// </summary>
        public NotificationType Type
        {
            get => (NotificationType)GetValue(TypeProperty);
            set => SetValue(TypeProperty, value);
        }

        /// <summary>
        /// Заголовок уведомления.
        /// </summary>
        public string Title
        {
            get => (string)GetValue(TitleProperty);
            set => SetValue(TitleProperty, value);
        }

        /// <summary>
        /// Текст уведомления.
        /// </summary>
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="NotificationBar"/>.
        /// </summary>
        public NotificationBar()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Показывает или скрывает панель и выбирает её цвет по типу уведомления.
        /// </summary>
        private static void OnTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var bar = (NotificationBar)d;
            var type = (NotificationType)e.NewValue;

            bar.Visibility = type == NotificationType.None ? Visibility.Collapsed : Visibility.Visible;
            bar.BarBorder.Background = type switch
            {
                NotificationType.Error => Brushes.LightCoral,
                NotificationType.Warning => Brushes.Khaki,
                _ => Brushes.LightSkyBlue
            };
        }
    }
}
