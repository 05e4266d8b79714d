/*
 * Declares shape settings for visibility, opacity, scale and maximum value, with methods giving
 * the defaults of all but scale, change events, and read-only selection state and size.
 */
using System;

namespace Collections
{
	public interface IShapeProperties
	{
		bool IsVisible { get; set; }

		double Opacity { get; set; }

		double Scale { get; set; }

		double MaxValue { get; set; }

		bool DefaultIsVisible ();

		double DefaultOpacity ();

		double DefaultMaxValue ();

		event EventHandler VisibleChanged;

		event EventHandler OpacityChanged;

		event EventHandler ScaleChanged;

		event EventHandler BoundsChanged;

		event EventHandler SelectionChanged;

		event EventHandler StyleChanged;

		bool IsSelected { get; }

		double Width { get; }

		double Height { get; }
	}
}
