/*
 * Writes every person's measurements in the current project to a semicolon-separated text file,
 * one row per measurement, and reports progress and a result message to the bound view.
 * ExportCommand runs ExportTo on a background task. ExportTo sets IsExporting, writes a header row
 * and then a row for each measurement. A continuation on the captured synchronization context then
 * clears IsExporting and ExportProgress and makes WPF re-query command state. Both the close and
 * export commands refuse to run while IsExporting is set.
 */
namespace AnthStat.WPF.Applications
{
	using AnthStat.Domain;
	using System;
	using System.Linq;
	using System.Windows.Input;
	using System.IO;
	using System.Text;
	using System.Threading.Tasks;

	public sealed class CsvExporterViewModel : ViewModelBase
	{
		/// <summary>
		/// Source of the people, their measurements and the capture mode; it is read when the
		/// export runs, so rows reflect the project at that moment.
		/// </summary>
		private readonly  ProjectViewModel _projectViewModel;
		
		private bool _isDisplaying;
		private bool _isDisplayingResults;
		private bool _isExporting;

		/// <summary>
		/// Fraction from 0 to 1 that grows once per person during an export; it is reset to 0
		/// before and after each run.
		/// </summary>
		private double _exportProgress;

		private string _fileName = string.Empty;
		/// <summary>
		/// Result text shown once an export ends: a record count on success or the exception
		/// message on failure, and empty while a new export is running.
		/// </summary>
		private string _recordsExported = string.Empty;

		public CsvExporterViewModel(ProjectViewModel projectViewModel)
		{
			this._projectViewModel = projectViewModel;

			// With an empty name, ExportCommand cannot run until the view sets one.
			this.FileName = string.Empty;
		}

		public double ExportProgress
		{
			get
			{
				return this._exportProgress;
			}
			private set
			{
				this._exportProgress = value;
				this.RaisePropertyChanged("ExportProgress");
			}
		}

		public string RecordsExported
		{
			get
			{
				return this._recordsExported;
			}
			private set
			{
				this._recordsExported = value;
				this.RaisePropertyChanged("RecordsExported");
			}
		}

		public string FileName
		{
			get
			{
				return this._fileName;
			}
			set
			{
				this._fileName = value;
				this.RaisePropertyChanged("FileName");
			}
		}

		public bool IsDisplaying
		{
			get
			{
				return this._isDisplaying;
			}
			set
			{
				this._isDisplaying = value;
				this.RaisePropertyChanged("IsDisplaying");
			}
		}		

		public bool IsDisplayingResults
		{
			get
			{
				return this._isDisplayingResults;
			}
			set
			{
				this._isDisplayingResults = value;
				this.RaisePropertyChanged("IsDisplayingResults");
			}
		}		

		public bool IsExporting
		{
			get
			{
				return this._isExporting;
			}
			private set
			{
				this._isExporting = value;
				this.RaisePropertyChanged("IsExporting");
			}
		}

		/// <summary>
		/// Each read builds a new RelayCommand, whose CanExecuteChanged hooks
		/// CommandManager.RequerySuggested; that is how the re-query after an export re-enables the
		/// buttons.
		/// </summary>
		public ICommand CloseCsvExporterCommand
		{
			get
			{
				return new RelayCommand(this.CloseCsvExporterCommandExecute, this.CanExecuteCloseCsvExporterCommand);
			}
		}

		private void CloseCsvExporterCommandExecute()
		{
			// Both flags are cleared, so the previous result stays hidden when the exporter is
			// shown again, until ExportTo sets IsDisplayingResults.
			this.IsDisplaying = false;
			this.IsDisplayingResults = false;
		}

		/// <summary>
		/// Closing is refused while a file is being written, so the panel cannot disappear in the
		/// middle of an export.
		/// </summary>
		private bool CanExecuteCloseCsvExporterCommand()
		{
			if (this.IsExporting)
			{
				return false;
			}

			return true;
		}


		public ICommand ExportCommand
		{
			get
			{
				return new RelayCommand(this.ExportCommandExecute, this.CanExecuteExportCommand);
			}
		}

		/// <summary>
		/// A long-running task on the default scheduler keeps the UI thread free. ContinueWith runs
		/// whether the export finished or threw, and FromCurrentSynchronizationContext binds it to
		/// the thread that executed the command.
		/// </summary>
		private void ExportCommandExecute()
		{
			Task.Factory.StartNew(
				() =>
				{
					// Cleared first so a message from an earlier run is not shown while this one
					// is in progress.
					this.RecordsExported = string.Empty;

					this.ExportTo(this.FileName);
				}, System.Threading.CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default)
						.ContinueWith(task =>
						{
							this.IsExporting = false;
							this.ExportProgress = 0;
							// CanExecute depends on IsExporting, which CommandManager does not
							// watch, so a re-query is forced here to re-enable Export and Close.
							System.Windows.Input.CommandManager.InvalidateRequerySuggested();
						}, TaskScheduler.FromCurrentSynchronizationContext());
		}

