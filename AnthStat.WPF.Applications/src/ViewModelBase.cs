namespace AnthStat.WPF.Applications
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Linq;

	/// <summary>
	/// Change notification and validation errors for the view models. Each property holds at most
	/// one error.
	/// </summary>
	public abstract class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
	{
		private readonly Dictionary<string, string> _errors = new Dictionary<string, string>();

		public event PropertyChangedEventHandler PropertyChanged;

		public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

		public bool HasErrors
		{
			get
			{
				return this._errors.Count > 0;
			}
		}

		/// <summary>
		/// Whether this view model or any it owns has errors; a view model that owns others
		/// overrides it.
		/// </summary>
		public virtual bool HasErrorsOnSelfOrOwnedObjects
		{
			get
			{
				return this.HasErrors;
			}
		}

		public IEnumerable GetErrors(string propertyName)
		{
			string error;
			return this._errors.TryGetValue(propertyName ?? string.Empty, out error) ? new[] { error } : Enumerable.Empty<string>();
		}

		protected void RaisePropertyChanged(string propertyName)
		{
			var handler = this.PropertyChanged;
			if (handler != null)
			{
				handler(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Sets the property's error, or clears it when error is null.
		/// </summary>
		protected void SetError(string propertyName, string error)
		{
			if (error == null)
			{
				this._errors.Remove(propertyName);
			}
			else
			{
				this._errors[propertyName] = error;
			}

			var handler = this.ErrorsChanged;
			if (handler != null)
			{
				handler(this, new DataErrorsChangedEventArgs(propertyName));
			}

			this.RaisePropertyChanged("HasErrors");
		}
	}
}
