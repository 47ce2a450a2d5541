/*
 * Wraps delegates as a WPF command: Execute passes the parameter to the action, and CanExecute
 * asks the optional predicate.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace GisCore.WPF
{
	public class RelayCommand : ICommand
	{
		private readonly Action<object> _execute;
		private readonly Predicate<object> _canExecute;

		public RelayCommand(Action<object> execute)
			: this(execute, null)
		{
		}

		public RelayCommand(Action<object> execute, Predicate<object> canExecute)
		{
			if (execute == null) throw new ArgumentNullException("execute");
			_execute = execute;
			_canExecute = canExecute;
		}

		[DebuggerStepThrough]
		public bool CanExecute(object parameter)
		{
			// With no predicate, the command can always run.
			return _canExecute == null || _canExecute(parameter);
		}

		public event EventHandler CanExecuteChanged
		{
			// Handlers join CommandManager.RequerySuggested, so WPF re-queries CanExecute by
			// itself and the class never raises the event.
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}

		public void Execute(object parameter)
		{
			_execute(parameter);
		}
	}
}
