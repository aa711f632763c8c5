using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using System;
using System.Windows;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Controls
{
    /// <summary>
    /// Панель подарка MTS Cashback: товар (префикс, название, размер, цена) и кнопка добавления его в заказ;
    /// скрыта, когда товар не задан.
    /// </summary>
    public partial class GiftPanel
    {
        /// <summary>
        /// Свойство зависимости <see cref="ProductId"/>.
        /// </summary>
        public static readonly DependencyProperty ProductIdProperty = DependencyProperty.Register(
            nameof(ProductId), typeof(Guid?), typeof(GiftPanel), new PropertyMetadata(null, OnProductIdChanged));

        /// <summary>
        /// Свойство зависимости <see cref="AddCommand"/>.
        /// </summary>
        public static readonly DependencyProperty AddCommandProperty = DependencyProperty.Register(
            nameof(AddCommand), typeof(ICommand), typeof(GiftPanel), new PropertyMetadata(null));

        /// <summary>
        /// Идентификатор товара-подарка.
        /// </summary>
        public Guid? ProductId
        {
            get => (Guid?)GetValue(ProductIdProperty);
            set => SetValue(ProductIdProperty, value);
        }

        /// <summary>
        /// Команда добавления подарка в заказ (параметр — идентификатор товара).
        /// </summary>
        public ICommand AddCommand
        {
            get => (ICommand)GetValue(AddCommandProperty);
            set => SetValue(AddCommandProperty, value);
        }

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="GiftPanel"/>.
        /// </summary>
        public GiftPanel()
        {
            InitializeComponent();
            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// Показывает товар-подарок или скрывает панель.
        /// </summary>
        private static void OnProductIdChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var panel = (GiftPanel)d;
            var productId = (Guid?)e.NewValue;
            var product = productId.HasValue ? Product.Parse(productId.Value) : null;

            panel.Visibility = product == null ? Visibility.Collapsed : Visibility.Visible;
            panel.PrefixTextBlock.Text = product?.Prefix;
            panel.NameTextBlock.Text = product?.Name;
            panel.SizeTextBlock.Text = product?.Size;
            panel.PriceTextBlock.Text = product?.Price.ToString("0.00");
        }
    }
}
