namespace Plugin.SailPlay.App.Wpf.ViewModels;

using Base;
using Models;

/// <summary> Вью-модель для всплывающего окна для уведомлений. </summary>
public class NotificationPopupViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new NotificationPopupModel? Model => base.Model as NotificationPopupModel;

	/// <summary> Текст уведомления. </summary>
	public string? NotificationText
	{
		get => Model?.NotificationText;
		// The setter needs a NotificationPopupModel, which the constructor creates when none is
		// set.
		set => Model!.NotificationText = value;
	}

	public NotificationPopupViewModel()
	{
		base.Model ??= new NotificationPopupModel();
	}
}
