namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System;
	using System.Collections.ObjectModel;
	using System.IO;
	using System.Linq;
	using System.Windows.Input;
	using System.Xml.Linq;

	/// <summary>
	/// The main window's state: the projects in the Projects folder under the program's base
	/// directory, the open project with its CSV exporter, the settings panel and the person of the
	/// nutritional calculator.
	/// </summary>
	public sealed class FileScreenViewModel : ViewModelBase
	{
		#region Private Members

		private readonly string _projectsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Projects");
		private ProjectViewModel _currentProject;
		private CsvExporterViewModel _csvExporter;
		private string _newProjectName = string.Empty;

		#endregion Private Members

		#region Public Methods

		public FileScreenViewModel()
		{
			Directory.CreateDirectory(this._projectsFolder);
			this.Projects = new ObservableCollection<ProjectInfoViewModel>(
				Directory.GetFiles(this._projectsFolder, "*.apj").Select(ReadProjectInfo));

			this.ProjectTypes = new ObservableCollection<ProjectTypeViewModel>
			{
				new ProjectTypeViewModel("Individual assessments", "Follow each child's growth over repeated measurements.", DataCaptureMode.IndividualAssessments),
				new ProjectTypeViewModel("Nutritional survey", "One measurement per child, by team, cluster and household.", DataCaptureMode.NutritionalSurvey)
			};

			this.SettingsPanel = new SettingsPanelViewModel();

			this.CalculatorPerson = new PersonViewModel(new Person(Guid.NewGuid().ToString(), DateTime.Now, 0));
			this.CalculatorPerson.InitializeCollectionViews();
			this.CalculatorPerson.AddMeasurementCommand.Execute(null);
		}

		/// <summary>
		/// Opens a listed project, loading it in the background. The projects list passes null
		/// for a row that is not a project, which is ignored.
		/// </summary>
		public void SetCurrentProject(ProjectInfoViewModel projectInfo)
		{
			if (projectInfo == null)
			{
				return;
			}

			this.CurrentProject = new ProjectViewModel(projectInfo.Name, projectInfo.Description, projectInfo.FileInfo.FullName,
				projectInfo.Author, projectInfo.IndicatorSet, projectInfo.DataCaptureMode);
			this.CsvExporter = new CsvExporterViewModel(this.CurrentProject);
		}

		#endregion Public Methods

		#region Private Methods

		/// <summary>
		/// Reads a project file's header attributes.
		/// </summary>
		private static ProjectInfoViewModel ReadProjectInfo(string filePath)
		{
			XElement root = XDocument.Load(filePath).Root;

			return new ProjectInfoViewModel
			{
				FileInfo = new FileInfo(filePath),
				Name = (string)root.Attribute("Name"),
				Description = (string)root.Attribute("Description"),
				Author = (string)root.Attribute("Author"),
				IndicatorSet = (string)root.Attribute("IndicatorSet"),
				DataCaptureMode = (DataCaptureMode)Enum.Parse(typeof(DataCaptureMode), (string)root.Attribute("DataCaptureMode"))
			};
		}

		#endregion Private Methods

		#region Public Properties

		public ObservableCollection<ProjectInfoViewModel> Projects { get; private set; }

		public ObservableCollection<ProjectTypeViewModel> ProjectTypes { get; private set; }

		public SettingsPanelViewModel SettingsPanel { get; private set; }

		/// <summary>
		/// A person of no project, with one measurement, for the nutritional calculator.
		/// </summary>
		public PersonViewModel CalculatorPerson { get; private set; }

		public ProjectViewModel CurrentProject
		{
			get
			{
				return this._currentProject;
			}
			private set
			{
				this._currentProject = value;
				this.RaisePropertyChanged("CurrentProject");
			}
		}

		public CsvExporterViewModel CsvExporter
		{
			get
			{
				return this._csvExporter;
			}
			private set
			{
				this._csvExporter = value;
				this.RaisePropertyChanged("CsvExporter");
			}
		}

		/// <summary>
		/// The name of the project that CreateProjectCommand makes.
		/// </summary>
		public string NewProjectName
		{
			get
			{
				return this._newProjectName;
			}
			set
			{
				this._newProjectName = value;
				this.RaisePropertyChanged("NewProjectName");
			}
		}

		#endregion Public Properties

		#region Commands

		public ICommand CloseAndSaveProjectCommand
		{
			get
			{
				return new RelayCommand(this.CloseAndSaveProjectCommandExecute, this.CanExecuteCloseAndSaveProjectCommand);
			}
		}

		private void CloseAndSaveProjectCommandExecute()
		{
			this.CurrentProject.SaveCommand.Execute(null);
			this.CurrentProject.Close();
			this.CurrentProject = null;
			this.CsvExporter = null;
		}

		private bool CanExecuteCloseAndSaveProjectCommand()
		{
			return this.CurrentProject != null && this.CurrentProject.SaveCommand.CanExecute(null);
		}

		/// <summary>
		/// Creates a project of the given type named NewProjectName in the Projects folder, saves
		/// it, lists it and opens it. A name that a file name can't hold, or whose project file
		/// already exists, is refused.
		/// </summary>
		public ICommand CreateProjectCommand
		{
			get
			{
				return new RelayCommand<ProjectTypeViewModel>(this.CreateProjectCommandExecute, this.CanExecuteCreateProjectCommand);
			}
		}

		private void CreateProjectCommandExecute(ProjectTypeViewModel projectType)
		{
			string filePath = Path.Combine(this._projectsFolder, this.NewProjectName + ".apj");

			var project = new ProjectViewModel(this.NewProjectName, string.Empty, Environment.UserName, projectType.DataCaptureMode);
			project.SetFileLocation(filePath);
			project.SaveCommand.Execute(null);

			var projectInfo = ReadProjectInfo(filePath);
			this.Projects.Add(projectInfo);
			this.NewProjectName = string.Empty;
			this.SetCurrentProject(projectInfo);
		}

		private bool CanExecuteCreateProjectCommand(ProjectTypeViewModel projectType)
		{
			return projectType != null && !string.IsNullOrWhiteSpace(this.NewProjectName)
				&& this.NewProjectName.IndexOfAny(Path.GetInvalidFileNameChars()) < 0
				&& !File.Exists(Path.Combine(this._projectsFolder, this.NewProjectName + ".apj"));
		}

		#endregion Commands
	}
}
