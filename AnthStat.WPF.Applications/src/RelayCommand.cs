namespace AnthStat.WPF.Applications
{
	using System;
	using System.Windows.Input;

	/// <summary>
	/// Generic form: the command parameter is passed to both delegates after a cast to T.
	/// </summary>
	public class RelayCommand<T> : ICommand
	{
		#region Fields

		private readonly Action<T> _execute;
		private readonly Predicate<T> _canExecute;

		#endregion Fields

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="RelayCommand{T}"/> that can always execute.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <exception cref="ArgumentNullException">If the execute is null.</exception>
		public RelayCommand(Action<T> execute) : this(execute, null)
		{ }

		/// <summary>
		/// Creates a new command.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <param name="canExecute">The execution status logic.</param>
		/// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
		public RelayCommand(Action<T> execute, Predicate<T> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		#endregion Constructors

		#region ICommand Members

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(Object parameter)
		{
			// The parameter must be a T. When T is a value type, a null parameter throws on the
			// cast.
			return _canExecute == null || _canExecute((T)parameter);
		}

		/// <summary>
		/// Only commands with a predicate subscribe to RequerySuggested, since a command with no
		/// predicate can always execute.
		/// </summary>
		public event EventHandler CanExecuteChanged
		{
			add
			{
				if (_canExecute != null)
					CommandManager.RequerySuggested += value;
			}

			remove
			{
				if (_canExecute != null)
					CommandManager.RequerySuggested -= value;
			}
		}

		public void Execute(Object parameter)
		{
			_execute((T)parameter);
		}

		#endregion ICommand Members
	}

	/// <summary>
	/// A command whose sole purpose is to relay its functionality to other objects by invoking delegates.
	/// The default return value for the CanExecute method is 'true'.
	/// </summary>
	public class RelayCommand : ICommand
	{
		#region Fields

		private readonly Action _execute;

		private readonly Func<bool> _canExecute;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes a new instance of <see cref="RelayCommand"/> that can always execute.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <exception cref="ArgumentNullException">If the execute is null.</exception>
		public RelayCommand(Action execute) : this(execute, null)
		{ }

		/// <summary>
		/// Creates a new command.
		/// </summary>
		/// <param name="execute">The execution logic.</param>
		/// <param name="canExecute">The execution status logic.</param>
		/// <exception cref="ArgumentNullException">If the execute argument is null.</exception>
		public RelayCommand(Action execute, Func<bool> canExecute)
		{
			if (execute == null)
				throw new ArgumentNullException("execute");

			_execute = execute;
			_canExecute = canExecute;
		}

		#endregion Constructors

		#region ICommand Members

		[System.Diagnostics.DebuggerStepThrough]
		public bool CanExecute(Object parameter)
		{
			// With no predicate, the command is always enabled.
			return _canExecute == null || _canExecute();
		}

		public event EventHandler CanExecuteChanged
		{
			add
			{
				if (_canExecute != null)
					CommandManager.RequerySuggested += value;
			}

			remove
			{
				if (_canExecute != null)
					CommandManager.RequerySuggested -= value;
			}
		}

		public void Execute(Object parameter)
		{
			_execute();
		}
		#endregion ICommand Members
	}
}
