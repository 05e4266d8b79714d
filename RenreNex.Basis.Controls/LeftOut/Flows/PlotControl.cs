/*
 * Mirrors an IDisplayProvider document into a chart component and tracks local edits. While a
 * document is attached, its change events are copied into the control inside
 * BeginUpdate/EndUpdate, so those copies do not count as edits. Any other change made while the
 * update count is zero sets the frozen flag through TryFreeze. Deactivate discards pending state
 * and, when frozen, reloads values from the document. Detach commits pending state and, when
 * frozen, writes the control's values back to the document. Nested relays forward axis, series and
 * state tracker events to the owner's virtual hooks.
 */
#pragma warning disable CS8618
#pragma warning disable CS8600
#pragma warning disable CS8601
#pragma warning disable CS8602
#pragma warning disable CS8603
#pragma warning disable CS8604

using System;

using Abstractions;
using App.Graphing;
using App.Series;
using Bindings;

namespace Flows
{
	public class PlotControl : ChartComponent
	{
		private IDisplayProvider document;
		private EventHandler activatedHandlers;
		private EventHandler refreshedHandlers;
		protected StateTracker stateTracker;
		private AxisRelay axisRelay;
		private SeriesRelay seriesRelay;
		private bool frozen;
		private int updateCount;
		private int syncDepth;

		public PlotControl()
		{
			// The count starts at 1 so nothing freezes before a document is hooked. HookDocument's
			// EndUpdate brings it to 0 and UnhookDocument's BeginUpdate raises it again. With no
			// nested updates, the count is therefore 0 exactly while a document is hooked.
			updateCount = 1;
			stateTracker = new ChartEventForwarder(this);
			axisRelay = new AxisRelay(this);
			seriesRelay = new SeriesRelay(this);
		}

		public IDisplayProvider Document
		{
			get
			{
				return document;
			}
			// Setting the same instance does nothing. The old document is unhooked before the
			// field changes, because UnhookDocument removes handlers from the field's current
			// value. OnPrecisionChanging then loads and hooks the new document.
			set
			{
				if (document != value)
				{
					Refresh();
					OnChanging(EventArgs.Empty);
					if (document != null)
					{
						UnhookDocument();
					}
					document = value;
					OnPrecisionChanging(EventArgs.Empty);
					Measure();
				}
			}
		}

		public void AddActivated(EventHandler handler)
		{
			activatedHandlers += handler;
		}

		public void RemoveActivated(EventHandler handler)
		{
			activatedHandlers -= handler;
		}

		public void AddRefreshed(EventHandler handler)
		{
			refreshedHandlers += handler;
		}

		public void RemoveRefreshed(EventHandler handler)
		{
			refreshedHandlers -= handler;
		}

		public event EventHandler Refreshed;

		/// <summary>
		/// Reached from the Document setter, the update count is still 1 here, so loading the state
		/// and every mirrored property does not freeze the control; hooking the document then
		/// lowers the count to 0. With a null document it only clears the frozen flag. In both
		/// cases it raises the handlers added with AddRefreshed.
		/// </summary>
		protected virtual void OnPrecisionChanging(EventArgs e)
		{
			if (document != null)
			{
				BeginSync();
				Refresh();
				stateTracker.Load(document.GetState());
				SetPrecision(document.GetWeight());
				SetVisible(document.GetVisible());
				SetEnabled(document.GetEnabled());
				SetCaption(document.GetCaption());
				SetKind(document.GetSelectedItem());
				AddChange(document.GetPendingChange());
				Measure();
				EndSync();
				HookDocument();
			}
			SetFrozen(false);
			if (refreshedHandlers != null)
			{
				refreshedHandlers(this, e);
			}
		}

		// Document

