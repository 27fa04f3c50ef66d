/*
 * A delegate-backed ICommand. Execute calls the stored action, and CanExecute calls the stored
 * predicate or returns true when none was given. Command<T> casts the parameter to T before
 * calling its typed delegates. CanExecuteChanged fires only when ChangeCanExecute is called.
 */
using System;
using System.Windows.Input;

namespace PrepaidMini.Utilities
{
	public class Command : ICommand
	{
		/// <summary>
		/// Stays null when no predicate is given, which makes CanExecute always true.
		/// </summary>
		private Func<object, bool> canExecute;
		private Action<object> execute;

		public Command(Action<object> execute, Func<object, bool> canExecute)
			: this(execute)
		{
			if (canExecute == null)
			{
				throw new ArgumentNullException("canExecute");
			}
			else
			{
				this.canExecute = canExecute;
			}
		}

		public Command(Action<object> execute)
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			this.execute = execute;
		}

		public Command(Action execute) : this(_ => execute())
		{
			if (execute == null)
				throw new ArgumentNullException("execute");
		}

		/// <summary>
		/// The parameterless delegates are wrapped so that both ignore the command parameter.
		/// </summary>
		public Command(Action execute, Func<bool> canExecute) : this(_ => execute(), _ => canExecute())
		{
			if (execute == null)
				throw new ArgumentNullException("execute");
			if (canExecute == null)
				throw new ArgumentNullException("canExecute");
		}

		public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return canExecute == null || canExecute(parameter);
		}

		public void ChangeCanExecute()
		{
			CanExecuteChanged?.Invoke(this, EventArgs.Empty);
		}

		public void Execute(object parameter)
		{
			execute(parameter);
		}
	}

	public sealed class Command<T> : Command
	{
		/// <summary>
		/// The cast (T)o runs when Execute is called, so a parameter that is not a T throws there,
		/// as does null when T is a value type.
		/// </summary>
		public Command(Action<T> execute) : base(o => execute((T) o))
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}
		}

		public Command(Action<T> execute, Func<T, bool> canExecute) : base(o => execute((T) o), o => canExecute((T) o))
		{
			if (execute == null)
			{
				throw new ArgumentNullException("execute");
			}

			if (canExecute == null)
			{
				throw new ArgumentNullException("canExecute");
			}
		}
	}
}
