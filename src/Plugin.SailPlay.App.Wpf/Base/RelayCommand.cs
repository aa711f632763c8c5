using System;
using System.Windows.Input;

namespace Plugin.SailPlay.App.Wpf.Base
{
    /// <summary>
    /// Команда, выполняющая делегат.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _command;
        private readonly Predicate<object> _canExecute;

        /// <summary>
        /// Инициализирует экземпляр класса <see cref="RelayCommand"/>.
        /// </summary>
        /// <param name="command">Действие команды.</param>
        /// <param name="canExecute">Условие доступности команды.</param>
        public RelayCommand(Action<object> command, Predicate<object> canExecute = null)
        {
            _command = command ?? throw new ArgumentNullException(nameof(command));
            _canExecute = canExecute;
        }

        /// <summary>
        /// Событие изменения доступности команды.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }

        /// <summary>
        /// Доступна ли команда.
        /// </summary>
        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        /// <summary>
        /// Выполнить команду.
        /// </summary>
        public void Execute(object parameter) => _command(parameter);

        /// <summary>
        /// Запросить повторную проверку доступности команды.
        /// </summary>
        public void RaiseCanExecuteChanged() => CommandManager.InvalidateRequerySuggested();
    }
}
