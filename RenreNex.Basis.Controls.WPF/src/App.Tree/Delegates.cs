/*
 * Declares the App.Tree change-notification delegates. Each takes the sender as object plus its
 * own event-args type, and C# delegate types stay distinct even when their shapes match, so a
 * handler built for one cannot be assigned to another.
 */
using Factories;

namespace App.Tree
{
	public delegate void RecordChangedHandler(object sender, RecordEventArgs e);

	public delegate void GroupChangedHandler(object sender, ChangeArgs e);

	public delegate void PlotChangedHandler(object sender, PlotEventArgs e);

	public delegate void SeriesChangedHandler(object sender, ElementEventArgs e);

	public delegate void ItemChangedHandler(object sender, ProjectPopupEventArgs e);

	public delegate void ElementChangedHandler(object sender, ItemEventArgs e);

	public delegate void ValueChangedHandler(object sender, ArgumentIndexEventArgs e);

	public delegate void PlotDataChangedHandler(object sender, ArgumentMovedEventArgs e);

	public delegate void SeriesAddedHandler(object sender, LexemeEventArgs e);
}