		/// <summary>
		/// Export needs a file name that is neither null nor empty, and no export already running.
		/// </summary>
		private bool CanExecuteExportCommand()
		{
			if (this.IsExporting
				|| string.IsNullOrEmpty(this.FileName))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Returns true only when the whole file was written and closed. Any exception is caught,
		/// turned into the result message and gives false. IsExporting is set at the start and
		/// cleared in finally, whatever the outcome.
		/// </summary>
		private bool ExportTo(string fileName)
		{
			this.IsExporting = true;
			this.IsDisplayingResults = true;
			this.ExportProgress = 0;

			bool returnResult = false;

			int recordsExported = 0;

			try
			{
				// StreamWriter creates or overwrites the file. The using block flushes and closes
				// it before the success message is set, so a failure while closing is also
				// reported as a failed export.
				using (var writer = new StreamWriter(fileName))
				{
					// A first line of sep=; is a hint that some spreadsheet programs read to pick
					// the separator; other readers see it as an ordinary first line.
					writer.WriteLine("sep=;");
		
					//
					// Headers
					//
					StringBuilder sb = new StringBuilder();

					// Header names must stay in the same order as the values appended for each
					// measurement below, so adding or moving a column means changing both lists.
					// Each name, like each value, is followed by ';', so every row ends with a
					// trailing separator.
					sb.Append("GlobalRecordId;");
					sb.Append("NumericId;");
					sb.Append("UserCreated;");
					sb.Append("UserUpdated;");
					sb.Append("DateCreated;");
					sb.Append("DateUpdated;");

					//
					// ENA Specific Headers
					//
					if (this._projectViewModel.DataCaptureMode == DataCaptureMode.NutritionalSurvey)
					{
						// These three columns exist only in nutritional-survey mode, and the row
						// loop checks the same condition, so headers and values line up in either
						// mode.
						sb.Append("Team;");
						sb.Append("Cluster;");
						sb.Append("Household;");
					}

					sb.Append("LastName;");
					sb.Append("FirstName;");
					sb.Append("Sex;");

					sb.Append("DateBirth;");
					sb.Append("IsDateBirthEstimated;");

					sb.Append("StreetAddress;");
					sb.Append("City;");
					sb.Append("Adm1;");
					sb.Append("Adm2;");
					sb.Append("Adm3;");
					sb.Append("PostalCode;");
					sb.Append("Country;");

					sb.Append("SurveyDate;");

					sb.Append("AgeDays").Append(";");
					sb.Append("AgeMonths").Append(";");
					sb.Append("AgeYears").Append(";");

					sb.Append("BodyMassIndex").Append(";");

					sb.Append("HasOedema").Append(";");

					sb.Append("HeadCircumference").Append(";");

					sb.Append("Height").Append(";");

					sb.Append("Weight").Append(";");

					sb.Append("SubscapularSkinfold").Append(";");

					sb.Append("TricepsSkinfold").Append(";");

					sb.Append("MidUpperArmCircumference").Append(";");

					sb.Append("IsRecumbent").Append(";");

					sb.Append("Notes").Append(";");

					// Indicator columns come in P and Z pairs, in the same order as the
					// measurement values appended below.
					sb.Append("WHOBMIP").Append(";");
					sb.Append("WHOBMIZ").Append(";");

					sb.Append("WHOHAP").Append(";");
					sb.Append("WHOHAZ").Append(";");

					sb.Append("WHOHCP").Append(";");
					sb.Append("WHOHCZ").Append(";");

					sb.Append("WHOMUACP").Append(";");
					sb.Append("WHOMUACZ").Append(";");

					sb.Append("WHOSSFP").Append(";");
					sb.Append("WHOSSFZ").Append(";");

					sb.Append("WHOTSFP").Append(";");
					sb.Append("WHOTSFZ").Append(";");

					sb.Append("WHOWAP").Append(";");
					sb.Append("WHOWAZ").Append(";");

					sb.Append("WHOWHP").Append(";");
					sb.Append("WHOWHZ").Append(";");

					writer.WriteLine(sb.ToString());

					// Counts people in the unfiltered source collection, the same one the loop
					// walks, so people hidden by the view's filter are exported too.
					var totalPeople = this._projectViewModel.ChildrenView.SourceCollection.Cast<PersonViewModel>().Count();
		
					// Each person adds this much to ExportProgress, so it reaches about 1 after
					// the last one; with 4 people that is 0.25 each. With no people the division
					// gives infinity, but the loop never runs.
					var increment = (1.0 / totalPeople);

					foreach (PersonViewModel personViewModel in this._projectViewModel.ChildrenView.SourceCollection)
					{
						// Progress moves once per person, not per measurement, so a person with
						// many measurements advances it as much as one with none.
						this.ExportProgress += increment;

						// Export Person
						foreach (MeasurementViewModel measurement in personViewModel.MeasurementsView)
						{
							//
							// Person
							//
							sb = new StringBuilder();

							// The person columns are repeated on every measurement row, and a
							// person with no measurements gives no row at all. Non-text values use
							// Append's default formatting; only text fields go through Escape.
							sb.Append(personViewModel.GlobalRecordId).Append(";");
							sb.Append(personViewModel.NumericId).Append(";");
							sb.Append(personViewModel.UserCreated).Append(";");
							sb.Append(personViewModel.UserUpdated).Append(";");
							sb.Append(personViewModel.DateCreated).Append(";");
							sb.Append(personViewModel.DateUpdated).Append(";");

							//
							// ENA Specific
							//
							if (this._projectViewModel.DataCaptureMode == DataCaptureMode.NutritionalSurvey)
							{
								sb.Append(Escape(personViewModel.Team)).Append(";");
								sb.Append(personViewModel.Cluster).Append(";");
								sb.Append(Escape(personViewModel.Household)).Append(";");
							}

							sb.Append(Escape(personViewModel.LastName)).Append(";");
							sb.Append(Escape(personViewModel.FirstName)).Append(";");
							sb.Append(personViewModel.Sex).Append(";");

							sb.Append(personViewModel.DateBirth).Append(";");
							sb.Append(personViewModel.IsDateBirthEstimated).Append(";");

							sb.Append(Escape(personViewModel.StreetAddress)).Append(";");
							sb.Append(Escape(personViewModel.City)).Append(";");
							sb.Append(Escape(personViewModel.Adm1)).Append(";");
							sb.Append(Escape(personViewModel.Adm2)).Append(";");
							sb.Append(Escape(personViewModel.Adm3)).Append(";");
							sb.Append(Escape(personViewModel.PostalCode)).Append(";");
							sb.Append(Escape(personViewModel.Country)).Append(";");

							//
							// Measurement
							//
							sb.Append(measurement.DateMeasurement).Append(";");

							sb.Append(measurement.AgeDays).Append(";");
							sb.Append(measurement.AgeMonths).Append(";");
							sb.Append(measurement.AgeYears).Append(";");

							sb.Append(measurement.BodyMassIndex).Append(";");

							sb.Append(measurement.HasOedema).Append(";");

							sb.Append(measurement.HeadCircumference).Append(";");

							sb.Append(measurement.Height).Append(";");

							sb.Append(measurement.Weight).Append(";");

							sb.Append(measurement.SubscapularSkinfold).Append(";");

							sb.Append(measurement.TricepsSkinfold).Append(";");

							sb.Append(measurement.MidUpperArmCircumference).Append(";");

							sb.Append(measurement.IsRecumbent).Append(";");

							sb.Append(Escape(measurement.Notes)).Append(";");

							sb.Append(measurement.WHOBMIP).Append(";");
							sb.Append(measurement.WHOBMIZ).Append(";");
							sb.Append(measurement.WHOHAP).Append(";");
							sb.Append(measurement.WHOHAZ).Append(";");
							sb.Append(measurement.WHOHCP).Append(";");
							sb.Append(measurement.WHOHCZ).Append(";");
							sb.Append(measurement.WHOMUACP).Append(";");
							sb.Append(measurement.WHOMUACZ).Append(";");
							sb.Append(measurement.WHOSSFP).Append(";");
							sb.Append(measurement.WHOSSFZ).Append(";");
							sb.Append(measurement.WHOTSFP).Append(";");
							sb.Append(measurement.WHOTSFZ).Append(";");
							sb.Append(measurement.WHOWAP).Append(";");
							sb.Append(measurement.WHOWAZ).Append(";");
							sb.Append(measurement.WHOWHP).Append(";");
							sb.Append(measurement.WHOWHZ).Append(";");

							writer.WriteLine(sb.ToString());

							// Counts rows, one per measurement, not people; the success message
							// reports this number.
							recordsExported++;
						}
					}

					// Ends the file with an empty line after the last row.
					writer.WriteLine();
				}

				// Set only when the whole file was written. On failure it tells why instead.
				this.RecordsExported = recordsExported + " records written.";
				returnResult = true;
			}
			catch (Exception ex)
			{
				// On failure the view shows the reason instead of a count, and a file that was
				// already opened may be left with some rows in it.
				this.RecordsExported = "Export failed: " + ex.Message;
				returnResult = false;
			}
			finally
			{
				// Cleared here on the background thread and again by the continuation on the
				// captured context.
				this.IsExporting = false;
			}

			return returnResult;
		}

		/// <summary>
		/// Quotes a text that holds the separator, a quote or a line break, doubling its quotes,
		/// so that it stays one field of its row.
		/// </summary>
		private static string Escape(string value)
		{
			if (value == null || value.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0)
			{
				return value;
			}

			// Null and text without ';', '"', CR or LF are returned as they are; for example a;b
			// becomes "a;b", and 5" tall becomes "5"" tall". Append writes a null string as
			// nothing.
			return "\"" + value.Replace("\"", "\"\"") + "\"";
		}
	}
}