		private void HookDocument()
		{
			// Subscribes all eight document events and lowers the update count. It must be paired
			// with UnhookDocument, which removes the same eight handlers and raises the count
			// again.
			document.AddChanged(Document_Changed);
			document.AddRendered(Document_Rendered);
			document.AddTitleChanged(Document_TitleChanged);
			document.AddPrecisionChanged(Document_PrecisionChanged);
			document.AddEnabledChanged(Document_EnabledChanged);
			document.AddVisibleChanged(Document_VisibleChanged);
			document.AddUpdateBegun(Document_UpdateBegun);
			document.AddUpdateEnded(Document_UpdateEnded);
			EndUpdate();
		}

		private void UnhookDocument()
		{
			document.RemoveChanged(Document_Changed);
			document.RemoveRendered(Document_Rendered);
			document.RemoveTitleChanged(Document_TitleChanged);
			document.RemovePrecisionChanged(Document_PrecisionChanged);
			document.RemoveEnabledChanged(Document_EnabledChanged);
			document.RemoveVisibleChanged(Document_VisibleChanged);
			document.RemoveUpdateBegun(Document_UpdateBegun);
			document.RemoveUpdateEnded(Document_UpdateEnded);
			BeginUpdate();
		}

		/// <summary>
		/// Each document handler copies one value inside BeginUpdate/EndUpdate, so the resulting
		/// change events do not set the frozen flag. While the control is frozen, a document change
		/// throws InvalidOperationException instead of being applied.
		/// </summary>
		private void Document_Changed(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				SetKind(document.GetSelectedItem());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		private void Document_Rendered(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				AddChange(document.GetPendingChange());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		private void Document_TitleChanged(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				SetCaption(document.GetCaption());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		private void Document_PrecisionChanged(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				SetPrecision(document.GetWeight());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// This handler copies enabled state and the visible handler copies visibility.
		/// </summary>
		private void Document_EnabledChanged(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				SetEnabled(document.GetEnabled());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		private void Document_VisibleChanged(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				SetVisible(document.GetVisible());
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		/// <summary>
		/// The document's update bracket is mirrored as Refresh at its start and Measure at its
		/// end.
		/// </summary>
		private void Document_UpdateBegun(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				Refresh();
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		private void Document_UpdateEnded(object sender, EventArgs e)
		{
			if (!frozen)
			{
				BeginUpdate();
				Measure();
				EndUpdate();
			}
			else
			{
				throw new InvalidOperationException();
			}
		}

		// Revert and commit

		public void Deactivate()
		{
			// Reverts local edits. BeginUpdate keeps the re-applied document values from freezing
			// the control, and pending tracker state is discarded. Only when frozen are the axis
			// relay, the series relay and each mirrored property reloaded from the document. The
			// frozen flag is cleared last, after the update count is restored.
			if (IsBusy)
			{
				BeginUpdate();
				BeginSync();
				Refresh();
				if (stateTracker.IsPending())
				{
					stateTracker.Discard();
				}
				if (IsFrozen)
				{
					axisRelay.PullFromItem();
					seriesRelay.Reload();
					SetPrecision(document.GetWeight());
					SetVisible(document.GetVisible());
					SetEnabled(document.GetEnabled());
					SetCaption(document.GetCaption());
					SetKind(document.GetSelectedItem());
					AddChange(document.GetPendingChange());
				}
				base.Suspend();
				Measure();
				EndSync();
				EndUpdate();
				SetFrozen(false);
			}
		}

		public void Detach()
		{
			if (IsBusy)
			{
				// Commits local edits. The document is unhooked first because writing to it raises
				// its events, and those handlers throw while the control is frozen. Only when
				// frozen are the axes, series and properties pushed to the document. Re-hooking at
				// the end restores both the subscriptions and the update count.
				UnhookDocument();
				BeginSync();
				document.Refresh();
				if (stateTracker.IsPending())
				{
					stateTracker.Commit();
				}
				if (IsFrozen)
				{
					axisRelay.PushToItem();
					seriesRelay.WriteBackToSource();
					document.SetWeight(GetWeight());
					document.SetVisible(GetVisible());
					document.SetEnabled(GetEnabled());
					document.SetCaption(GetCaption());
					document.SetSelectedItem(GetSelectedItem());
					document.SetPendingChange(GetPendingChange());
				}
				base.Suspend();
				document.Measure();
				EndSync();
				HookDocument();
				SetFrozen(false);
			}
		}

		/// <summary>
		/// Every local property change tries to freeze the control. TryFreeze does so only when the
		/// update count is 0, so values copied from the document inside BeginUpdate are not counted
		/// as edits.
		/// </summary>
		protected override void OnChanged(EventArgs e)
		{
			base.OnChanged(e);
			TryFreeze();
		}

		protected override void OnRendered(EventArgs e)
		{
			base.OnRendered(e);
			TryFreeze();
		}

		protected override void OnTitleChanged(EventArgs e)
		{
			base.OnTitleChanged(e);
			TryFreeze();
		}

		protected override void OnPrecisionChanged(EventArgs e)
		{
			base.OnPrecisionChanged(e);
			TryFreeze();
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			TryFreeze();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			TryFreeze();
		}

		public override IAnimatable Axes
		{
			get
			{
				return axisRelay;
			}
		}

		public override IShapeCollection Legend
		{
			get
			{
				return seriesRelay;
			}
		}

		/// <summary>
		/// Busy means the control has local edits (frozen) or uncommitted tracker state; Deactivate
		/// and Detach do nothing unless this is true.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return frozen || stateTracker.IsPending();
			}
		}

		protected bool IsFrozen
		{
			get
			{
				return frozen;
			}
		}

		protected bool CanRefresh
		{
			get
			{
				return updateCount == 0;
			}
		}

		protected virtual void OnEnabledChanging(EventArgs e)
		{
			if (Refreshed != null)
			{
				Refreshed(this, e);
			}
		}

		/// <summary>
		/// SetFrozen raises this on each flag change, and it reaches the Refreshed event only while
		/// the tracker has nothing pending.
		/// </summary>
		protected virtual void OnVisibleChanging(EventArgs e)
		{
			if (!stateTracker.IsPending())
			{
				OnEnabledChanging(e);
			}
		}

		/// <summary>
		/// Called when the state tracker changes; it raises Refreshed only while the control is not
		/// frozen and is outside any update.
		/// </summary>
		protected virtual void OnTitleChanging(EventArgs e)
		{
			if (!frozen && updateCount == 0)
			{
				OnEnabledChanging(e);
			}
		}

		/// <summary>
		/// Axis and series relay changes freeze the control only while that relay reports that it
		/// is updating.
		/// </summary>
		protected virtual void OnRefreshing(EventArgs e)
		{
			if (axisRelay.IsUpdating())
			{
				TryFreeze();
			}
		}

		protected virtual void OnSuspended(EventArgs e)
		{
			if (seriesRelay.IsUpdating())
			{
				TryFreeze();
			}
		}

		/// <summary>
		/// Notifying only on an actual change means repeated TryFreeze calls raise
		/// OnVisibleChanging once.
		/// </summary>
		protected void SetFrozen(bool value)
		{
			if (frozen != value)
			{
				frozen = value;
				OnVisibleChanging(EventArgs.Empty);
			}
		}

		protected void TryFreeze()
		{
			if (updateCount == 0)
			{
				SetFrozen(true);
			}
		}

		/// <summary>
		/// No bound is checked. An EndUpdate without a matching BeginUpdate leaves the count
		/// nonzero, and TryFreeze then stops freezing.
		/// </summary>
		protected void EndUpdate()
		{
			updateCount--;
		}

		protected void BeginUpdate()
		{
			updateCount++;
		}

		private void EndSync()
		{
			syncDepth--;
		}

		private void BeginSync()
		{
			syncDepth++;
		}

		protected virtual void OnResumed(EventArgs e)
		{
		}

		protected virtual void OnActivated(EventArgs e)
		{
		}

		protected virtual void OnRefreshed(EventArgs e)
		{
		}

		protected virtual void OnSeriesAdded(ItemIndexEventArgs e)
		{
		}

		protected virtual void OnSeriesRemoved(ItemIndexEventArgs e)
		{
		}

		protected virtual void OnLayerAdded(ItemMoveEventArgs e)
		{
		}

		protected virtual void OnPlotAdded(ItemChangedArgs e)
		{
		}

		protected virtual void OnPlotRemoved(ItemChangedArgs e)
		{
		}

		protected virtual void OnPlotChanged(ItemChangedArgs e)
		{
		}

		/// <summary>
		/// Routes tracker change events to OnTitleChanging.
		/// </summary>
		private class ChartEventForwarder : StateTracker
		{
			private PlotControl owner;

			public ChartEventForwarder(PlotControl owner)
			{
				this.owner = owner;
			}

			protected override void OnChanged(EventArgs e)
			{
				base.OnChanged(e);
				owner.OnTitleChanging(e);
			}
		}

		/// <summary>
		/// Maps axis events to owner hooks: Changed goes to OnRefreshing, Active to OnResumed, the
		/// first value to OnActivated and the second value to OnRefreshed.
		/// </summary>
		private class AxisRelay : BoundItem
		{
			private PlotControl owner;

			public AxisRelay(PlotControl owner)
			{
				this.owner = owner;
			}

			protected override void OnChanged(EventArgs e)
			{
				base.OnChanged(e);
				owner.OnRefreshing(e);
			}

			protected override void OnActiveChanged(EventArgs e)
			{
				base.OnActiveChanged(e);
				owner.OnResumed(e);
			}

			protected override void OnFirstValueChanged(EventArgs e)
			{
				base.OnFirstValueChanged(e);
				owner.OnActivated(e);
			}

			protected override void OnSecondValueChanged(EventArgs e)
			{
				base.OnSecondValueChanged(e);
				owner.OnRefreshed(e);
			}
		}

		private class SeriesRelay : BoundList
		{
			private PlotControl owner;

			public SeriesRelay(PlotControl owner)
			{
				this.owner = owner;
			}

			protected override void OnChanged(EventArgs e)
			{
				base.OnChanged(e);
				owner.OnSuspended(e);
			}

			/// <summary>
			/// Each inserted series item gets three value handlers, which report its active, first
			/// value and second value changes to OnPlotAdded, OnPlotRemoved and OnPlotChanged.
			/// </summary>
			protected override void OnItemInserted(ItemIndexEventArgs e)
			{
				base.OnItemInserted(e);
				owner.OnSeriesAdded(e);
				e.GetItem().AddActiveChangedHandler(Item_ActiveChanged);
				e.GetItem().AddFirstValueChangedHandler(Item_FirstValueChanged);
				e.GetItem().AddSecondValueChangedHandler(Item_SecondValueChanged);
			}

			/// <summary>
			/// Handlers are detached before the base removal, so a removed item no longer reports
			/// to this owner.
			/// </summary>
			protected override void OnItemRemoved(ItemIndexEventArgs e)
			{
				e.GetItem().RemoveActiveChangedHandler(Item_ActiveChanged);
				e.GetItem().RemoveFirstValueChangedHandler(Item_FirstValueChanged);
				e.GetItem().RemoveSecondValueChangedHandler(Item_SecondValueChanged);
				base.OnItemRemoved(e);
				owner.OnSeriesRemoved(e);
			}

			protected override void OnItemMoved(ItemMoveEventArgs e)
			{
				base.OnItemMoved(e);
				owner.OnLayerAdded(e);
			}

			private void Item_ActiveChanged(object sender, EventArgs e)
			{
				owner.OnPlotAdded(new ItemChangedArgs((IAnimatable)sender));
			}

			private void Item_FirstValueChanged(object sender, EventArgs e)
			{
				owner.OnPlotRemoved(new ItemChangedArgs((IAnimatable)sender));
			}

			private void Item_SecondValueChanged(object sender, EventArgs e)
			{
				owner.OnPlotChanged(new ItemChangedArgs((IAnimatable)sender));
			}
		}
	}
}
