/*
 * Supplies sample data for the designer. It opens a project from a fixed file path in
 * individual-assessment mode and wraps each person in a PersonViewModel whose own views are
 * initialized. It exposes the people through ChildrenView, filtered to measurable people, the same
 * filter ProjectViewModel applies.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Windows.Data;

	public sealed class DesignProjectViewModel : ViewModelBase
	{
		public DesignProjectViewModel()
		{
			Project = new Project(
				"Yuritania School System",
				string.Empty,
				"C:\\Users\\pelmemex_000\\Documents\\Visual Studio 2013\\Projects\\AnthStat\\bin\\Debug\\Projects\\SampleAnthStatFile.apj",
				DataCaptureMode.IndividualAssessments);

			this.PeopleCollection = new ObservableCollection<PersonViewModel>();

			foreach (Person person in this.Project.People)
			{
				var viewModel = new PersonViewModel(person);
				viewModel.InitializeCollectionViews();

				this.PeopleCollection.Add(viewModel);
			}

			// View is the default view of PeopleCollection, so the filter set next applies to that
			// view.
			var view = new CollectionViewSource { Source = this.PeopleCollection };

			this.ChildrenView = view.View;
			this.ChildrenView.Filter = p => ((PersonViewModel)p).IsMeasureable;
		}

		private Project Project { get; set; }

		public ICollectionView ChildrenView { get; set; }

		private ObservableCollection<PersonViewModel> PeopleCollection { get; set; }
	}
}
