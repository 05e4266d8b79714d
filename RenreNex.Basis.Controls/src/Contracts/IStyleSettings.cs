/*
 * Declares a chart's style settings as explicit Get/Set method pairs for flags, widths and
 * palettes, with read-only accessors for the border and both axes. Change notification comes
 * through a long list of Add/Remove pairs that each take a plain EventHandler. The contract has no
 * Raise methods and does not tie any setter to any event, so when and which events fire is left
 * entirely to the implementation.
 */
using System;

namespace Contracts
{
	/// <summary>
	/// The style settings of a chart with change notifications.
	/// </summary>
	public interface IStyleSettings
	{
		/// <summary>
		/// Border, AxisX and AxisY have getters only, so the interface gives no way to replace
		/// these objects, only to read them.
		/// </summary>
		IStockHolder GetBorder();

		bool GetBorderVisible();

		void SetBorderVisible(bool value);

		bool GetLegendVisible();

		void SetLegendVisible(bool value);

		/// <summary>
		/// The contract puts no range on LineWidth or MarkerSize; zero or negative ints are
		/// accepted by the signatures, and any checking is up to the implementation.
		/// </summary>
		int GetLineWidth();

		void SetLineWidth(int value);

		int GetMarkerSize();

		void SetMarkerSize(int value);

		bool GetShowLabels();

		void SetShowLabels(bool value);

		bool GetShowTitle();

		void SetShowTitle(bool value);

		/// <summary>
		/// Palette and FallbackPalette are two independent Density values with separate setters;
		/// nothing here keeps them in step or relates one to the other.
		/// </summary>
		Density GetPalette();

		void SetPalette(Density value);

		Density GetFallbackPalette();

		void SetFallbackPalette(Density value);

		IStock GetAxisX();

		IStock GetAxisY();

		bool GetIsStacked();

		void SetIsStacked(bool value);

		bool GetIsSmooth();

		void SetIsSmooth(bool value);

		/// <summary>
		/// Handlers receive only EventArgs, with no old or new value, so a listener that needs the
		/// current setting has to read it back through the matching getter.
		/// </summary>
		void AddValueChanged(EventHandler handler);

		void RemoveValueChanged(EventHandler handler);

		void AddLabelChanged(EventHandler handler);

		void RemoveLabelChanged(EventHandler handler);

		void AddColorChanged(EventHandler handler);

		void RemoveColorChanged(EventHandler handler);

		void AddStyleChanged(EventHandler handler);

		void RemoveStyleChanged(EventHandler handler);

		void AddWidthChanged(EventHandler handler);

		void RemoveWidthChanged(EventHandler handler);

		void AddMarkerChanged(EventHandler handler);

		void RemoveMarkerChanged(EventHandler handler);

		void AddDataChanged(EventHandler handler);

		void RemoveDataChanged(EventHandler handler);

		void AddSizeChanged(EventHandler handler);

		void RemoveSizeChanged(EventHandler handler);

		void AddVisibilityChanged(EventHandler handler);

		void RemoveVisibilityChanged(EventHandler handler);

		void AddOrderChanged(EventHandler handler);

		void RemoveOrderChanged(EventHandler handler);

		void AddOffsetChanged(EventHandler handler);

		void RemoveOffsetChanged(EventHandler handler);

		void AddScaleChanged(EventHandler handler);

		void RemoveScaleChanged(EventHandler handler);

		void AddRangeChanged(EventHandler handler);

		void RemoveRangeChanged(EventHandler handler);

		void AddTickChanged(EventHandler handler);

		void RemoveTickChanged(EventHandler handler);

		void AddAxisChanged(EventHandler handler);

		void RemoveAxisChanged(EventHandler handler);

		void AddGridChanged(EventHandler handler);

		void RemoveGridChanged(EventHandler handler);

		void AddFontChanged(EventHandler handler);

		void RemoveFontChanged(EventHandler handler);

		void AddAlignChanged(EventHandler handler);

		void RemoveAlignChanged(EventHandler handler);

		void AddShapeChanged(EventHandler handler);

		void RemoveShapeChanged(EventHandler handler);

		void AddFillChanged(EventHandler handler);

		void RemoveFillChanged(EventHandler handler);

		void AddEdgeChanged(EventHandler handler);

		void RemoveEdgeChanged(EventHandler handler);

		void AddCaptionChanged(EventHandler handler);

		void RemoveCaptionChanged(EventHandler handler);

		void AddFormatChanged(EventHandler handler);

		void RemoveFormatChanged(EventHandler handler);

		void AddModeChanged(EventHandler handler);

		void RemoveModeChanged(EventHandler handler);

		void AddLayoutChanged(EventHandler handler);

		void RemoveLayoutChanged(EventHandler handler);

		void AddStateChanged(EventHandler handler);

		void RemoveStateChanged(EventHandler handler);

		/// <summary>
		/// Remove methods take the same delegate instance that was added, so a caller must keep
		/// that reference to unsubscribe.
		/// </summary>
		void AddSelectionChanged(EventHandler handler);

		void RemoveSelectionChanged(EventHandler handler);

		void AddFocusChanged(EventHandler handler);

		void RemoveFocusChanged(EventHandler handler);
	}
}
