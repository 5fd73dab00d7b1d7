/*
 * Holds descriptive details of a project file. Only DataCaptureMode raises a change notification,
 * and only when the value differs, so views bound to the other properties see only the values
 * present when they bind.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System.IO;

	public sealed class ProjectInfoViewModel : ViewModelBase
	{
		private DataCaptureMode _dataCaptureMode;

		public FileInfo FileInfo { get; set; }

		public string Name { get; set; }

		public string Author { get; set; }

		public string Description { get; set; }

		public string IndicatorSet { get; set; }

		public DataCaptureMode DataCaptureMode
		{
			get
			{
				return this._dataCaptureMode;
			}
			set
			{
				if (this._dataCaptureMode != value)
				{
					this._dataCaptureMode = value;
					this.RaisePropertyChanged("DataCaptureMode");
				}
			}
		}
	}
}
