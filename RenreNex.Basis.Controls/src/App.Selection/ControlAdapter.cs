using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;

namespace App.Selection
{
	/// <summary>
	///The tab page
	/// </summary>
	public partial class ControlAdapter : IDisposable
	{
		/// <summary>The page control</summary>
		private TabControl tabControl;

		/**
		 * The implementation of commands
		 */

		/// <summary>
		/// The command
		/// </summary>
		private System.Windows.Input.ICommand _CloseCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _SaveCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _SaveAllProjectsCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _RunCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _BuildCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _StopCommand;

		/// <summary>The command</summary>
		private System.Windows.Input.ICommand _ReloadCommand;

		/// <summary>Whether the adapter is active</summary>
		private bool isActive;

		/// <summary>The active view</summary>
		private Control activeView;

		/// <summary>The tooltip</summary>
		private object toolTip;

		/// <summary>The last block tooltip</summary>
		private object lastBlockToolTip;

		/// <summary>The file name</summary>
		private string fileName = "";

		/// <summary>The description</summary>
		private string description = "";

		/// <summary>The zoom</summary>
		private double zoom = 1.0;

		/// <summary>The availability flags</summary>
		private bool allowCanZoom;
		private bool allowCanClose;
		private bool allowCanSave;
		private bool allowCanUndo;
		private bool allowCanRedo;
		private bool allowCanCut;
		private bool allowCanCopy;
		private bool allowCanSaveAll;
		private bool allowCanRun;
		private bool allowCanBuild;
		private bool allowCanStop;
		private bool allowCanReload;
		private bool isReadOnly;
		private bool isBusy;

		/// <summary>The counter of suspended events</summary>
		private int eventsCounter;

		/// <summary>Whether the control has the focus</summary>
		private bool isFocused;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ControlAdapter()
		{
			// Initialize the control
			this.tabControl = new TabControl();
			// The static class handlers find the adapter through Tag. A TabControl whose Tag is
			// not a ControlAdapter is ignored by them.
			this.tabControl.Tag = this;
			// Focus changes feed SetFocus, which raises FocusGained or FocusLost only when the
			// stored state actually flips.
			this.tabControl.GotFocus += this.OnGotFocus;
			this.tabControl.LostFocus += this.OnLostFocus;
			
			// Initiailize the commands
			this.InitializeCommands();
		}
		
		/// <summary>
		/// The class handlers are registered once for the whole type and fire for every TabControl.
		/// The Tag check narrows them to controls owned by an adapter.
		/// </summary>
		static ControlAdapter()
		{
			// Showing or hiding the control re-reads the selected page so the mirrored status is
			// current. SelectionChanged is not raised for this.
			TabControl.IsVisibleProperty.Changed.AddClassHandler<TabControl>((x, args) => {
				var tabPane = x.Tag as ControlAdapter;
				if (tabPane != null)
				{
					RefreshPage(tabPane.SelectedProject);
					tabPane.RefreshStatus();
				}
			});
			// Order matters here. The page is refreshed before its status is mirrored, so
			// SelectionChanged listeners already see the new values. Only then are the IsActive
			// flags of the pages updated.
			TabControl.SelectedItemProperty.Changed.AddClassHandler<TabControl>((x, args) => {
				var tabPane = x.Tag as ControlAdapter;
				if (tabPane != null)
				{
					RefreshPage(tabPane.SelectedProject);
					tabPane.RefreshStatus();
					tabPane.OnSelectionChanged(args);
					tabPane.RefreshTabStates();
				}
			});
		}

		/// <summary>
		/// Gets the tab control
		/// </summary>
		/// <returns>The control</returns>
		public TabControl TabControl
		{
			get
			{
				return this.tabControl;
			}
		}

		/// <summary>
		/// Returns the control that holds the tabs.
		/// </summary>
		public Control GetControl()
		{
			return this.tabControl;
		}

		/// <summary>
		///Tab page index
		/// </summary>
		/// <value>The integer</value>
		public int SelectedIndex
		{
			get
			{
				// This is -1 while nothing is selected.
				return this.TabControl.SelectedIndex;
			}
			set
			{
				this.TabControl.SelectedIndex = value;
			}
		}
		
		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand CloseCommand
		{
			get
			{
				return this._CloseCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand SaveCommand
		{
			get
			{
				return this._SaveCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand SaveAllProjectsCommand
		{
			get
			{
				return this._SaveAllProjectsCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand RunCommand
		{
			get
			{
				return this._RunCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand BuildCommand
		{
			get
			{
				return this._BuildCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand StopCommand
		{
			get
			{
				return this._StopCommand;
			}
		}

		/// <summary>
		/// Gets the command
		/// </summary>
		/// <returns>The command</returns>
		public System.Windows.Input.ICommand ReloadCommand
		{
			get
			{
				return this._ReloadCommand;
			}
		}

		/// <summary>
		/// Initializes the commands
		/// </summary>
		private void InitializeCommands()
		{
			// Initialize		
			this._CloseCommand = new CloseProjectCommand(this);
			this._SaveCommand = new SaveProjectCommand(this);
			this._SaveAllProjectsCommand = new SaveAllCommand(this);
			this._RunCommand = new RunProjectCommand(this);
			this._BuildCommand = new BuildProjectCommand(this);
			this._StopCommand = new StopProjectCommand(this);
			this._ReloadCommand = new ReloadProjectCommand(this);
		}
	}
}
