namespace Plugin.SailPlay.App.Wpf.ViewModels.Config;

using Base;
using Enums;
using Models.Config;

/// <summary> Вью-модель окна настройки MTS Premium. </summary>
public class MtsPremiumConfiguratorViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new MtsPremiumConfiguratorModel? Model => base.Model as MtsPremiumConfiguratorModel;

	/// <summary> Id заведения. </summary>
	public string? LocationId
	{
		get => Model?.LocationId;
		set => Model!.LocationId = value;
	}

	/// <summary> Токен авторизации. </summary>
	public string? AuthorizationToken
	{
		get => Model?.AuthorizationToken;
		set => Model!.AuthorizationToken = value;
	}

	/// <summary> Результат проверки доступа. </summary>
	public AccessStatus AccessStatus => Model?.AccessStatus ?? AccessStatus.None;

	/// <summary> Команда ввода Id заведения с клавиатуры. </summary>
	public RelayCommand ShowLocationIdKeyboardCommand =>
		new(_ => Model?.ShowLocationIdKeyboard());

	/// <summary> Команда ввода токена авторизации с клавиатуры. </summary>
	public RelayCommand ShowAuthorizationTokenKeyboardCommand =>
		new(_ => Model?.ShowAuthorizationTokenKeyboard());

	/// <summary> Команда применения настроек. </summary>
	public RelayCommand ApplyCommand =>
		new(_ => Model?.Apply());

	/// <summary> Команда отмены. </summary>
	public RelayCommand CancelCommand =>
		new(_ => Model?.Cancel());
}
