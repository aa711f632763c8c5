namespace Plugin.SailPlay.App.Wpf.ViewModels.Config;

using Base;
using Models.Config;

/// <summary> Вью-модель окна подтверждения кассовой точки. </summary>
public class CheckingPointSaleDataViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new CheckingPointSaleDataModel? Model => base.Model as CheckingPointSaleDataModel;

	/// <summary> Адрес кассовой точки. </summary>
	public string? Address => Model?.Address;

	/// <summary> Команда подтверждения. </summary>
	public RelayCommand ApplyCommand =>
		new(_ => Model?.Apply());

	/// <summary> Команда отмены. </summary>
	public RelayCommand CancelCommand =>
		new(_ => Model?.Cancel());
}
