namespace Plugin.SailPlay.App.Wpf.ViewModels.Config;

using Base;
using Models.Config;

/// <summary> Вью-модель окна настройки плагина. </summary>
public class PluginConfiguratorViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new PluginConfiguratorModel? Model => base.Model as PluginConfiguratorModel;

	/// <summary> Расширенное логирование. </summary>
	public bool IsEnabledExtendedLogging
	{
		get => Model?.IsEnabledExtendedLogging ?? false;
		set => Model!.IsEnabledExtendedLogging = value;
	}

	/// <summary> Списание бонусов. </summary>
	public bool EnabledBonusWriteOff
	{
		get => Model?.EnabledBonusWriteOff ?? false;
		set => Model!.EnabledBonusWriteOff = value;
	}

	/// <summary> Обработчик чека. </summary>
	public bool EnabledChequeProcessor
	{
		get => Model?.EnabledChequeProcessor ?? false;
		set => Model!.EnabledChequeProcessor = value;
	}

	/// <summary> Подключить MTS Premium. </summary>
	public bool EnabledMtsPremium
	{
		get => Model?.EnabledMtsPremium ?? false;
		set => Model!.EnabledMtsPremium = value;
	}

	/// <summary> Подключить MTS Cashback. </summary>
	public bool EnabledMtsCashback
	{
		get => Model?.EnabledMtsCashback ?? false;
		set => Model!.EnabledMtsCashback = value;
	}

	/// <summary> Адрес сервера обновлений. </summary>
	public string? UpdateServer
	{
		get => Model?.UpdateServer;
		set => Model!.UpdateServer = value;
	}

	/// <summary> Адрес сервера SailPlay. </summary>
	public string? SailPlayServer
	{
		get => Model?.SailPlayServer;
		set => Model!.SailPlayServer = value;
	}

	/// <summary> Версия плагина. </summary>
	public string? PluginVersion => Model?.PluginVersion;

	/// <summary> Последняя версия плагина на сервере обновлений. </summary>
	public string? LastVersion => Model?.LastVersion;

	/// <summary> Команда ввода адреса сервера обновлений с клавиатуры. </summary>
	public RelayCommand ShowUpdateServerKeyboardCommand =>
		new(_ => Model?.ShowUpdateServerKeyboard());

	/// <summary> Команда ввода адреса сервера SailPlay с клавиатуры. </summary>
	public RelayCommand ShowSailPlayServerKeyboardCommand =>
		new(_ => Model?.ShowSailPlayServerKeyboard());

	/// <summary> Команда применения настроек. </summary>
	public RelayCommand ApplyCommand =>
		new(_ => Model?.Apply());

	/// <summary> Команда отмены. </summary>
	public RelayCommand CancelCommand =>
		new(_ => Model?.Cancel());
}
