/*
 * Presents one project and its people to the views, and reads and writes the name, description,
 * author and indicator set through to a domain Project. One constructor loads a project file on a
 * background task, filling a lock-synchronized collection while reporting load progress, and then
 * builds the per-person and filtered views on the UI thread. The other constructor builds a
 * project without a file path synchronously. Commands add, remove, search and save. Their
 * CanExecute rules mostly depend on the person currently selected in ChildrenView, which is
 * filtered to measurable people.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Diagnostics;
	using System.Linq;
	using System.Windows.Data;
	using System.Threading.Tasks;
	using System.Xml.Linq;
	using System.Windows.Input;
	using AnthStat.Infrastructure.Common;

	[DebuggerDisplay("Name = {Name}, Mode = {DataCaptureMode}")]
	public sealed class ProjectViewModel : ViewModelBase
	{
		#region Private Members

		private bool _isShowingRemovePersonPrompt;
		private bool _isShowingNewPersonPrompt;

		/// <summary>
		/// Fixed at construction; among other things it decides whether a newly added person gets a
		/// blank measurement at once.
		/// </summary>
		private readonly DataCaptureMode _dataCaptureMode;
		private bool _isShowingProjectLoadScreen;
		private string _projectLoadStatus = string.Empty;
		private double _projectLoadProgress;
		private ICollectionView _childrenView;
		/// <summary>
		/// Lock shared with WPF through EnableCollectionSynchronization; the loading thread takes
		/// it for every Add, so bound views can read PeopleCollection while it is being filled.
		/// </summary>
		private readonly object _peopleLock = new object();


		#endregion Private Members

		#region Public Methods

		/// <summary>
		/// Returns at once with the load screen showing. The project is read, Author and
		/// IndicatorSet are applied and people are added on a background task.
		/// FromCurrentSynchronizationContext needs a synchronization context on the calling thread,
		/// so this must be called from the UI thread.
		/// </summary>
		public ProjectViewModel(string name, string description, string filePath, string author, string indicatorSet, DataCaptureMode dataCaptureMode)
		{
			this._dataCaptureMode = dataCaptureMode;

			this.PeopleCollection = new ObservableCollection<PersonViewModel>();
			// Without this registration, WPF rejects changes made to a bound collection from a
			// thread other than the UI thread.
			BindingOperations.EnableCollectionSynchronization(this.PeopleCollection, this._peopleLock);

			// Delegate initialize of the ChildrenView to another thread
			this.IsShowingProjectLoadScreen = true;
			this.ProjectLoadStatus = String.Format("Loading project '{0}'...", name);
			this.ProjectLoadProgress = 0;

			Task.Factory.StartNew(() =>
			{
				// Until this runs Project is null, and Name returns an empty string in the
				// meantime.
				this.SetProject(name, description, filePath, this._dataCaptureMode);

				this.Author = author;
				this.IndicatorSet = indicatorSet;

				this.ProjectLoadStatus = "Populating records...";

				this.PopulateCollections();

			}, System.Threading.CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default).ContinueWith(task =>
			{
				// Runs on the UI thread after population. A faulted load keeps the load screen,
				// showing why, and builds no views, so no empty project is shown in its place.
				if (task.IsFaulted)
				{
					// GetBaseException unwraps the task's AggregateException, so the message shows
					// the underlying cause rather than the wrapper's text.
					this.ProjectLoadStatus = String.Format("Project '{0}' could not be loaded: {1}", name, task.Exception.GetBaseException().Message);
					return;
				}

				// Per-person views and ChildrenView are built here so they belong to the UI
				// thread.
				this.InitializeCollectionViews();

				this.IsShowingProjectLoadScreen = false;
				this.ProjectLoadStatus = string.Empty;
				this.ProjectLoadProgress = 0;

				// Created only now, after every person has been added, so the view starts with the
				// full collection; the filter keeps people whose IsMeasureable is true.
				this.ChildrenView = new ListCollectionView(this.PeopleCollection);
				this.ChildrenView.Filter = p => ((PersonViewModel)p).IsMeasureable;
			}, TaskScheduler.FromCurrentSynchronizationContext());

		}

		/// <summary>
		/// Runs entirely on the calling thread: there is no load screen and no lock registration,
		/// and the indicator set defaults to WHO2006.
		/// </summary>
		public ProjectViewModel(string name, string description, string author, DataCaptureMode dataCaptureMode)
		{
			this._dataCaptureMode = dataCaptureMode;

			this.PeopleCollection = new ObservableCollection<PersonViewModel>();

			this.SetProject(name, description, string.Empty, this._dataCaptureMode);

			this.Author = author;
			this.IndicatorSet = "WHO2006";

			this.PopulateCollections();

			// The default view of PeopleCollection is used here, while the loading constructor
			// creates its own ListCollectionView.
			var view = new CollectionViewSource { Source = this.PeopleCollection };

			this.ChildrenView = view.View;
			this.ChildrenView.Filter = p => ((PersonViewModel)p).IsMeasureable;

			this.RaisePropertyChanged("ChildrenView");
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Called after loading on the UI thread, so each person's own collection views are created
		/// there.
		/// </summary>
		private void InitializeCollectionViews()
		{
			foreach (var person in this.PeopleCollection)
			{
				person.InitializeCollectionViews();
			}
		}

		/// <summary>
		/// A null or empty filePath selects the Project constructor that takes no location;
		/// otherwise the path is passed on.
		/// </summary>
		private void SetProject(string name, string description, string filePath, DataCaptureMode dataCaptureMode)
		{
			if (string.IsNullOrEmpty(filePath))
			{
				// Bindings read Name and Description from Project, so both are raised after
				// Project is replaced.
				this.Project = new Project(name, description, dataCaptureMode);
			}
			else
			{
				this.Project = new Project(name, description, filePath, dataCaptureMode);
			}

			this.RaisePropertyChanged("Name");
			this.RaisePropertyChanged("Description");
		}

		/// <summary>
		/// Wraps each domain person in a PersonViewModel, adds it under the lock and raises
		/// ProjectLoadProgress by an equal share; with 4 people each step is 25 and the total ends
		/// at 100. With no people the share is infinity, but no step is taken.
		/// </summary>
		private void PopulateCollections()
		{
			double progressPerPerson = 100.0 / this.Project.People.Count;

			// Select is lazy, so each PersonViewModel is built just before it is added.
			foreach (var vm in this.Project.People.Select(person => new PersonViewModel(person)))
			{
				lock (this._peopleLock)
				{
					this.PeopleCollection.Add(vm);
				}

				this.ProjectLoadProgress += progressPerPerson;
			}
		}

		#endregion Private Methods

		#region Public Properties

		private ObservableCollection<PersonViewModel> PeopleCollection { get; set; }
		private Project Project { get; set; }

		public bool IsShowingProjectLoadScreen
		{
			get
			{
				return this._isShowingProjectLoadScreen;
			}
			set
			{
				if (this._isShowingProjectLoadScreen != value)
				{
					this._isShowingProjectLoadScreen = value;
					this.RaisePropertyChanged("IsShowingProjectLoadScreen");
				}
			}
		}
		public string ProjectLoadStatus
		{
			get
			{
				return this._projectLoadStatus;
			}
			set
			{
				if (this._projectLoadStatus != value)
				{
					this._projectLoadStatus = value;
					this.RaisePropertyChanged("ProjectLoadStatus");
				}
			}
		}
		/// <summary>
		/// Runs from 0 to 100 while a project loads.
		/// </summary>
		public double ProjectLoadProgress
		{
			get
			{
				return this._projectLoadProgress;
			}
			set
			{
				if (this._projectLoadProgress != value)
				{
					this._projectLoadProgress = value;
					this.RaisePropertyChanged("ProjectLoadProgress");
				}
			}
		}

		public bool IsShowingNewPersonPrompt
		{
			get
			{
				return this._isShowingNewPersonPrompt;
			}
			set
			{
				this._isShowingNewPersonPrompt = value;
				this.RaisePropertyChanged("IsShowingNewPersonPrompt");
			}
		}

		/// <summary>
		/// True if the project itself has errors or any person reports errors on itself or what it
		/// owns. It walks PeopleCollection, so people hidden by the filter count too, and it stops
		/// at the first error found.
		/// </summary>
		public override bool HasErrorsOnSelfOrOwnedObjects
		{
			get
			{
				if (base.HasErrors)
				{
					return true;
				}

				foreach (PersonViewModel person in this.PeopleCollection)
				{
					if (person.HasErrorsOnSelfOrOwnedObjects)
					{
						return true;
					}
				}

				return false;
			}
		}

		public bool IsShowingRemovePersonPrompt
		{
			get
			{
				return this._isShowingRemovePersonPrompt;
			}
			set
			{
				if (this._isShowingRemovePersonPrompt != value)
				{
					this._isShowingRemovePersonPrompt = value;
					this.RaisePropertyChanged("IsShowingRemovePersonPrompt");
				}
			}
		}

		/// <summary>
		/// Collection
		/// </summary>
		public ICollectionView ChildrenView
		{
			get
			{
				return this._childrenView;
			}
			private set
			{
				this._childrenView = value;
				this.RaisePropertyChanged("ChildrenView");
			}
		}

		/// <summary>
		/// Gets or sets the name of the Project.
		/// </summary>
		public string Name
		{
			get
			{
				if (this.Project == null)
				{
					return String.Empty;
				}
				else
				{
					return this.Project.Name;
				}
			}
			set
			{
				this.Project.Name = value;
				this.RaisePropertyChanged("Name");
			}
		}

		/// <summary>
		/// Empties only the view-model list; the domain Project and its people are left unchanged.
		/// </summary>
		public void Close()
		{
			this.PeopleCollection.Clear();
		}

		public void SetFileLocation(string filePath)
		{
			this.Project.SetFileLocation(filePath);
		}



		/// <summary>
		/// Gets the name of the author of the Project.
		/// </summary>
		public string Author
		{
			get
			{
				return this.Project.Author;
			}
			set
			{
				this.Project.Author = value;
				this.RaisePropertyChanged("Author");
			}
		}

		/// <summary>
		/// Gets the name of the target indicator set.
		/// </summary>
		public string IndicatorSet
		{
			get
			{
				return this.Project.IndicatorSet;
			}

			set
			{
				this.Project.IndicatorSet = value;
				this.RaisePropertyChanged("IndicatorSet");
			}
		}

		public DataCaptureMode DataCaptureMode
		{
			get
			{
				return this._dataCaptureMode;
			}
		}
		/// <summary>
		/// Gets description of the Project
		/// </summary>
		public string Description
		{
			get
			{
				return this.Project.Description;
			}
			set
			{
				this.Project.Description = value;
				this.RaisePropertyChanged("Description");
			}
		}

		#endregion Public Properties

		#region Commands

		/// <summary>
		/// Saves the changes to the file.
		/// </summary>
		public ICommand SaveCommand
		{
			get
			{
				return new RelayCommand(this.SaveCommandExecute, this.CanExecuteSaveCommand);
			}
		}

		private void SaveCommandExecute()
		{
			// Parsing the XML first means malformed text throws before the file at LocationOnDisk
			// is opened. XDocument.Save then writes the parsed document there, replacing any
			// existing file.
			var stringXml = this.Project.Save();
			var xml = XDocument.Parse(stringXml);
			xml.Save(this.Project.LocationOnDisk);
		}

		public ICommand AddPersonCommand
		{
			get
			{
				return new RelayCommand(this.AddPersonCommandExecute,
										this.CanExecuteAddPersonCommand);
			}
		}

		private void AddPersonCommandExecute()
		{
			// The next id is one above the highest in the whole collection, filtered or not: ids 3
			// and 7 give 8, and an empty collection gives 1. Ids freed by removed people are not
			// reused.
			var numericId = this.PeopleCollection.Count > 0 ? this.PeopleCollection.Max(x => x.NumericId) : 0;

			// IsMeasureable is set so the new person passes ChildrenView's filter and can be
			// selected straight away.
			var person = new Person(Guid.NewGuid().ToString(), DateTime.Now, ++numericId, this.Project, false)
			{
				IsMeasureable = true
			};

			// Add to domain
			this.Project.AddPerson(person);

			// Add to view
			var viewModel = new PersonViewModel(person);
			viewModel.InitializeCollectionViews();

			this.PeopleCollection.Add(viewModel);
			// Refresh re-applies the filter so MoveCurrentTo finds the new entry and makes it the
			// current item, which the prompt and the CanExecute rules act on.
			this.ChildrenView.Refresh();
			this.ChildrenView.MoveCurrentTo(viewModel);

			this.IsShowingNewPersonPrompt = true;

			// If we're in ENA mode automatically add a blank measurement for the person we added now
			if (this.DataCaptureMode == DataCaptureMode.NutritionalSurvey
				&& viewModel.AddMeasurementCommand.CanExecute(null))
			{
				viewModel.AddMeasurementCommand.Execute(null);
			}
		}

		public ICommand CloseAddPersonPromptCommand
		{
			get
			{
				return new RelayCommand(this.CloseAddPersonPromptExecute,
										this.CanExecuteCloseAddPersonPromptCommand);
			}
		}

		private void CloseAddPersonPromptExecute()
		{
			this.IsShowingNewPersonPrompt = false;
		}

		/// <summary>
		/// The add-person prompt can close only once the current person has a sex and a birth date;
		/// with no view or no current person it stays open.
		/// </summary>
		private bool CanExecuteCloseAddPersonPromptCommand()
		{
			if (this.ChildrenView == null)
			{
				return false;
			}

			var person = this.ChildrenView.CurrentItem as PersonViewModel;

			if (person != null)
			{
				if (!string.IsNullOrEmpty(person.Sex)
					&& person.DateBirth != null)
				{
					return true;
				}
			}

			return false;
		}

		public ICommand RemovePersonCommand
		{
			get
			{
				return new RelayCommand(this.RemovePersonCommandExecute, this.CanExecuteRemovePersonCommand);
			}
		}

		/// <summary>
		/// Removes the current person from the view model first, then from the domain Project by
		/// the Guid parsed from its GlobalRecordId, and closes any prompt still open. With no
		/// current person, only the prompts are closed.
		/// </summary>
		private void RemovePersonCommandExecute()
		{
			var personVM = this.ChildrenView.CurrentItem as PersonViewModel;

			if (personVM != null)
			{
				this.PeopleCollection.Remove(personVM);
				this.ChildrenView.Refresh();

				this.Project.RemovePerson(new Guid(personVM.GlobalRecordId));
			}

			if (this.IsShowingRemovePersonPrompt)
			{
				this.IsShowingRemovePersonPrompt = false;
			}

			if (this.IsShowingNewPersonPrompt)
			{
				this.IsShowingNewPersonPrompt = false;
			}
		}

		public ICommand PromptRemovePersonCommand
		{
			get
			{
				return new RelayCommand(this.PromptRemovePersonCommandExecute, this.CanExecuteRemovePersonCommand);
			}
		}

		/// <summary>
		/// Toggles the confirmation flag. It shares CanExecuteRemovePersonCommand, so it can run
		/// only when the removal itself could.
		/// </summary>
		private void PromptRemovePersonCommandExecute()
		{
			this.IsShowingRemovePersonPrompt = !this.IsShowingRemovePersonPrompt;
		}

		public ICommand SearchChildrenCommand
		{
			get
			{
				return new RelayCommand<string>(this.SearchChildrenCommandExecute);
			}
		}

		/// <summary>
		/// Null or empty text restores the base filter. Other text keeps measurable people whose
		/// FullName contains it, ignoring case, so "AN" matches a name containing "an".
		/// </summary>
		private void SearchChildrenCommandExecute(string searchText)
		{
			if (string.IsNullOrEmpty(searchText))
			{
				this.ChildrenView.Filter = p => ((PersonViewModel)p).IsMeasureable;

				return;
			}

			this.ChildrenView.Filter = p => ((PersonViewModel)p).IsMeasureable
										&& ((PersonViewModel)p).FullName.Contains(searchText, StringComparison.OrdinalIgnoreCase);
		}

		#endregion Commands

		#region Can Executes

		/// <summary>
		/// A project whose file could not be read has nothing to save.
		/// </summary>
		private bool CanExecuteSaveCommand()
		{
			// Saving follows the same error rules as adding a person.
			if (this.Project == null || !this.CanExecuteAddPersonCommand())
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Adding is blocked while the project has errors, or while the current item is not a
		/// person or its person or measurements have errors. With no view or no selection, adding
		/// is allowed.
		/// </summary>
		private bool CanExecuteAddPersonCommand()
		{
			if (this.HasErrors)
			{
				return false;
			}

			if (this.ChildrenView != null && this.ChildrenView.CurrentItem != null)
			{
				var child = this.ChildrenView.CurrentItem as PersonViewModel;

				if (child != null
					&& !child.HasErrors
					&& !child.HasMeasurementErrors)
				{
					return true;
				}

				return false;
			}

			return true;
		}

		/// <summary>
		/// Unlike adding, removal needs a current person free of errors on itself and its
		/// measurements; with no selection there is nothing to remove.
		/// </summary>
		private bool CanExecuteRemovePersonCommand()
		{
			if (this.ChildrenView != null && this.ChildrenView.CurrentItem != null)
			{
				var child = this.ChildrenView.CurrentItem as PersonViewModel;

				if (child != null
					&& !child.HasErrors
					&& !child.HasMeasurementErrors)
				{
					return true;
				}

				return false;
			}

			return false;
		}

		#endregion Can Executes
	}
}
