namespace Plugin.SailPlay.App.Wpf.ViewModels;

using System;
using System.Linq;
using System.Windows;
using Base;
using Controls.NotificationBar;
using Models;

/// <summary> Вью-модель окна промокода и предпочтений <see cref="AnonymousPreferencesModel" />. </summary>
internal class AnonymousPreferencesViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new AnonymousPreferencesModel? Model => base.Model as AnonymousPreferencesModel;

	/// <summary> Промокод. </summary>
	public string? Promocode
	{
		get => Model?.Promocode;
		set => Model!.Promocode = value;
	}

	/// <summary> Применён ли промокод. </summary>
	public bool IsPromocodeActivated => Model?.IsPromocodeActivated ?? false;

	/// <summary> Видимость товаров МТС Premium. </summary>
	public Visibility PremiumVisible => Model?.PremiumVisible ?? Visibility.Collapsed;

	/// <summary> Тип уведомления. </summary>
	public NotificationBar.NotificationType NotificationType => Model?.NotificationType ?? NotificationBar.NotificationType.None;

	/// <summary> Заголовок уведомления. </summary>
	public string? NotificationTitle => Model?.NotificationTitle;

	/// <summary> Текст уведомления. </summary>
	public string? NotificationText => Model?.NotificationText;

	/// <summary> Товар-подарок МТС Cashback. </summary>
	public Guid? CashbackGiftProductId => Model?.CashbackGiftProductId;

	/// <summary> Товары МТС Premium. </summary>
	public Guid PremiumProductId_0 => Model?.PremiumProductId_0 ?? Guid.Empty;
	public Guid PremiumProductId_1 => Model?.PremiumProductId_1 ?? Guid.Empty;
	public Guid PremiumProductId_2 => Model?.PremiumProductId_2 ?? Guid.Empty;
	public Guid PremiumProductId_3 => Model?.PremiumProductId_3 ?? Guid.Empty;
	public Guid PremiumProductId_4 => Model?.PremiumProductId_4 ?? Guid.Empty;
	public Guid PremiumProductId_5 => Model?.PremiumProductId_5 ?? Guid.Empty;
	public Guid PremiumProductId_6 => Model?.PremiumProductId_6 ?? Guid.Empty;

	/// <summary> Названия товаров МТС Premium (по порядку идентификаторов). </summary>
	public string?[] PremiumProductNames =>
		new[] { PremiumProductId_0, PremiumProductId_1, PremiumProductId_2, PremiumProductId_3, PremiumProductId_4, PremiumProductId_5, PremiumProductId_6 }
			.Select(id => App.Models.Product.Parse(id)?.Name)
			.ToArray();

	/// <summary> Команда ввода промокода с клавиатуры. </summary>
	public RelayCommand ShowPromocodeKeyboardCommand =>
		new(_ => Model?.ShowPromocodeKeyboard());

	/// <summary> Команда применения (отмены) промокода. </summary>
	public RelayCommand ActivatePromocodeCommand =>
		new(
			command: _ => Model?.Activate(),
			canExecute: _ => Model?.CanPromocodeActivate() ?? false);

	/// <summary> Команда очистки промокода. </summary>
	public RelayCommand ClearingInputCommand =>
		new(_ => Model?.ClearingInput());

	/// <summary> Команда добавления товара в заказ (параметр — идентификатор товара). </summary>
	public RelayCommand AddProductCommand =>
		new(
			command: productId => Model?.AddProduct(productId as Guid?),
			canExecute: productId => Model?.CanAddProduct(productId as Guid?) ?? false);

	/// <summary> Команда перехода к заказу. </summary>
	public RelayCommand ContinueCommand =>
		new(
			command: _ => Model?.ToOrder(),
			canExecute: _ => Model?.CanContinue() ?? false);

	/// <summary> Команда возврата к выбору действия. </summary>
	public RelayCommand BackCommand =>
		new(_ => Model?.GoToBackPopUp());

	public AnonymousPreferencesViewModel()
	{
		base.Model ??= new AnonymousPreferencesModel();
	}
}
