/*
 * Binds the guest check-in popup to a GuestCheckinModel. Input values and enable flags are read
 * from and written straight through to the model, and each command forwards to a model method. The
 * setters dereference the model with `!`, so they need a model to be present. The constructor
 * creates one when none is set.
 */
namespace Plugin.SailPlay.App.Wpf.ViewModels;

using App.Helpers;
using Validators;
using Base;
using Models;

internal class GuestCheckinViewModel : BaseViewModel
{
	public new GuestCheckinModel? Model => base.Model as GuestCheckinModel;

	public string? Phone
	{
		get => Model?.Phone;
		set => Model!.Phone = value;
	}

	public string? CardNumber
	{
		get => Model?.CardNumber;
		set => Model!.CardNumber = value;
	}

	public bool IsPhoneEnabled
	{
		get => Model?.IsPhoneEnabled ?? false;
		set => Model!.IsPhoneEnabled = value;
	}

	public bool IsCardNumberEnabled
	{
		get => Model?.IsCardNumberEnabled ?? false;
		set => Model!.IsCardNumberEnabled = value;
	}

	/// <summary>
	/// With no ViewManager the popup shows only the scan-card hint and SecondHintText is empty;
	/// with one, both description strings are used.
	/// </summary>
	public string FirstHintText =>
		Model?.ViewManager is null
			? CultureHelper.GetCultureString("string_to_check_in_scan_guest_card")
			: CultureHelper.GetCultureString("string_guest_check_in_description");

	public string SecondHintText =>
		Model?.ViewManager is null
			? string.Empty
			: CultureHelper.GetCultureString("string_guest_check_in_description_second");

	public RelayCommand ShowPhoneKeyboardCommand =>
		new(_ => Model?.ShowPhoneKeyboard());

	public RelayCommand ShowCardNumberKeyboardCommand =>
		new(_ => Model?.ShowCardNumberKeyboard());

	public RelayCommand ClosePopUpCommand =>
		new(_ => Model?.ClosePopUp());

	public RelayCommand ClearingInputCommand =>
		new(_ => Model?.ClearingInputs());

	public RelayCommand GoToBackPopUpCommand =>
		new(_ => Model?.GoToBackPopUp());

	/// <summary>
	/// Enabled when the phone passes PhoneValidator or the card number is not blank, so either
	/// identifier alone is enough. A new command and validator are built on each read.
	/// </summary>
	public RelayCommand GoToUserInfoCommand
	{
		get => new RelayCommand(
			command: _ => Model?.GoToUserInfo(),
			canExecute: _ => new PhoneValidator().Validate(Phone).IsValid || !string.IsNullOrWhiteSpace(CardNumber));
	}

	public GuestCheckinViewModel()
	{
		base.Model ??= new GuestCheckinModel();
	}
}
