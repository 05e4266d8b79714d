/*
 * Keeps a fixed number of (x, y) points in two parallel double arrays and exposes them as a
 * non-generic dictionary keyed by x. The x values sit on an even grid across the horizontal extent
 * of a bounds rectangle, and only the y values are edited directly. Setters for bounds, spacing
 * mode, cardinality, resolution and caption raise a changing/changed pair around the edit. Where
 * the grid or the rounding depends on the setting, they also realign x or round y point by point,
 * and each point edit raises point events wrapped in one kind-change pair per batch. Bulk
 * operations (cardinality change, ApplySnapshot, ResetToDefaults) raise the outer events first,
 * then raise a suspend counter so nested setters stay silent until Resume. A version counter
 * bumped by every point edit lets enumerators detect changes made while they are in use.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Reflection;
using App.Core;
using EditActions;
using Wrappers;

namespace App.Adapters
{
	public class PointSeries : IDictionary, ICollection, IEnumerable, ICloneable
	{
		/// <summary>
		/// Live view over the owner's x values: it reads the owner's count and array on each call,
		/// so it follows later edits and array replacements without being rebuilt.
		/// </summary>
		protected class KeyCollection : IndexedCollectionBase
		{
			protected readonly PointSeries owner;

			public override int Count
			{
				get
				{
					return owner.count;
				}
			}

			public override double GetKey(int index)
			{
				return owner.GetXValue(index);
			}

			public override void CopyTo(Array array, int arrayIndex)
			{
				// Copies exactly count values starting at index 0; the backing array can be longer
				// than count, and the slots past count are never exposed.
				Array.Copy(owner.xValues, 0, array, arrayIndex, owner.count);
			}

			public override IEnumerator GetEnumerator()
			{
				return new SeriesEnumerator(owner, EnumeratorMode.Keys);
			}

			public KeyCollection(PointSeries series)
			{
				owner = series;
			}
		}

		/// <summary>
		/// Live view over the owner's y values; here GetKey returns the y value at the given index.
		/// </summary>
		protected class ValueCollection : IndexedCollectionBase
		{
			protected readonly PointSeries owner;

			public override int Count
			{
				get
				{
					return owner.count;
				}
			}

			public override double GetKey(int index)
			{
				return owner.GetYValue(index);
			}

			public override void CopyTo(Array array, int arrayIndex)
			{
				Array.Copy(owner.yValues, 0, array, arrayIndex, owner.count);
			}

			public override IEnumerator GetEnumerator()
			{
				return new SeriesEnumerator(owner, EnumeratorMode.Values);
			}

			public ValueCollection(PointSeries series)
			{
				owner = series;
			}
		}

		/// <summary>
		/// Walks the owner's points by index, with Current returning x, y or a DictionaryEntry
		/// according to the mode fixed at construction.
		/// </summary>
		protected class SeriesEnumerator : IDictionaryEnumerator, IEnumerator
		{
			private PointSeries series;

			private int version;

			private EnumeratorMode mode;

			private bool valid;

			private int index;

			private double currentKey;

			private double currentValue;

			public SeriesEnumerator(PointSeries series, EnumeratorMode mode)
			{
				this.series = series;
				// Captures the owner's version so that MoveNext can detect any SetPoint call made
				// after the enumerator was created.
				version = series.version;
				this.mode = mode;
				valid = false;
				index = -1;
				currentKey = double.NaN;
				currentValue = double.NaN;
			}

			public void Reset()
			{
				valid = false;
				index = -1;
				currentKey = double.NaN;
				currentValue = double.NaN;
			}

			/// <summary>
			/// With count 3, successive calls land on indexes 0, 1 and 2 and return true, then move
			/// to 3 and return false; later calls take the first branch and keep returning false
			/// without advancing further.
			/// </summary>
			public bool MoveNext()
			{
				// The check runs on every call, including after the end, so an edit made at any
				// time after construction makes the next MoveNext throw.
				if (version != series.version)
				{
					throw new InvalidOperationException();
				}

				if (index >= series.count)
				{
					valid = false;
				}
				else
				{
					index++;
					if (index < series.count)
					{
						currentKey = series.xValues[index];
						currentValue = series.yValues[index];
						valid = true;
					}
					else
					{
						valid = false;
					}
				}

				return valid;
			}

			/// <summary>
			/// Throws before the first MoveNext, after Reset and once the end has been passed; Keys
			/// mode boxes the x value, Values mode the y value, and Entries returns both as a pair.
			/// </summary>
			public object Current
			{
				get
				{
					if (!valid)
					{
						throw new InvalidOperationException();
					}

					if (mode == EnumeratorMode.Keys)
					{
						return currentKey;
					}

					if (mode == EnumeratorMode.Values)
					{
						return currentValue;
					}

					return new DictionaryEntry(currentKey, currentValue);
				}
			}

			public DictionaryEntry Entry
			{
				get
				{
					if (!valid)
					{
						throw new InvalidOperationException();
					}

					return new DictionaryEntry(currentKey, currentValue);
				}
			}

			public object Key
			{
				get
				{
					if (!valid)
					{
						throw new InvalidOperationException();
					}

					return currentKey;
				}
			}

			public object Value
			{
				get
				{
					if (!valid)
					{
						throw new InvalidOperationException();
					}

					return currentValue;
				}
			}
		}

		protected enum EnumeratorMode
		{
			Keys,
			Values,
			Entries
		}

		/// <summary>
		/// Interpolate treats two end x values that differ by no more than this amount as one
		/// vertical position, which avoids dividing by a near-zero width.
		/// </summary>
		protected const double Tolerance = 1E-07;

		/// <summary>
		/// Number of live points; InitializeValues and LoadValues set it equal to cardinality.
		/// </summary>
		private int count;

		private int version;

		/// <summary>
		/// Grid x positions kept in ascending order; FindXIndex binary-searches them, so every
		/// write has to keep that order.
		/// </summary>
		private double[] xValues;

		private double[] yValues;

		private IndexedCollectionBase keyList;

		private IndexedCollectionBase valueList;

		/// <summary>
		/// X and width define the x grid; the vertical edges are stored and reported, and
		/// InitializeValues starts every y at GetTop.
		/// </summary>
		private RectangleD bounds;

		/// <summary>
		/// Chooses how Resample(GraphData) fills grid slots between source points: Step repeats the
		/// current source y, Linear interpolates, and any other value throws.
		/// </summary>
		private Alignment spacingMode;

		private int cardinality;

		/// <summary>
		/// Step size for y values; its count of decimals becomes yPrecision, which Interpolate and
		/// RoundYValues use for rounding.
		/// </summary>
		private double resolution;

		private TemplateKey caption;

		/// <summary>
		/// Decimal places used to round interior grid x values, derived from the grid spacing width
		/// / (cardinality - 1).
		/// </summary>
		private int xPrecision;

		private int yPrecision;

		private ModeHandler changing;

		private ModeHandler changed;

		private LayoutHandler seriesChanging;

		private LayoutHandler seriesChanged;

		private LevelHandler seriesKindChanging;

		private LevelHandler seriesKindChanged;

		private ExpandHandler pointChanging;

		private ExpandHandler pointChanged;

		/// <summary>
		/// While nonzero, every On* raiser skips its handlers; Suspend and Resume move it up and
		/// down.
		/// </summary>
		private int suspendCount;

		/// <summary>
		/// Created lazily by GetXArgs and GetYArgs and then reused for every kind-change batch on
		/// that axis.
		/// </summary>
		private SeriesKindEventArgs xArgs;

		private SeriesKindEventArgs yArgs;

		public object SyncRoot
		{
			get
			{
				return this;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}

		public int Count
		{
			get
			{
				return count;
			}
		}

		public PointSeries()
			: this(PlotModel.DefaultSteps)
		{
		}

		/// <summary>
		/// The order matters. Arrays and bounds must exist before SetCardinalityCore computes
		/// xPrecision, resolution must be set before UpdateYPrecision, and InitializeValues runs
		/// last because GetGridX reads xPrecision. No handlers can be attached yet, so the events
		/// raised here reach nobody.
		/// </summary>
		public PointSeries(int xCardinality)
		{
			Trace.Assert(xCardinality > 0, "xCardinality > 0");
			xValues = new double[xCardinality];
			yValues = new double[xCardinality];
			keyList = new KeyCollection(this);
			valueList = new ValueCollection(this);
			bounds = PlotModel.DefaultBounds;
			spacingMode = PlotModel.DefaultTable;
			SetCardinalityCore(xCardinality);
			resolution = PlotModel.DefaultTolerance;
			caption = null;
			UpdateYPrecision();
			UpdateXPrecision();
			InitializeValues();
		}

		public IndexedCollectionBase KeyList()
		{
			return keyList;
		}

		public IndexedCollectionBase ValueList()
		{
			return valueList;
		}

		public double BoundsLeft()
		{
			return bounds.GetX();
		}

		/// <summary>
		/// The right edge stays fixed, so width is recomputed from the old right before X moves: X
		/// 0 and width 10 (right 10) with value 2 give width 8 and X 2, and the right edge is still
		/// 10. The grid x values are then realigned to the new span.
		/// </summary>
		public void BoundsLeft(double value)
		{
			Trace.Assert(value < bounds.GetRight(), "value < xyBounds.Right");
			if (bounds.GetX() != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Left);
				OnChanging(args);
				bounds.SetWidth(bounds.GetRight() - value);
				bounds.SetX(value);
				UpdateXPrecision();
				RealignXValues();
				OnChanged(args);
			}
		}

		public double BoundsRight()
		{
			return bounds.GetRight();
		}

		/// <summary>
		/// X stays fixed and only the width changes: with X 0, setting the right edge to 20 makes
		/// the width 20, after which precision and grid x values are recomputed.
		/// </summary>
		public void BoundsRight(double value)
		{
			Trace.Assert(value > bounds.GetX(), "value > xyBounds.X");
			if (bounds.GetRight() != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Right);
				OnChanging(args);
				bounds.SetWidth(value - bounds.GetX());
				UpdateXPrecision();
				RealignXValues();
				OnChanged(args);
			}
		}

		public double BoundsTop()
		{
			return bounds.GetY();
		}

		/// <summary>
		/// The bottom stays fixed; points are not touched, because the x grid depends only on the
		/// horizontal extent.
		/// </summary>
		public void BoundsTop(double value)
		{
			Trace.Assert(value < bounds.GetBottom(), "value < xyBounds.Bottom");
			if (bounds.GetY() != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Top);
				OnChanging(args);
				bounds.SetHeight(bounds.GetBottom() - value);
				bounds.SetY(value);
				OnChanged(args);
			}
		}

		public double BoundsBottom()
		{
			return bounds.GetBottom();
		}

		public void BoundsBottom(double value)
		{
			Trace.Assert(value > bounds.GetY(), "value > xyBounds.Y");
			if (bounds.GetBottom() != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Bottom);
				OnChanging(args);
				bounds.SetHeight(value - bounds.GetY());
				OnChanged(args);
			}
		}

		public RectangleD Bounds()
		{
			return bounds;
		}

		/// <summary>
		/// Builds the flags of the edges that differ, and realigns grid x values only when one of
		/// the Permissions.Horizontal flags is among them.
		/// </summary>
		public void Bounds(RectangleD value)
		{
			Trace.Assert(bounds.GetWidth() > 0.0, "xyBounds.Width > 0");
			Trace.Assert(bounds.GetHeight() > 0.0, "xyBounds.Height > 0");
			if (bounds != value)
			{
				Permissions changes = CompareBounds(value);
				ItemEventArgs args = new ItemEventArgs(changes);
				OnChanging(args);
				bounds = value;
				if ((changes & Permissions.Horizontal) != 0)
				{
					UpdateXPrecision();
					RealignXValues();
				}

				OnChanged(args);
			}
		}

		public Alignment SpacingMode()
		{
			return spacingMode;
		}

		/// <summary>
		/// Only stores the mode; existing points keep their values, and the mode takes effect the
		/// next time Resample(GraphData) runs.
		/// </summary>
		public void SpacingMode(Alignment value)
		{
			if (spacingMode != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Spacing);
				OnChanging(args);
				spacingMode = value;
				OnChanged(args);
			}
		}

		public TemplateKey Caption()
		{
			return caption;
		}

		public void Caption(TemplateKey value)
		{
			if (caption != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Caption);
				OnChanging(args);
				caption = value;
				OnChanged(args);
			}
		}

		public int Cardinality()
		{
			return cardinality;
		}

		/// <summary>
		/// Listeners see one series pair and one item pair around the whole change, because Suspend
		/// mutes the series events LoadValues raises inside.
		/// </summary>
		public void Cardinality(int value)
		{
			Trace.Assert(value > 0, "value > 0");
			if (cardinality != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Cardinality);
				SeriesChangedArgs seriesArgs = new SeriesChangedArgs(this);
				OnSeriesChanging(seriesArgs);
				OnChanging(args);
				Suspend();
				// Resample runs while count and xValues still describe the old grid, since it
				// interpolates from them. cardinality must be assigned before LoadValues, which
				// copies exactly cardinality values.
				Resample(value, out var newX, out var newY);
				cardinality = value;
				UpdateXPrecision();
				LoadValues(newX, newY);
				Resume();
				OnChanged(args);
				OnSeriesChanged(seriesArgs);
			}
		}

		/// <summary>
		/// Changes cardinality and xPrecision without touching the stored points; callers load
		/// fresh values afterwards, as the constructor, ApplySnapshot and ResetToDefaults do.
		/// </summary>
		private void SetCardinalityCore(int value)
		{
			Trace.Assert(value > 0, "value > 0");
			if (cardinality != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Cardinality);
				OnChanging(args);
				cardinality = value;
				UpdateXPrecision();
				OnChanged(args);
			}
		}

		public double Resolution()
		{
			return resolution;
		}

		/// <summary>
		/// A new resolution changes yPrecision, and RoundYValues then rounds the existing y values,
		/// raising point events for each value that changes.
		/// </summary>
		public void Resolution(double value)
		{
			if (resolution != value)
			{
				ItemEventArgs args = new ItemEventArgs(Permissions.Resolution);
				OnChanging(args);
				resolution = value;
				UpdateYPrecision();
				RoundYValues();
				OnChanged(args);
			}
		}

		public int XPrecision()
		{
			return xPrecision;
		}

		public int YPrecision()
		{
			return yPrecision;
		}

		/// <summary>
		/// With old X 0 and width 10, a new rectangle with X 2 and width 8 yields only Left,
		/// because the right edge is still 10; a width of 12 at X 0 yields only Right.
		/// </summary>
		private Permissions CompareBounds(RectangleD value)
		{
			Permissions result = Permissions.None;
			if (bounds.GetX() != value.GetX())
			{
				result |= Permissions.Left;
			}

			if (bounds.GetRight() != value.GetRight())
			{
				result |= Permissions.Right;
			}

			if (bounds.GetY() != value.GetY())
			{
				result |= Permissions.Top;
			}

			if (bounds.GetBottom() != value.GetBottom())
			{
				result |= Permissions.Bottom;
			}

			return result;
		}

		private Permissions CompareSpacingMode(Alignment value)
		{
			if (spacingMode == value)
			{
				return Permissions.None;
			}

			return Permissions.Spacing;
		}

		private Permissions CompareCardinality(int value)
		{
			if (cardinality == value)
			{
				return Permissions.None;
			}

			return Permissions.Cardinality;
		}

		private Permissions CompareResolution(double value)
		{
			if (resolution == value)
			{
				return Permissions.None;
			}

			return Permissions.Resolution;
		}

		private Permissions CompareCaption(TemplateKey value)
		{
			if (caption != value)
			{
				return Permissions.Caption;
			}

			return Permissions.None;
		}

		/// <summary>
		/// Returns the smallest digit count from 0 to 15 at which Math.Round leaves the value
		/// unchanged, or 16 if there is none. For example, 0.25 gives 2, while 1/3 and NaN give 16,
		/// which the callers treat as "do not round".
		/// </summary>
		private static int CountDecimals(double value)
		{
			int digits = 0;
			while (digits <= 15 && value != Math.Round(value, digits))
			{
				digits++;
			}

			return digits;
		}

		/// <summary>
		/// With width 10 and cardinality 5, the step is 2.5, so xPrecision becomes 1.
		/// </summary>
		private void UpdateXPrecision()
		{
			xPrecision = CountDecimals(bounds.GetWidth() / (cardinality - 1));
		}

		private void UpdateYPrecision()
		{
			yPrecision = CountDecimals(resolution);
		}

		/// <summary>
		/// Recomputes each grid x and keeps its y; the kind-change pair is raised once around all
		/// moves, and only if at least one point actually moved.
		/// </summary>
		private void RealignXValues()
		{
			if (count <= 0)
			{
				return;
			}

			SeriesKindEventArgs args = GetXArgs();
			bool started = false;
			for (int i = 0; i < count; i++)
			{
				double x = GetGridX(i);
				double y = yValues[i];
				if (x != xValues[i])
				{
					BeginKindChange(args, ref started);
					SetPoint(args, i, x, y);
				}
			}

			EndKindChange(args, ref started);
		}

		/// <summary>
		/// Skipped when yPrecision is 16, which means the resolution has no finite decimal form and
		/// no rounding is applied.
		/// </summary>
		private void RoundYValues()
		{
			if (count <= 0 || 0 > yPrecision || yPrecision > 15)
			{
				return;
			}

			SeriesKindEventArgs args = GetYArgs();
			bool started = false;
			for (int i = 0; i < count; i++)
			{
				double x = xValues[i];
				double y = Math.Round(yValues[i], yPrecision);
				if (y != yValues[i])
				{
					BeginKindChange(args, ref started);
					SetPoint(args, i, x, y);
				}
			}

			EndKindChange(args, ref started);
		}

		/// <summary>
		/// Builds the new grid and interpolates each slot between the bracketing points of the
		/// current series, so it expects at least one existing point. With old x 0, 5, 10 and y 0,
		/// 10, 20, a cardinality of 5 over width 10 gives x 0, 2.5, 5, 7.5, 10 and y 0, 5, 10, 15,
		/// 20. When a new x matches an old one exactly, both brackets are the same point and
		/// Interpolate returns that point's y.
		/// </summary>
		private void Resample(int newCardinality, out double[] newX, out double[] newY)
		{
			if (newCardinality > 0)
			{
				newX = new double[newCardinality];
				newY = new double[newCardinality];
				for (int i = 0; i < newCardinality; i++)
				{
					double x = GetGridX(i, newCardinality);
					int lower = FindIndexBefore(x);
					int upper = FindIndexAfter(x);
					double x0 = xValues[lower];
					double x1 = xValues[upper];
					double y0 = yValues[lower];
					double y1 = yValues[upper];
					double y = Interpolate(x, x0, y0, x1, y1);
					newX[i] = x;
					newY[i] = y;
				}

				return;
			}

			newX = null;
			newY = null;
		}

		/// <summary>
		/// The segment records old and new values before the write, so point-changing handlers see
		/// the arrays unchanged and point-changed handlers see the update. The version increment
		/// invalidates open enumerators.
		/// </summary>
		private void SetPoint(SeriesKindEventArgs args, int index, double x, double y)
		{
			double oldX = xValues[index];
			double oldY = yValues[index];
			Segment segment = new Segment(this, args.Series(), index, oldX, oldY, x, y);
			OnPointChanging(segment);
			xValues[index] = x;
			yValues[index] = y;
			version++;
			OnPointChanged(segment);
		}

		/// <summary>
		/// Copies cardinality values from the given arrays, which must be at least that long. The
		/// arrays are reallocated only when too small, and only series-level events are raised, not
		/// point events.
		/// </summary>
		private void LoadValues(double[] newX, double[] newY)
		{
			SeriesChangedArgs args = new SeriesChangedArgs(this);
			OnSeriesChanging(args);
			count = cardinality;
			if (xValues.Length < count)
			{
				xValues = new double[count];
				yValues = new double[count];
			}

			for (int i = 0; i < count; i++)
			{
				xValues[i] = newX[i];
				yValues[i] = newY[i];
			}

			OnSeriesChanged(args);
		}

		/// <summary>
		/// Resets every point to a flat line: grid x values at the current cardinality and each y
		/// at the bounds' GetTop.
		/// </summary>
		private void InitializeValues()
		{
			SeriesChangedArgs args = new SeriesChangedArgs(this);
			OnSeriesChanging(args);
			count = cardinality;
			if (xValues.Length < count)
			{
				xValues = new double[count];
				yValues = new double[count];
			}

			for (int i = 0; i < count; i++)
			{
				xValues[i] = GetGridX(i);
				yValues[i] = bounds.GetTop();
			}

			OnSeriesChanged(args);
		}

		/// <summary>
		/// Each source point is placed in the slot given by Formatting(), clamped to 0 through size
		/// - 1. The slots between the previous placement and that slot are filled first. Before the
		/// first source point, the slots take its y. In Step mode they take the current source y,
		/// and in Linear mode they interpolate between the previous and the current source point.
		/// For example, with size 5, Linear mode, a point at slot 0 (x 0, y 0) and a point at slot
		/// 4 (x 4, y 8), slots 1 to 3 become 2, 4 and 6.
		/// </summary>
		private void Resample(GraphData data, out double[] newX, out double[] newY)
		{
			int size = data.Cardinality();
			if (size > 0)
			{
				IndexedCollectionBase xs = data.XCollection();
				IndexedCollectionBase ys = data.YCollection();
				IndexedCollectionBase2 indices = data.Formatting();
				newX = new double[size];
				newY = new double[size];
				// These starting values matter only when the source has no points, in which case
				// the trailing loop fills every slot with MinY.
				double x = data.MinX();
				double y = data.MinY();
				int target = 0;
				for (int point = 0; point < xs.Count; point++)
				{
					x = xs.GetKey(point);
					y = ys.GetKey(point);
					for (int limit = Math.Max(0, Math.Min(indices.ValueAt(point), size - 1)); target < limit; target++)
					{
						if (point == 0)
						{
							newX[target] = GetGridX(target, size);
							newY[target] = y;
						}
						else if (spacingMode == Alignment.Step)
						{
							newX[target] = GetGridX(target, size);
							newY[target] = y;
						}
						else
						{
							if (spacingMode != Alignment.Linear)
							{
								throw new InvalidOperationException();
							}

							newX[target] = GetGridX(target, size);
							newY[target] = Interpolate(newX[target], xs.GetKey(point - 1), ys.GetKey(point - 1), x, y);
						}
					}

					// After the gap is filled, target equals the slot of the current source point,
					// which takes that point's own y exactly.
					newX[target] = GetGridX(target, size);
					newY[target] = y;
					target++;
				}

				// Fills trailing slots, up to and including the final slot, with the last source y.
				for (; target < size; target++)
				{
					newX[target] = GetGridX(target, size);
					newY[target] = y;
				}

				return;
			}

			newX = null;
			newY = null;
		}

		/// <summary>
		/// Lock-free subscription: the combined delegate is stored only if the field still holds
		/// the value that was read, and otherwise the loop retries with the newer value. Every Add
		/// and Remove pair below uses the same pattern on its own field.
		/// </summary>
		public void AddChanging(ModeHandler handler)
		{
			ModeHandler current = changing;
			ModeHandler original;
			do
			{
				original = current;
				ModeHandler updated = (ModeHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref changing, updated, original);
			}
			while ((object)current != original);
		}

		/// <summary>
		/// Delegate.Remove takes out the last occurrence of the handler; if the handler was never
		/// added, the list is left unchanged.
		/// </summary>
		public void RemoveChanging(ModeHandler handler)
		{
			ModeHandler current = changing;
			ModeHandler original;
			do
			{
				original = current;
				ModeHandler updated = (ModeHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref changing, updated, original);
			}
			while ((object)current != original);
		}

		public void AddChanged(ModeHandler handler)
		{
			ModeHandler current = changed;
			ModeHandler original;
			do
			{
				original = current;
				ModeHandler updated = (ModeHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, updated, original);
			}
			while ((object)current != original);
		}

		public void RemoveChanged(ModeHandler handler)
		{
			ModeHandler current = changed;
			ModeHandler original;
			do
			{
				original = current;
				ModeHandler updated = (ModeHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref changed, updated, original);
			}
			while ((object)current != original);
		}

		public void AddSeriesChanging(LayoutHandler handler)
		{
			LayoutHandler current = seriesChanging;
			LayoutHandler original;
			do
			{
				original = current;
				LayoutHandler updated = (LayoutHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void RemoveSeriesChanging(LayoutHandler handler)
		{
			LayoutHandler current = seriesChanging;
			LayoutHandler original;
			do
			{
				original = current;
				LayoutHandler updated = (LayoutHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void AddSeriesChanged(LayoutHandler handler)
		{
			LayoutHandler current = seriesChanged;
			LayoutHandler original;
			do
			{
				original = current;
				LayoutHandler updated = (LayoutHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesChanged, updated, original);
			}
			while ((object)current != original);
		}

		public void RemoveSeriesChanged(LayoutHandler handler)
		{
			LayoutHandler current = seriesChanged;
			LayoutHandler original;
			do
			{
				original = current;
				LayoutHandler updated = (LayoutHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesChanged, updated, original);
			}
			while ((object)current != original);
		}

		public void AddSeriesKindChanging(LevelHandler handler)
		{
			LevelHandler current = seriesKindChanging;
			LevelHandler original;
			do
			{
				original = current;
				LevelHandler updated = (LevelHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesKindChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void RemoveSeriesKindChanging(LevelHandler handler)
		{
			LevelHandler current = seriesKindChanging;
			LevelHandler original;
			do
			{
				original = current;
				LevelHandler updated = (LevelHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesKindChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void AddSeriesKindChanged(LevelHandler handler)
		{
			LevelHandler current = seriesKindChanged;
			LevelHandler original;
			do
			{
				original = current;
				LevelHandler updated = (LevelHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesKindChanged, updated, original);
			}
			while ((object)current != original);
		}

		public void RemoveSeriesKindChanged(LevelHandler handler)
		{
			LevelHandler current = seriesKindChanged;
			LevelHandler original;
			do
			{
				original = current;
				LevelHandler updated = (LevelHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref seriesKindChanged, updated, original);
			}
			while ((object)current != original);
		}

		public void AddPointChanging(ExpandHandler handler)
		{
			ExpandHandler current = pointChanging;
			ExpandHandler original;
			do
			{
				original = current;
				ExpandHandler updated = (ExpandHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref pointChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void RemovePointChanging(ExpandHandler handler)
		{
			ExpandHandler current = pointChanging;
			ExpandHandler original;
			do
			{
				original = current;
				ExpandHandler updated = (ExpandHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref pointChanging, updated, original);
			}
			while ((object)current != original);
		}

		public void AddPointChanged(ExpandHandler handler)
		{
			ExpandHandler current = pointChanged;
			ExpandHandler original;
			do
			{
				original = current;
				ExpandHandler updated = (ExpandHandler)Delegate.Combine(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref pointChanged, updated, original);
			}
			while ((object)current != original);
		}

		public void RemovePointChanged(ExpandHandler handler)
		{
			ExpandHandler current = pointChanged;
			ExpandHandler original;
			do
			{
				original = current;
				ExpandHandler updated = (ExpandHandler)Delegate.Remove(original, handler);
				current = global::System.Threading.Interlocked.CompareExchange(ref pointChanged, updated, original);
			}
			while ((object)current != original);
		}

		/// <summary>
		/// All eight raisers share this shape: they do nothing while suspended or while no handler
		/// is attached, and derived classes may override them.
		/// </summary>
		protected virtual void OnChanging(ItemEventArgs args)
		{
			if (!IsSuspended() && changing != null)
			{
				changing(this, args);
			}
		}

		protected virtual void OnChanged(ItemEventArgs args)
		{
			if (!IsSuspended() && changed != null)
			{
				changed(this, args);
			}
		}

		protected virtual void OnSeriesChanging(SeriesChangedArgs args)
		{
			if (!IsSuspended() && seriesChanging != null)
			{
				seriesChanging(this, args);
			}
		}

		protected virtual void OnSeriesChanged(SeriesChangedArgs args)
		{
			if (!IsSuspended() && seriesChanged != null)
			{
				seriesChanged(this, args);
			}
		}

		protected virtual void OnSeriesKindChanging(SeriesKindEventArgs args)
		{
			if (!IsSuspended() && seriesKindChanging != null)
			{
				seriesKindChanging(this, args);
			}
		}

		protected virtual void OnSeriesKindChanged(SeriesKindEventArgs args)
		{
			if (!IsSuspended() && seriesKindChanged != null)
			{
				seriesKindChanged(this, args);
			}
		}

		protected virtual void OnPointChanging(Segment args)
		{
			if (!IsSuspended() && pointChanging != null)
			{
				pointChanging(this, args);
			}
		}

		protected virtual void OnPointChanged(Segment args)
		{
			if (!IsSuspended() && pointChanged != null)
			{
				pointChanged(this, args);
			}
		}

		protected bool IsSuspended()
		{
			return suspendCount != 0;
		}

		/// <summary>
		/// Suspend and Resume must be called in pairs; nested pairs simply count, so events stay
		/// muted until the outermost Resume brings the count back to zero.
		/// </summary>
		protected void Suspend()
		{
			suspendCount++;
		}

		protected void Resume()
		{
			suspendCount--;
		}

		/// <summary>
		/// Raises the changing event only for the first edit of a batch; the loop's started flag,
		/// passed by reference, records that it has fired.
		/// </summary>
		private void BeginKindChange(SeriesKindEventArgs args, ref bool started)
		{
			if (!started)
			{
				started = true;
				OnSeriesKindChanging(args);
			}
		}

		/// <summary>
		/// Raises the changed event only if BeginKindChange fired, then clears the flag so the pair
		/// stays balanced.
		/// </summary>
		private void EndKindChange(SeriesKindEventArgs args, ref bool started)
		{
			if (started)
			{
				started = false;
				OnSeriesKindChanged(args);
			}
		}

		/// <summary>
		/// Returns the same cached instance every time, so handlers receive one shared object
		/// across all x batches.
		/// </summary>
		protected SeriesKindEventArgs GetXArgs()
		{
			if (xArgs == null)
			{
				xArgs = new SeriesKindEventArgs(this, Priority.X);
			}

			return xArgs;
		}

		protected SeriesKindEventArgs GetYArgs()
		{
			if (yArgs == null)
			{
				yArgs = new SeriesKindEventArgs(this, Priority.Y);
			}

			return yArgs;
		}

		protected Priority GetXKind()
		{
			return Priority.X;
		}

		protected Priority GetYKind()
		{
			return Priority.Y;
		}

		/// <summary>
		/// Writes a straight line onto every grid slot between the two end points, ordering the
		/// ends by x first. The original sign of x1 - x0 is kept in direction, so a near-vertical
		/// segment always resolves to the y of the second argument point, whichever way round the
		/// ends were given.
		/// </summary>
		public void InterpolateSegment(double x0, double y0, double x1, double y1)
		{
			if (cardinality <= 0)
			{
				return;
			}

			double direction = Math.Sign(x1 - x0);
			if (direction < 0.0)
			{
				double tempX = x0;
				x0 = x1;
				x1 = tempX;
				double tempY = y0;
				y0 = y1;
				y1 = tempY;
			}

			// Slots up to one fifth of a grid step outside the ends are included. With a step of
			// 2, ends at 3.7 and 6.3 search from 3.3 and 6.7 and update slots 4 and 6. If no slot
			// falls in that range, first exceeds last and nothing changes.
			double step = bounds.GetWidth() / (cardinality - 1);
			int first = FindIndexAfter(x0 - step / 5.0);
			int last = FindIndexBefore(x1 + step / 5.0);
			SeriesKindEventArgs args = GetYArgs();
			bool started = false;
			for (int i = first; i <= last; i++)
			{
				double x = GetGridX(i);
				// Each slot's x is written from GetGridX as well, so any drift in the stored x is
				// corrected along with the y.
				double y = Interpolate(x, x0, y0, x1, y1, direction);
				if (yValues[i] != y)
				{
					BeginKindChange(args, ref started);
					SetPoint(args, i, x, y);
				}
			}

			EndKindChange(args, ref started);
		}

		private double Interpolate(double x, double x0, double y0, double x1, double y1)
		{
			return Interpolate(x, x0, y0, x1, y1, 0.0);
		}

		/// <summary>
		/// For x 2.5 on the segment from (0, 0) to (5, 10), the result is 5, which is then rounded
		/// to yPrecision when that lies between 0 and 15. When the width is within Tolerance, the
		/// result is y0 if direction is negative and y1 otherwise.
		/// </summary>
		private double Interpolate(double x, double x0, double y0, double x1, double y1, double direction)
		{
			double result = ((!(Math.Abs(x1 - x0) > Tolerance)) ? ((direction < 0.0) ? y0 : y1) : (y0 + (x - x0) * (y1 - y0) / (x1 - x0)));
			if (yPrecision >= 0 && yPrecision <= 15)
			{
				return Math.Round(result, yPrecision);
			}

			return result;
		}

		private double GetGridX(int index)
		{
			return GetGridX(index, cardinality, xPrecision);
		}

		/// <summary>
		/// Computes the precision for an arbitrary size rather than reading xPrecision, because
		/// resampling builds a grid before cardinality is updated.
		/// </summary>
		private double GetGridX(int index, int size)
		{
			return GetGridX(index, size, CountDecimals(bounds.GetWidth() / (size - 1)));
		}

		/// <summary>
		/// The first and last slots return the bounds' edges exactly, so rounding never shifts the
		/// ends. With X 0, width 10 and size 4, the step 10/3 has precision 16, so the interior x
		/// values are left unrounded and the last x is 10.
		/// </summary>
		private double GetGridX(int index, int size, int precision)
		{
			if (index == 0)
			{
				return bounds.GetX();
			}

			if (index == size - 1)
			{
				return bounds.GetRight();
			}

			double x = bounds.GetX() + index * (bounds.GetWidth() / (size - 1));
			if (precision >= 0 && precision <= 15)
			{
				return Math.Round(x, precision);
			}

			return x;
		}

		/// <summary>
		/// Needs an exact match among the first count x values; a miss returns the bitwise
		/// complement of the insertion point, as Array.BinarySearch does.
		/// </summary>
		public int FindXIndex(double x)
		{
			return Array.BinarySearch<double>(xValues, 0, count, x);
		}

		/// <summary>
		/// Linear search, since y values are in no particular order; returns -1 when absent.
		/// </summary>
		public int FindYIndex(double y)
		{
			return Array.IndexOf<double>(yValues, y, 0, count);
		}

		/// <summary>
		/// startIndex must lie between 0 and count, or Array.IndexOf throws.
		/// </summary>
		public int FindYIndexFrom(double y, int startIndex)
		{
			return Array.IndexOf<double>(yValues, y, startIndex, count - startIndex);
		}

		public int FindIndexBefore(double x)
		{
			return ToLowerIndex(FindXIndex(x));
		}

		public int FindIndexAfter(double x)
		{
			return ToUpperIndex(FindXIndex(x));
		}

		/// <summary>
		/// Maps a miss to the point just below x. On the grid 0, 2, 4, x = 3 gives ~2, which maps
		/// to 1 (x 2); x = -1 gives ~0, which clamps to 0.
		/// </summary>
		protected int ToLowerIndex(int index)
		{
			if (index < 0)
			{
				return Math.Max(0, ~index - 1);
			}

			return index;
		}

		/// <summary>
		/// Maps a miss to the point just above x. On the grid 0, 2, 4, x = 3 gives 2 (x 4), and x =
		/// 5 gives ~3, which clamps to 2.
		/// </summary>
		protected int ToUpperIndex(int index)
		{
			if (index < 0)
			{
				return Math.Min(count - 1, ~index);
			}

			return index;
		}

		public bool ContainsX(double x)
		{
			return FindXIndex(x) >= 0;
		}

		public bool ContainsY(double y)
		{
			return FindYIndex(y) >= 0;
		}

		public double GetXValue(int index)
		{
			if (0 <= index && index < count)
			{
				return xValues[index];
			}

			throw new ArgumentOutOfRangeException();
		}

		public double GetYValue(int index)
		{
			if (0 <= index && index < count)
			{
				return yValues[index];
			}

			throw new ArgumentOutOfRangeException();
		}

		/// <summary>
		/// A single edit gets its own kind-change pair around its point events; writing the value
		/// already stored raises nothing.
		/// </summary>
		public void SetYValue(int index, double value)
		{
			if (0 <= index && index < count)
			{
				if (yValues[index] != value)
				{
					SeriesKindEventArgs args = GetYArgs();
					OnSeriesKindChanging(args);
					SetPoint(args, index, xValues[index], value);
					OnSeriesKindChanged(args);
				}

				return;
			}

			throw new IndexOutOfRangeException();
		}

		/// <summary>
		/// Needs an exact x match: otherwise FindXIndex is negative and GetYValue throws
		/// ArgumentOutOfRangeException; SetValue likewise ends in IndexOutOfRangeException from
		/// SetYValue.
		/// </summary>
		public double GetValue(double x)
		{
			return GetYValue(FindXIndex(x));
		}

		public void SetValue(double x, double value)
		{
			SetYValue(FindXIndex(x), value);
		}

		/// <summary>
		/// The slot indices are the identity 0 to count - 1, so applying this snapshot back puts
		/// every point in its original slot. With count 0, all three arrays are null.
		/// </summary>
		public virtual GraphData CreateSnapshot()
		{
			PlotModel model = new PlotModel();
			model.Bounds = bounds;
			model.Table = spacingMode;
			model.Steps = cardinality;
			model.Tolerance = resolution;
			model.Selection = caption;
			double[] xs = null;
			double[] ys = null;
			int[] indices = null;
			if (count > 0)
			{
				xs = new double[count];
				ys = new double[count];
				indices = new int[count];
				Array.Copy(xValues, xs, count);
				Array.Copy(yValues, ys, count);
				for (int i = 0; i < count; i++)
				{
					indices[i] = i;
				}
			}

			return new GraphData(model, xs, ys, indices);
		}

		/// <summary>
		/// The combined flags are computed before anything changes, so listeners get one summary
		/// pair. Inside Suspend the setters still realign and round the old points silently before
		/// Resample overwrites them. Bounds, spacing mode, cardinality and resolution are set
		/// before Resample, because it reads the new bounds and mode, and LoadValues copies
		/// cardinality values.
		/// </summary>
		public virtual void ApplySnapshot(GraphData data)
		{
			ItemEventArgs args = new ItemEventArgs(Permissions.None | CompareBounds(data.Bounds()) | CompareSpacingMode(data.GraphType()) | CompareCardinality(data.Cardinality()) | CompareResolution(data.Epsilon()) | CompareCaption(data.Template()));
			SeriesChangedArgs seriesArgs = new SeriesChangedArgs(this);
			OnSeriesChanging(seriesArgs);
			OnChanging(args);
			Suspend();
			Bounds(data.Bounds());
			SpacingMode(data.GraphType());
			SetCardinalityCore(data.Cardinality());
			Resolution(data.Epsilon());
			Caption(data.Template());
			Resample(data, out var newX, out var newY);
			LoadValues(newX, newY);
			Resume();
			OnChanged(args);
			OnSeriesChanged(seriesArgs);
		}

		/// <summary>
		/// Same pattern as ApplySnapshot, using the PlotModel defaults and ending with a flat line
		/// from InitializeValues.
		/// </summary>
		public void ResetToDefaults()
		{
			ItemEventArgs args = new ItemEventArgs(Permissions.None | CompareBounds(PlotModel.DefaultBounds) | CompareSpacingMode(PlotModel.DefaultTable) | CompareCardinality(PlotModel.DefaultSteps) | CompareResolution(PlotModel.DefaultTolerance) | CompareCaption(null));
			SeriesChangedArgs seriesArgs = new SeriesChangedArgs(this);
			OnSeriesChanging(seriesArgs);
			OnChanging(args);
			Suspend();
			Bounds(PlotModel.DefaultBounds);
			SpacingMode(PlotModel.DefaultTable);
			SetCardinalityCore(PlotModel.DefaultSteps);
			Resolution(PlotModel.DefaultTolerance);
			Caption(null);
			InitializeValues();
			Resume();
			OnChanged(args);
			OnSeriesChanged(seriesArgs);
		}

		/// <summary>
		/// The copy gets its own arrays and key and value collections, and starts with no
		/// subscribed handlers.
		/// </summary>
		[Obfuscation(Exclude = true, ApplyToMembers = true)]
		public virtual object Clone()
		{
			// MemberwiseClone also copies count, version and suspendCount. The cached kind args
			// are cleared because they refer to the original series, and the clone creates its own
			// on first use.
			PointSeries clone = (PointSeries)MemberwiseClone();
			clone.xValues = (double[])xValues.Clone();
			clone.yValues = (double[])yValues.Clone();
			clone.keyList = new KeyCollection(clone);
			clone.valueList = new ValueCollection(clone);
			clone.xArgs = null;
			clone.yArgs = null;
			clone.changing = null;
			clone.changed = null;
			clone.seriesChanging = null;
			clone.seriesChanged = null;
			clone.seriesKindChanging = null;
			clone.seriesKindChanged = null;
			clone.pointChanging = null;
			clone.pointChanged = null;
			return clone;
		}

		/// <summary>
		/// Stores boxed DictionaryEntry items starting at index, so the array needs room for count
		/// entries from that position.
		/// </summary>
		public void CopyTo(Array array, int index)
		{
			foreach (DictionaryEntry item in this)
			{
				array.SetValue(item, index++);
			}
		}

		public IDictionaryEnumerator GetEnumerator()
		{
			return new SeriesEnumerator(this, EnumeratorMode.Entries);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return new SeriesEnumerator(this, EnumeratorMode.Entries);
		}

		ICollection IDictionary.Keys
		{
			get
			{
				return KeyList();
			}
		}

		ICollection IDictionary.Values
		{
			get
			{
				return ValueList();
			}
		}

		/// <summary>
		/// Keys and values must be boxed doubles, or the casts throw InvalidCastException; lookups
		/// need an exact x match.
		/// </summary>
		object IDictionary.this[object key]
		{
			get
			{
				return GetValue((double)key);
			}
			set
			{
				SetValue((double)key, (double)value);
			}
		}

		bool IDictionary.Contains(object key)
		{
			return ContainsX((double)key);
		}

		/// <summary>
		/// The number of points is fixed by cardinality, so entries cannot be added, removed or
		/// cleared.
		/// </summary>
		void IDictionary.Add(object key, object value)
		{
			throw new NotSupportedException();
		}

		void IDictionary.Remove(object key)
		{
			throw new NotSupportedException();
		}

		void IDictionary.Clear()
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Carries the series that raised a series-level event.
	/// </summary>
	public class SeriesChangedArgs : EventArgs
	{
		private PointSeries series;

		public PointSeries Series()
		{
			return series;
		}

		public SeriesChangedArgs(PointSeries series)
		{
			this.series = series;
		}
	}
}
namespace Wrappers
{
	using App.Adapters;

	/// <summary>
	/// Adds the axis kind to the series. Its own Series() returns that Priority, so through a
	/// SeriesKindEventArgs reference, as in SetPoint, Series() yields the kind, while through a
	/// SeriesChangedArgs reference it yields the series.
	/// </summary>
	public class SeriesKindEventArgs : SeriesChangedArgs
	{
		private Priority kind;

		public Priority Series()
		{
			return kind;
		}

		public SeriesKindEventArgs(PointSeries series, Priority kind)
			: base(series)
		{
			this.kind = kind;
		}
	}
}
