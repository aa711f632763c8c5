/*
 * Binds the new-card popup to a NewCardModel. Phone, code, card number, resend text and the send
 * countdown pass through to the model, and commands forward to its methods. Registration is gated
 * by the model's CanNewCardRegistration. The constructor creates a model when none is set.
 */
namespace Plugin.SailPlay.App.Wpf.ViewModels;

using Validators;
using Base;
using Models;

internal class NewCardViewModel : BaseViewModel
{
	public new NewCardModel? Model => base.Model as NewCardModel;

	public int NumberSecondsBeforeSending
	{
		get => Model?.NumberSecondsBeforeSending ?? 0;
		set => Model!.NumberSecondsBeforeSending = value;
	}

	public string? Phone
	{
		get => Model?.Phone;
		set => Model!.Phone = value;
	}

	public string? Code
	{
		get => Model?.Code;
		set => Model!.Code = value;
	}

	public string? CardNumber
	{
		get => Model?.CardNumber;
		set => Model!.CardNumber = value;
	}

	public string? ResendButtonText
	{
		get => Model?.ResendButtonText;
		set => Model!.ResendButtonText = value;
	}

	public RelayCommand CloseCommand =>
		new(_ => Model?.ClosePopUp());

	public RelayCommand ShowPhoneKeyboardCommand =>
		new(_ => Model?.ShowPhoneKeyboard());

	public RelayCommand ShowSmsCodeKeyboardCommand =>
		new(_ => Model?.ShowSmsCodeKeyboard());

	public RelayCommand ShowCardNumberKeyboardCommand =>
		new(_ => Model?.ShowCardNumberKeyboard());

	/// <summary>
	/// Clearing is enabled for any non-empty phone, whitespace included.
	/// </summary>
	public RelayCommand ClearingInputCommand =>
		new(
			command: _ => Model?.ClearingInput(),
			canExecute: _ => !string.IsNullOrEmpty(Phone));

	/// <summary>
	/// Back is available only while the model carries an order id.
	/// </summary>
	public RelayCommand BackCommand =>
		new(
			command: _ => Model?.GoToBack(),
			canExecute: _ => Model?._orderId is not null);

	/// <summary>
	/// Sending a code requires the countdown to be at 0 and a phone accepted by PhoneValidator. A
	/// new validator is created on each check.
	/// </summary>
	public RelayCommand SendCodeButtonCommand =>
		new(
			command: _ => Model?.SendSmsCode(),
			canExecute: _ => NumberSecondsBeforeSending == 0 && new PhoneValidator().Validate(Phone).IsValid);

	/// <summary>
	/// Enablement is left entirely to the model; with no model attached the button stays disabled.
	/// </summary>
	public RelayCommand RegButtonCommand =>
		new(
			command: _ => Model?.NewCardRegistration(),
			canExecute: _ => Model?.CanNewCardRegistration() ?? false);

	public NewCardViewModel()
	{
		base.Model ??= new NewCardModel();
	}
}
