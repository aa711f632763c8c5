namespace Plugin.SailPlay.App.Wpf.ViewModels.Config;

using Base;
using Models.Config;

/// <summary> Вью-модель окна настройки MTS Cashback. </summary>
public class MtsCashbackConfiguratorViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new MtsCashbackConfiguratorModel? Model => base.Model as MtsCashbackConfiguratorModel;

	/// <summary> Адрес сервера MTS Cashback. </summary>
	public string? Server
	{
		get => Model?.Server;
		set => Model!.Server = value;
	}

	/// <summary> Токен авторизации. </summary>
	public string? AuthorizationToken
	{
		get => Model?.AuthorizationToken;
		set => Model!.AuthorizationToken = value;
	}

	/// <summary> Команда ввода адреса сервера с клавиатуры. </summary>
	public RelayCommand ShowServerKeyboardCommand =>
		new(_ => Model?.ShowServerKeyboard());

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
