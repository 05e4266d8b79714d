using System;
using System.Collections;
using System.Xml;

using D;

namespace Diagrams.Core
{
	/// <summary>
	/// Represents a diagram node that holds an expression table and a reference table.
	/// </summary>
	public abstract partial class TableLinkedBase : CLDModelNode, IDiagramItem
	{
		/// <summary>
		/// Initializes an instance of the class.
		/// </summary>
		public TableLinkedBase (string text) : base (text)
		{
		}
		
		#region Changed Events

		/// <summary>
		/// Occurs after the expression table has been changed.
		/// </summary>
		public event EventHandler ExpressionTableChanged;
		
		/// <summary>
		/// Occurs before the expression table is changed.
		/// </summary>
		public event EventHandler ExpressionTableChanging;
		
		/// <summary>
		/// Occurs after the reference table has been changed.
		/// </summary>
		public event EventHandler ReferenceTableChanged;
		
		/// <summary>
		/// Occurs before the reference table is changed.
		/// </summary>
		public event EventHandler ReferenceTableChanging;
		
		// ExpressionTable
		
		/// <summary>
		/// Raised when the expression table is changed.
		/// </summary>
		protected virtual void OnExpressionTableChanged(EventArgs e)
		{
			// The null check skips raising when no handler is subscribed; a handler removed
			// between the check and the call on another thread could still make this throw.
			if (ExpressionTableChanged != null) {
				ExpressionTableChanged (this, e);
			}
		}

		/// <summary>
		/// Raised when the expression table is changing.
		/// </summary>
		protected virtual void OnExpressionTableChanging(EventArgs e)
		{
			if (ExpressionTableChanging != null) {
				ExpressionTableChanging (this, e);
			}
		}
		
		/// <summary>
		/// Tracks the changing event.
		/// </summary>
		private void TrackExpressionTableChanging()
		{
			// Opens an undo step and records the table as it stands before the change; the changed
			// tracker must run afterwards to close the same step.
			if (CanTrack)
			{
				Track ("Changing the expression table");
				// The old table comes first and the node second, the reverse of the order used
				// after the change, so the recorded change can tell the before state from the
				// after state.
				RecordChange (new b.S.ExpressionTableChange (ExpressionTable, this));
			}
		}

		/// <summary>
		/// Tracks the changed event.
		/// </summary>
		private void TrackExpressionTableChanged()
		{
			// Records the new table and closes the step opened by the changing tracker; if this
			// runs without that opener, EndTrack has no matching Track.
			if (CanTrack)
			{
				// The node comes first and the new table second, mirroring the before-change
				// record.
				RecordChange (new b.S.ExpressionTableChange (this, ExpressionTable));
				EndTrack ();
			}
		}
		
		// ReferenceTable
		
		/// <summary>
		/// Raised when the reference table is changed.
		/// </summary>
		protected virtual void OnReferenceTableChanged(EventArgs e)
		{
			if (ReferenceTableChanged != null) {
				ReferenceTableChanged (this, e);
			}
		}

		/// <summary>
		/// Raised when the reference table is changing.
		/// </summary>
		protected virtual void OnReferenceTableChanging(EventArgs e)
		{
			if (ReferenceTableChanging != null) {
				ReferenceTableChanging (this, e);
			}
		}
		
		/// <summary>
		/// Tracks the changing event.
		/// </summary>
		private void TrackReferenceTableChanging()
		{
			// Opens an undo step for the reference table, paired with the matching changed tracker
			// below.
			if (CanTrack)
			{
				Track ("Changing the reference table");
				RecordChange (new b.S.ReferenceTableChange (ReferenceTable, this));
			}
		}

		/// <summary>
		/// Tracks the changed event.
		/// </summary>
		private void TrackReferenceTableChanged()
		{
			if (CanTrack)
			{
				// Records the reference table after the change and closes the step that the
				// changing tracker opened.
				RecordChange (new b.S.ReferenceTableChange (this, ReferenceTable));
				EndTrack ();
			}
		}

		#endregion
		
		/// <summary>
		/// Refreshes the table binding, if any.
		/// </summary>
		private void RefreshTableBinding ()
		{
			// The binding is fetched twice; the refresh runs only when the node currently has one.
			if (((TableOwner) this).GetBinding () != null) {
				((TableOwner) this).GetBinding ().Refresh ();
			}
		}

		/// <summary>
		/// Saves the node to the XML stream.
		/// </summary>
		public override void WriteXml(XmlWriter writer)
		{
			// Base content is written first, so the table elements follow the node's own data in
			// the stream.
			base.WriteXml(writer);
			
			// A null table writes no element at all, so a missing element on load means the node
			// had no table.
			if (expressionTable != null) {
				expressionTable.Save(writer, "expression-table");
			}
			
			if (referenceTable != null) {
				referenceTable.Save(writer, "reference-table");
			}
		}
		
		/// <summary>
		/// Gets the template provider.
		/// </summary>
		public ITemplateSource GetTemplateProvider ()
		{
			// Created on first request and reused after that, so every caller gets the same
			// provider.
			if (templateProvider == null) {
				templateProvider = new TemplateProvider (this);
			}
			
			return templateProvider;
		}
		
		#region Schema Custom Fields
		
		/// <summary>
		/// Holds an expression table.
		/// </summary>
		protected IExpressionTable expressionTable;

		/// <summary>
		/// Holds a reference table.
		/// </summary>
		protected IExpressionTable referenceTable;

		/// <summary>
		/// Holds the template provider.
		/// </summary>
		private TemplateProvider templateProvider;
		
		#endregion
		
		#region Table Binding
		
		/// <summary>
		/// Binds the tables of the node to the owner.
		/// </summary>
		protected class TableChangeSink : TableOwner.TableOwnerBinding
		{
			/// <summary>
			/// Initializes the binding instance.
			/// </summary>
			public TableChangeSink (TableLinkedBase node, TableBindingOptions options) : base (node, options)
			{
				this.node = node;
			}
			
			private TableLinkedBase node;
		}
		
		#endregion
		
		#region Templates
		
		private class TemplateProvider : ITemplateSource
		{
			public TemplateProvider (TableLinkedBase node)
			{
				this.node = node;
			}
			
			private TableLinkedBase node;
			
			public ITemplateCollection GetTemplates ()
			{
				// A missing table and a table that gives no template are both skipped.
				Template expressionTemplate = (node.expressionTable != null) ? node.expressionTable.GetTemplate () : null;
				Template referenceTemplate = (node.referenceTable != null) ? node.referenceTable.GetTemplate () : null;
				
				if (expressionTemplate != null) {
					if (referenceTemplate == null) {
						return new TemplateList (expressionTemplate);
					}
					
					// When both are present the expression template always comes before the
					// reference template.
					return new TemplateList (expressionTemplate, referenceTemplate);
				}
				
				if (referenceTemplate != null) {
					return new TemplateList (referenceTemplate);
				}
				
				// Returns null rather than an empty list when neither table gives a template, so
				// callers must check for null.
				return null;
			}
		}
		
		private class TemplateList : ITemplateCollection, IEnumerable
		{
			public TemplateList (params Template[] templates)
			{
				this.templates = templates;
			}
			
			private Template[] templates;
			
			public IEnumerator GetEnumerator ()
			{
				// Enumerates the array that was passed in, without copying it.
				return templates.GetEnumerator ();
			}
		}
		
		#endregion
	}
}
