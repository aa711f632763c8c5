/*
 * Binds the guest profile editor to a GuestProfileModel. Name and birth-date fields pass through
 * to the model, and keyboard, gender, close and save commands forward to its methods. The
 * constructor creates a model when none is set.
 */
namespace Plugin.SailPlay.App.Wpf.ViewModels;

using Base;
using Clients.SailPlay.Enums;
using Models;

internal class GuestProfileViewModel : BaseViewModel
{
	public new GuestProfileModel? Model => base.Model as GuestProfileModel;

	public string? BirthDate
	{
		get => Model?.BirthDate;
		set => Model!.BirthDate = value;
	}

	public Gender Gender
	{
		// Reads as Female when no model is attached, which leaves the male button enabled.
		get => Model?.Gender ?? Gender.Female;
		set => Model!.Gender = value;
	}

	public string? FirstName
	{
		get => Model?.FirstName;
		set => Model!.FirstName = value;
	}

	public string? LastName
	{
		get => Model?.LastName;
		set => Model!.LastName = value;
	}

	public string? MiddleName
	{
		get => Model?.MiddleName;
		set => Model!.MiddleName = value;
	}

	public RelayCommand BirthDateKeyboardCommand =>
		new(_ => Model?.ShowBirthDateKeyboard());

	public RelayCommand FirstNameKeyboardCommand =>
		new(_ => Model?.ShowFirstNameKeyboard());

	public RelayCommand LastNameKeyboardCommand =>
		new(_ => Model?.ShowLastNameKeyboard());

	/// <summary>
	/// The two gender commands exclude each other: male can be chosen only while Female is set, and
	/// female only while Male is set. Any other Gender value disables both.
	/// </summary>
	public RelayCommand MaleSelectCommand =>
		new(
			command: _ => Model?.MaleSelect(),
			canExecute: _ => Gender == Gender.Female);

	public RelayCommand FemaleSelectCommand =>
		new(
			command: _ => Model?.FemaleSelect(),
			canExecute: _ => Gender == Gender.Male);

	public RelayCommand CloseCommand =>
		new(_ => Model?.ClosePopUp());

	public RelayCommand SaveCommand =>
		new(_ => Model?.Save());

	public GuestProfileViewModel()
	{
		base.Model ??= new GuestProfileModel();
	}
}
