/*
 * Wraps one domain Person for binding and owns one MeasurementViewModel for each measurement the
 * person has when this object is built. Name, address and survey fields write straight through and
 * raise their own change. Sex and DateBirth also make every owned measurement recalculate. The
 * constructor can run off the UI thread, but InitializeCollectionViews must then run before
 * AddMeasurementCommand is enabled. Errors on the person or any measurement block adding.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Linq;
	using System.Windows.Data;
	using System.Windows.Input;

	/// <summary>
	/// A person of a project, or of the nutritional calculator, with its measurements.
	/// </summary>
	public sealed class PersonViewModel : ViewModelBase
	{
		#region Private Members

		/// <summary>
		/// Only AddMeasurementCommandExecute adds to this list, and it always adds the same
		/// measurement to the Person first, which keeps the two in step.
		/// </summary>
		private readonly ObservableCollection<MeasurementViewModel> _measurements;
		private ICollectionView _measurementsView;

		#endregion Private Members

		#region Public Methods

		/// <summary>
		/// May run off the UI thread; the measurements view is built later, on the UI thread, by
		/// InitializeCollectionViews.
		/// </summary>
		public PersonViewModel(Person person)
		{
			this.Person = person;
			// This takes a snapshot of the person's measurements. The wrappers are not
			// recalculated here, so they show the ages and scores already stored.
			this._measurements = new ObservableCollection<MeasurementViewModel>(person.Measurements.Select(m => new MeasurementViewModel(m)));
		}

		public void InitializeCollectionViews()
		{
			// Each call builds a fresh view over the same list and raises MeasurementsView, so
			// bindings switch to it and the earlier current item is not carried over.
			this.MeasurementsView = new ListCollectionView(this._measurements);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Ages, errors and scores of the measurements depend on the birth date and sex.
		/// </summary>
		private void RecalculateMeasurements()
		{
			// Each Recalculate refreshes that measurement's bindings and resets its before-birth
			// error against the current birth date.
			foreach (MeasurementViewModel measurement in this._measurements)
			{
				measurement.Recalculate();
			}
		}

		#endregion Private Methods

		#region Public Properties

		private Person Person { get; set; }

		public string GlobalRecordId { get { return this.Person.GlobalRecordId; } }
		public int NumericId { get { return this.Person.NumericId; } }
		public DateTime DateCreated { get { return this.Person.DateCreated; } }
		public DateTime DateUpdated { get { return this.Person.DateUpdated; } }
		public string UserCreated { get { return this.Person.UserCreated; } }
		public string UserUpdated { get { return this.Person.UserUpdated; } }
		public bool IsMeasureable { get { return this.Person.IsMeasureable; } }

		public string FullName
		{
			get
			{
				// Null parts concatenate as empty, and Trim drops the joining space when one part
				// is missing. First name "Ana" with a null last name gives "Ana", and two missing
				// names give an empty string.
				return (this.Person.FirstName + " " + this.Person.LastName).Trim();
			}
		}

		public string FirstName
		{
			get
			{
				return this.Person.FirstName;
			}
			set
			{
				this.Person.FirstName = value;
				this.RaisePropertyChanged("FirstName");
				this.RaisePropertyChanged("FullName");
			}
		}

		public string LastName
		{
			get
			{
				return this.Person.LastName;
			}
			set
			{
				this.Person.LastName = value;
				this.RaisePropertyChanged("LastName");
				this.RaisePropertyChanged("FullName");
			}
		}

		public string StreetAddress
		{
			get
			{
				return this.Person.StreetAddress;
			}
			set
			{
				this.Person.StreetAddress = value;
				this.RaisePropertyChanged("StreetAddress");
			}
		}

		public string City
		{
			get
			{
				return this.Person.City;
			}
			set
			{
				this.Person.City = value;
				this.RaisePropertyChanged("City");
			}
		}

		public string Adm1
		{
			get
			{
				return this.Person.Adm1;
			}
			set
			{
				this.Person.Adm1 = value;
				this.RaisePropertyChanged("Adm1");
			}
		}

		public string Adm2
		{
			get
			{
				return this.Person.Adm2;
			}
			set
			{
				this.Person.Adm2 = value;
				this.RaisePropertyChanged("Adm2");
			}
		}

		public string Adm3
		{
			get
			{
				return this.Person.Adm3;
			}
			set
			{
				this.Person.Adm3 = value;
				this.RaisePropertyChanged("Adm3");
			}
		}

		public string PostalCode
		{
			get
			{
				return this.Person.PostalCode;
			}
			set
			{
				this.Person.PostalCode = value;
				this.RaisePropertyChanged("PostalCode");
			}
		}

		public string Country
		{
			get
			{
				return this.Person.Country;
			}
			set
			{
				this.Person.Country = value;
				this.RaisePropertyChanged("Country");
			}
		}

		public string Team
		{
			get
			{
				return this.Person.Team;
			}
			set
			{
				this.Person.Team = value;
				this.RaisePropertyChanged("Team");
			}
		}

		public int Cluster
		{
			get
			{
				return this.Person.Cluster;
			}
			set
			{
				this.Person.Cluster = value;
				this.RaisePropertyChanged("Cluster");
			}
		}

		public string Household
		{
			get
			{
				return this.Person.Household;
			}
			set
			{
				this.Person.Household = value;
				this.RaisePropertyChanged("Household");
			}
		}

		public bool IsDateBirthEstimated
		{
			get
			{
				return this.Person.IsDateBirthEstimated;
			}
			set
			{
				this.Person.IsDateBirthEstimated = value;
				this.RaisePropertyChanged("IsDateBirthEstimated");
			}
		}

		/// <summary>
		/// "M" or "F", or empty while no sex has been chosen.
		/// </summary>
		public string Sex
		{
			get
			{
				// An empty SexString marks the unchosen state. Any stored value other than Female
				// reads as "M".
				if (string.IsNullOrEmpty(this.Person.SexString))
				{
					return string.Empty;
				}

				return this.Person.Sex == AnthStat.Domain.Sex.Female ? "F" : "M";
			}
			set
			{
				// Matching is exact and case-sensitive, so "f", null or any other text clears the
				// sex rather than setting it.
				if (value == "F")
				{
					this.Person.Sex = AnthStat.Domain.Sex.Female;
				}
				else if (value == "M")
				{
					this.Person.Sex = AnthStat.Domain.Sex.Male;
				}
				else
				{
					this.Person.SexString = string.Empty;
				}

				this.RaisePropertyChanged("Sex");
				// Scores depend on sex, so each measurement recomputes after the change notice.
				this.RecalculateMeasurements();
			}
		}

		/// <summary>
		/// A birth date in the future is an error.
		/// </summary>
		public DateTime? DateBirth
		{
			get
			{
				return this.Person.DateBirth;
			}
			set
			{
				this.Person.DateBirth = value;
				// A null birth date fails the lifted comparison and clears the error. The test is
				// against midnight today, so a value of today at 00:00 passes, while today at
				// 10:00 counts as future.
				this.SetError("DateBirth", value > DateTime.Today ? "The birth date lies in the future." : null);
				this.RaisePropertyChanged("DateBirth");
				// Each measurement then recomputes its age and resets its own before-birth error.
				this.RecalculateMeasurements();
			}
		}

		/// <summary>
		/// Null until InitializeCollectionViews runs.
		/// </summary>
		public ICollectionView MeasurementsView
		{
			get
			{
				return this._measurementsView;
			}
			private set
			{
				this._measurementsView = value;
				this.RaisePropertyChanged("MeasurementsView");
			}
		}

		public bool HasMeasurementErrors
		{
			get
			{
				return this._measurements.Any(m => m.HasErrors);
			}
		}

		public override bool HasErrorsOnSelfOrOwnedObjects
		{
			get
			{
				return this.HasErrors || this.HasMeasurementErrors;
			}
		}

		#endregion Public Properties

		#region Commands

		/// <summary>
		/// Adds a measurement dated today and selects it. A new person without sex or birth date
		/// may get one too, since survey mode adds one right away.
		/// </summary>
		public ICommand AddMeasurementCommand
		{
			get
			{
				return new RelayCommand(this.AddMeasurementCommandExecute, this.CanExecuteAddMeasurementCommand);
			}
		}

		private void AddMeasurementCommandExecute()
		{
			var measurement = new Measurement(Guid.NewGuid().ToString(), this.Person, DateTime.Now, DateTime.Today);
			// The domain person gets the measurement first. The wrapper is then recalculated
			// before it enters the list, so the view never shows an entry with uncomputed values.
			this.Person.AddMeasurement(measurement);

			var viewModel = new MeasurementViewModel(measurement);
			viewModel.Recalculate();
			this._measurements.Add(viewModel);
			// CanExecute ensures MeasurementsView exists here, and moving current to the new
			// wrapper selects it in any bound list.
			this.MeasurementsView.MoveCurrentTo(viewModel);
		}

		private bool CanExecuteAddMeasurementCommand()
		{
			// This is false until InitializeCollectionViews has built the view, and while the
			// person or any measurement has an error. A missing sex sets no error, so it does not
			// block adding.
			return this.MeasurementsView != null && !this.HasErrorsOnSelfOrOwnedObjects;
		}

		#endregion Commands
	}
}
