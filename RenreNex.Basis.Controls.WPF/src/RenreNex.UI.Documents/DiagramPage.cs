/*
 * Hosts a design page and an equation page as tabs along the bottom of a tab control, with tab
 * headers read once from resources. GetActiveState returns a view of whichever page is current,
 * and the record handlers pass that view with each change into StartRecord or CompleteRecord
 * commands.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using App.Layout;
using Model;
using Factories;

namespace RenreNex.UI.Documents
{
	public partial class DiagramPage
	{
		private static readonly string diagramHeader;
		private static readonly string equationHeader;
		
		private DesignPage designPage;
		private EquationPage equationPage;
		
		static DiagramPage()
		{
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(typeof(DiagramPage));
			
			diagramHeader = rm.GetString("diagramText");
			equationHeader = rm.GetString("equationText");
		}
		
		public DiagramPage()
		{
			// The design page is created as a PageDesigner and stored through its DesignPage type.
			designPage = new PageDesigner(this);
			equationPage = new EquationPage(this);
			
			designPage.HostTab().Header = diagramHeader;
			equationPage.HostTab().Header = equationHeader;
			
			TabControl tab = tabs.GetTabControl();
			
			tab.TabStripPlacement = Dock.Bottom;
			tab.Items.Add(designPage.HostTab());
			// Each tab is added and then made current; the last call selects the equation page.
			tabs.SetCurrentPage(designPage);
			tab.Items.Add(equationPage.HostTab());
			tabs.SetCurrentPage(equationPage);
		}
		
		public DesignPage DesignTab { get { return designPage; } }
		
		public EquationPage EquationTab { get { return equationPage; } }
		
		public override Subject GetActiveState()
		{
			// Any current page other than equationPage yields the design view.
			if (tabs.GetCurrentPage() != equationPage)
				return designPage.CreateView();
			else
				return equationPage.CreateView();
		}
		
		public event EventHandler DesignChanged;
		public event EventHandler EquationChanged;
		
		protected virtual void OnDesignChanged(EventArgs e)
		{
			if (DesignChanged != null)
				DesignChanged(this, e);
		}
		
		protected virtual void OnEquationChanged(EventArgs e)
		{
			if (EquationChanged != null)
				EquationChanged(this, e);
		}
		
		/// <summary>
		/// A null source is ignored; attaching the same source twice subscribes each handler twice,
		/// so each Click or DoubleClick would send two commands.
		/// </summary>
		private void AttachSource(IPageEvents source)
		{
			if (source != null)
			{
				source.Click += RecordDesignChange;
				source.DoubleClick += RecordEquationChange;
			}
		}
		
		private void DetachSource(IPageEvents source)
		{
			if (source != null)
			{
				source.Click -= RecordDesignChange;
				source.DoubleClick -= RecordEquationChange;
			}
		}
		
		/// <summary>
		/// Click sends StartRecord and DoubleClick sends CompleteRecord; both send only while
		/// IsActive holds and diagramPage is set.
		/// </summary>
		private void RecordDesignChange(object sender, ValueChangedArgs e)
		{
			if (IsActive && (diagramPage != null))
				diagramPage.SendCommand(new RecordBase.StartRecord(GetActiveState(), e.Change()));
		}
		
		private void RecordEquationChange(object sender, ValueChangedArgs e)
		{
			if (IsActive && (diagramPage != null))
				diagramPage.SendCommand(new RecordBase.CompleteRecord(GetActiveState(), e.Change()));
		}
	}
}
