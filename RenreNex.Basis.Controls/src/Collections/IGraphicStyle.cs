/*
 * Declares a plot style whose template, plot type, title, data step, marks and grid each come with
 * a Changing and a Changed event. Its edits run between BeginEdit and EndEdit or CancelEdit, with
 * IsEditing, EditBegun and EditEnded to follow them.
 */
using System;

using App.Tabs;
using Commands;
using Diagrams.Parameters;

namespace Collections
{
	public interface IGraphicStyle
	{
		PlotTemplate Template { get; set; }

		event EventHandler TemplateChanging;

		event EventHandler TemplateChanged;

		DisplayMode PlotType { get; set; }

		event EventHandler PlotTypeChanging;

		event EventHandler PlotTypeChanged;

		string Title { get; set; }

		event EventHandler TitleChanging;

		event EventHandler TitleChanged;

		short DataStep { get; set; }

		event EventHandler DataStepChanging;

		event EventHandler DataStepChanged;

		bool ShowMarks { get; set; }

		event EventHandler ShowMarksChanging;

		event EventHandler ShowMarksChanged;

		bool ShowGrid { get; set; }

		event EventHandler ShowGridChanging;

		event EventHandler ShowGridChanged;

		ChangingSourceBase Source { get; }

		void BeginEdit ();

		void EndEdit ();

		void CancelEdit ();

		bool IsEditing { get; }

		event EventHandler EditBegun;

		event EventHandler EditEnded;
	}
}
