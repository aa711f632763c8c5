namespace Plugin.SailPlay.App.Wpf.ViewModels;

using System;
using Base;
using Models;

/// <summary> Вью-модель для окна <see cref="ActionSelectorModel" />. </summary>
public class ActionSelectorViewModel : BaseViewModel
{
	/// <summary> Вариант использования. </summary>
	public enum ActionSelectorButton
	{
		/// <summary> Начисление бонусов. </summary>
		Checkin,

		/// <summary> Использование промокода. </summary>
		Promocode,

		/// <summary> Покупка за бонусы. </summary>
		ToOrder,
	}

	/// <summary> Последняя нажатая кнопка. </summary>
	public ActionSelectorButton? LastPressedButton
	{
		// The last pressed button is kept in the app cache under the order id, so it outlives this
		// view model instance. Without a model the getter returns null.
		get => Model is null
			? null
			: PluginContext.AppCache.Get<ActionSelectorButton?>(Model.OrderId.ToString());
		// Each write sets an absolute expiry 20 minutes from the moment of writing. After that the
		// getter yields null again.
		set => PluginContext.AppCache.Add(Model?.OrderId.ToString(), value, new()
		{
			AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(20)
		});
	}

	/// <summary> Модель. </summary>
	public new ActionSelectorModel? Model => base.Model as ActionSelectorModel;

	/// <summary> Идентификатор гостя. </summary>
	public string GuestId =>
		Model is null ||
		Model.OrderCheckinData is null
			? "???"
			: string.IsNullOrWhiteSpace(Model.OrderCheckinData.UserPhone)
				? (string.IsNullOrWhiteSpace(Model.OrderCheckinData.OriginId) ? "???" : Model.OrderCheckinData.OriginId)
				: Model.OrderCheckinData.UserPhone;

	/// <summary> Можно ли закрыть окно? </summary>
	public bool Closable =>
		!(string.IsNullOrWhiteSpace(Model?.OrderPromocode) &&
		  string.IsNullOrWhiteSpace(Model?.OrderCheckinData?.UserPhone) &&
		  string.IsNullOrWhiteSpace(Model?.OrderCheckinData?.OriginId));

	/// <summary> Использованный промокод. </summary>
	public string Promocode => string.IsNullOrWhiteSpace(Model?.OrderPromocode)
		? "???"
		: Model.OrderPromocode;

	/// <summary> Есть ли администратор в контексте. </summary>
	public bool IsEmptyViewManager => Model?.ViewManager is null;

	/// <summary> Команда перехода к окну регистрации / информации по гостю. </summary>
	public RelayCommand GuestRegistrationCommand =>
		new(_ => Model!.GoToRegistrationPopUp());

	/// <summary> Команда перехода к окну регистрации новой карты. </summary>
	public RelayCommand NewCardCommand =>
		new(_ => Model!.GoToNewCardPopUp());

	/// <summary> Команда перехода к окну начисления. </summary>
	public RelayCommand CheckinCommand =>
		new(_ =>
		{
			Model!.GoToCheckInPopUp();
			// This runs only after navigation returns, so a throwing GoToCheckInPopUp leaves the
			// previous button in the cache.
			SetLastPressedButton(ActionSelectorButton.Checkin);
		});

	/// <summary> Команда перехода к окну использования промокода. </summary>
	public RelayCommand PromocodeCommand =>
		new(_ =>
		{
			Model!.GoToPromocodePopUp();
			// Recorded after navigation, as in the check-in command.
			SetLastPressedButton(ActionSelectorButton.Promocode);
		});

	/// <summary> Команда открытия окна покупки за бонусы. </summary>
	public RelayCommand ToOrderCommand =>
		new(_ =>
		{
			Model!.ToOrder();
			// Recorded after ToOrder returns, as in the check-in command.
			SetLastPressedButton(ActionSelectorButton.ToOrder);
		});

	/// <summary> Команда закрытия окна. </summary>
	public RelayCommand CloseCommand =>
		new(_ => Model!.Close());

	/// <summary>
	/// This is the single place where commands record the pressed button, and it goes through the
	/// cached property setter.
	/// </summary>
	internal void SetLastPressedButton(ActionSelectorButton button) =>
		LastPressedButton = button;
}
