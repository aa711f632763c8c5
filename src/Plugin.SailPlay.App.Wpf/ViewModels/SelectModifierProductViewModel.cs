namespace Plugin.SailPlay.App.Wpf.ViewModels;

using System;
using System.Collections.ObjectModel;
using System.Linq;
using App.Models;
using Base;
using Models;

/// <summary> Вью-модель окна выбора модификаторов товара <see cref="SelectModifierProductModel" />. </summary>
public class SelectModifierProductViewModel : BaseViewModel
{
	/// <summary> Модель. </summary>
	public new SelectModifierProductModel? Model => base.Model as SelectModifierProductModel;

	/// <summary> Модификаторы группы. </summary>
	public ObservableCollection<SelectedModifierItem>? ModifiersItems => Model?.ModifiersItems;

	/// <summary> Название группы модификаторов. </summary>
	public string? ProductName => Model?.ProductName;

	/// <summary> Минимум модификаторов. </summary>
	public int MinModifiers => Model?.MinModifiers ?? 0;

	/// <summary> Максимум модификаторов. </summary>
	public int MaxModifiers => Model?.MaxModifiers ?? 0;

	/// <summary> Выбрано модификаторов. </summary>
	public int SelectedModifiers => ModifiersItems?.Sum(item => item.Count) ?? 0;

	/// <summary> Команда добавления модификатора (параметр — его идентификатор). </summary>
	public RelayCommand AddCommand =>
		new(
			command: id => Model?.AddModifier(id),
			canExecute: id => id is Guid);

	/// <summary> Команда убавления модификатора (параметр — его идентификатор). </summary>
	public RelayCommand RemoveCommand =>
		new(
			command: id => Model?.RemoveModifier(id),
			canExecute: id => id is Guid modifierId && ModifiersItems?.FirstOrDefault(item => item.Id == modifierId)?.Count > 0);

	/// <summary> Команда сброса модификаторов. </summary>
	public RelayCommand ClearCommand =>
		new(_ => Model?.ClearModifiers());

	/// <summary> Команда добавления выбранных модификаторов в заказ (параметр — окно). </summary>
	public RelayCommand AcceptCommand =>
		new(
			command: window => Model?.AcceptModifierToOrder(window),
			canExecute: _ => SelectedModifiers > 0 && SelectedModifiers >= MinModifiers);

	public SelectModifierProductViewModel()
	{
		base.Model ??= new SelectModifierProductModel();
	}
}
