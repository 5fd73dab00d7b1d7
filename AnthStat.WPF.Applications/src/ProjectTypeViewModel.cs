/*
 * Describes one project type: a title, a description and the DataCaptureMode it stands for, all
 * set by the constructor. Title and Description raise change notifications on every assignment,
 * even one that does not change the value; DataCaptureMode raises none.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;

	public sealed class ProjectTypeViewModel : ViewModelBase
	{
		#region Private Members

		private string _title = string.Empty;
		private string _description = string.Empty;
		private DataCaptureMode _mode;

		#endregion Private Members

		public ProjectTypeViewModel(string title, string description, DataCaptureMode mode)
		{
			this.Title = title;
			this.Description = description;
			this.DataCaptureMode = mode;
		}		

		public string Title
		{
			get
			{
				return this._title;
			}
			set
			{
				this._title = value;
				this.RaisePropertyChanged("Title");
			}
		}
		public DataCaptureMode DataCaptureMode
		{
			get
			{
				return this._mode;
			}
			set
			{
				this._mode = value;
			}
		}
		public string Description
		{
			get
			{
				return this._description;
			}
			set
			{
				this._description = value;
				this.RaisePropertyChanged("Description");
			}
		}
	}
}
