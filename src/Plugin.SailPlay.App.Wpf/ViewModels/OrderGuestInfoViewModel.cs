namespace Plugin.SailPlay.App.Wpf.ViewModels;

using Base;
using Models;

/// <summary> Вью-модель окна информации о госте заказа <see cref="OrderGuestInfoModel" />. </summary>
internal class OrderGuestInfoViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new OrderGuestInfoModel? Model => base.Model as OrderGuestInfoModel;

	/// <summary> Телефон гостя. </summary>
	public string? Phone => Model?.Phone;

	/// <summary> Номер карты гостя. </summary>
	public string? CardNumber => Model?.CardNumber;

	/// <summary> ФИО гостя. </summary>
	public string? GuestName => Model?.GuestName;

	/// <summary> Баланс баллов гостя. </summary>
	public int PointsBalance => Model?.PointsBalance ?? 0;

	/// <summary> Разрешено ли списание баллов. </summary>
	public bool IsBonusWriteOffEnabled => Model?.IsBonusWriteOffEnabled ?? false;

	/// <summary> Баллы к списанию. </summary>
	public int Points
	{
		get => Model?.Points ?? 0;
		set => Model!.Points = value;
	}

	/// <summary> Промокод. </summary>
	public string? Promocode
	{
		get => Model?.Promocode;
		set => Model!.Promocode = value;
	}

	/// <summary> Применён ли промокод. </summary>
	public bool IsPromocodeActivated => Model?.IsPromocodeActivated ?? false;

	/// <summary> Команда ввода баллов с клавиатуры. </summary>
	public RelayCommand ShowPointsKeyboardCommand =>
		new(_ => Model?.ShowPointsKeyboard());

	/// <summary> Команда ввода промокода с клавиатуры. </summary>
	public RelayCommand ShowPromocodeKeyboardCommand =>
		new(
			command: _ => Model?.ShowPromocodeKeyboard(),
			canExecute: _ => !IsPromocodeActivated);

	/// <summary> Команда применения промокода. </summary>
	public RelayCommand ActivatePromocodeCommand =>
		new(
			command: _ => Model?.ActivatePromocode(),
			canExecute: _ => !IsPromocodeActivated && !string.IsNullOrWhiteSpace(Promocode));

	/// <summary> Команда удаления промокода. </summary>
	public RelayCommand RemovePromocodeCommand =>
		new(
			command: _ => Model?.RemovePromocode(),
			canExecute: _ => IsPromocodeActivated || !string.IsNullOrEmpty(Promocode));

	/// <summary> Команда перехода к профилю гостя. </summary>
	public RelayCommand GoToProfileCommand =>
		new(
			command: _ => Model?.GoToProfile(),
			canExecute: _ => !string.IsNullOrWhiteSpace(Phone));

	/// <summary> Команда возврата к выбору действия. </summary>
	public RelayCommand BackCommand =>
		new(_ => Model?.GoToBack());

	/// <summary> Команда возврата к заказу. </summary>
	public RelayCommand ToOrderCommand =>
		new(_ => Model?.ToOrder());

	public OrderGuestInfoViewModel()
	{
		base.Model ??= new OrderGuestInfoModel();
	}
}
