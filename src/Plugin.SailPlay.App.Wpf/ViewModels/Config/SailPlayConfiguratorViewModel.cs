namespace Plugin.SailPlay.App.Wpf.ViewModels.Config;

using Base;
using Models.Config;

/// <summary> Вью-модель окна настройки SailPlay. </summary>
public class SailPlayConfiguratorViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new SailPlayConfiguratorModel? Model => base.Model as SailPlayConfiguratorModel;

	/// <summary> Адрес сервера SailPlay. </summary>
	public string? Server
	{
		get => Model?.Server;
		set => Model!.Server = value;
	}

	/// <summary> Пин-код кассовой точки. </summary>
	public string? PinCode
	{
		get => Model?.PinCode;
		set => Model!.PinCode = value;
	}

	/// <summary> Id подразделения. </summary>
	public string? StoreDepartmentId
	{
		get => Model?.StoreDepartmentId;
		set => Model!.StoreDepartmentId = value;
	}

	/// <summary> Ключ подразделения. </summary>
	public string? StoreDepartmentKey
	{
		get => Model?.StoreDepartmentKey;
		set => Model!.StoreDepartmentKey = value;
	}

	/// <summary> Команда ввода адреса сервера с клавиатуры. </summary>
	public RelayCommand ShowServerKeyboardCommand =>
		new(_ => Model?.ShowServerKeyboard());

	/// <summary> Команда ввода пин-кода с клавиатуры. </summary>
	public RelayCommand ShowPinCodeKeyboardCommand =>
		new(_ => Model?.ShowPinCodeKeyboard());

	/// <summary> Команда ввода Id подразделения с клавиатуры. </summary>
	public RelayCommand ShowStoreDepartmentIdKeyboardCommand =>
		new(_ => Model?.ShowStoreDepartmentIdKeyboard());

	/// <summary> Команда ввода ключа подразделения с клавиатуры. </summary>
	public RelayCommand ShowStoreDepartmentKeyKeyboardCommand =>
		new(_ => Model?.ShowStoreDepartmentKeyKeyboard());

	/// <summary> Команда применения настроек. </summary>
	public RelayCommand ApplyCommand =>
		new(_ => Model?.Apply());

	/// <summary> Команда отмены. </summary>
	public RelayCommand CancelCommand =>
		new(_ => Model?.Cancel());
}
