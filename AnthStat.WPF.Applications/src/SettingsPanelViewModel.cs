/*
 * Keeps one flag for whether the settings panel is shown and a command that flips it. The setter
 * raises a notification only on a real change, and the command can always run, so each execution
 * toggles the panel.
 */
namespace AnthStat.WPF.Applications
{
	using System.Windows.Input;

	public sealed class SettingsPanelViewModel : ViewModelBase
	{
		private bool _isShowingSettingsPanel;		

		public SettingsPanelViewModel()
		{ }		

		public bool IsShowingSettingsPanel
		{
			get
			{
				return this._isShowingSettingsPanel;
			}
			set
			{
				if (this._isShowingSettingsPanel != value)
				{
					this._isShowingSettingsPanel = value;
					this.RaisePropertyChanged("IsShowingSettingsPanel");
				}
			}
		}

		public ICommand ToggleShowSettingsCommand
		{
			get
			{
				return new RelayCommand(this.ToggleShowSettingsCommandExecute, this.CanExecuteToggleShowSettingsCommand);
			}
		}

		private void ToggleShowSettingsCommandExecute()
		{
			this.IsShowingSettingsPanel = !this.IsShowingSettingsPanel;
		}

		private bool CanExecuteToggleShowSettingsCommand()
		{
			return true;
		}
	}
}
