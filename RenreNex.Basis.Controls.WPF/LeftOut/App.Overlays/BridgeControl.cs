/*
 * Forwards style properties to the object returned by bv(), and two flags to the one returned by
 * bV(); this class keeps no copy of either. Each EventHandler field gets an Add/Remove pair that
 * swaps the delegate in with a compare-and-swap loop, and a protected On method that raises it.
 * Pairing is by field, not by name: for example, AddColorChanged feeds OnOpened. The overrides of
 * the base change hooks call the base first, then map each Alignment or Orientation value to one
 * On method, raising one member of a pair on "changed" and the other on "applied". The references
 * cvc and cvd choose the X and Y axis and decide whether extra events fire, and cvg is replaced
 * only through a path that raises one event before the swap and one after.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Core;
using System.Xml.Linq;
using Contracts;

namespace App.Overlays
{
	#pragma warning disable 1591

	public abstract partial class BridgeControl : App.Axes.ComponentBase, IStyleSettings
	{
		/// <summary>
		/// Hands the string straight to the ComponentBase constructor and sets nothing of its own.
		/// </summary>
		public BridgeControl (String o) : base (o)
		{
		}

		/// <summary>
		/// Every getter and setter calls bv() again on each access and forwards to the object it
		/// returns, so a value read back is whatever that object reports, not a cached copy.
		/// </summary>
		public Boolean GetBorderVisible () { return this.bv ().B (); }

		/// <summary>
		/// SetBorderVisible, SetLineWidth and SetPalette all call a, and overload resolution on the
		/// bool, int or Density argument decides which overload runs.
		/// </summary>
		public void SetBorderVisible(Boolean o) { this.bv ().a (o); }

		/// <summary>
		/// The legend flag is read through a() but written through A(bool); whether a written value
		/// comes back is decided by the object bv() returns.
		/// </summary>
		public Boolean GetLegendVisible () { return this.bv ().a (); }

		public void SetLegendVisible(Boolean o) { this.bv ().A (o); }

		public int GetLineWidth () { return this.bv ().C (); }

		/// <summary>
		/// SetLineWidth and SetMarkerSize differ only by a(int) versus A(int), so swapping the two
		/// names would still compile, because both overloads take an int.
		/// </summary>
		public void SetLineWidth(int o) { this.bv ().a (o); }

		public int GetMarkerSize () { return this.bv ().b (); }

		public void SetMarkerSize(int o) { this.bv ().A (o); }

		public Boolean GetShowLabels () { return this.bv ().D (); }

		public void SetShowLabels(Boolean o) { this.bv ().b (o); }

		public Boolean GetShowTitle () { return this.bv ().c (); }

		public void SetShowTitle(Boolean o) { this.bv ().B (o); }

		/// <summary>
		/// The palette and fallback palette pair getters E and d with setters a and A, picked by
		/// the Density argument type as with the flags above.
		/// </summary>
		public Density GetPalette () { return this.bv ().E (); }

		public void SetPalette(Density o) { this.bv ().a (o); }

		public Density GetFallbackPalette () { return this.bv ().d (); }

		public void SetFallbackPalette(Density o) { this.bv ().A (o); }

		/// <summary>
		/// Adds a handler without a lock: it snapshots cuv, builds a new invocation list with
		/// Delegate.Combine, and CompareExchange stores that list only if cuv still holds the
		/// snapshot. If another thread changed cuv in between, CompareExchange returns the newer
		/// value, which becomes the next snapshot, and the loop retries, so a concurrent
		/// subscription is not overwritten. Combine with a null field yields the handler itself,
		/// and a null handler leaves the list as it was.
		/// </summary>
		public void AddColorChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuv;
			do
			{
				// handler2 is the snapshot compared against; handler then receives whatever
				// CompareExchange actually found in the field.
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				// The loop ends once the value found is the same reference as the snapshot, which
				// means the swap took effect.
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuv, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Same loop using Delegate.Remove, which drops the last occurrence of the handler from
		/// cuv. Removing a handler that was never added leaves the list unchanged. Removing the
		/// only handler sets cuv to null, so OnOpened then raises nothing.
		/// </summary>
		public void RemoveColorChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuv;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuv, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Same loop on cuw; these handlers run from OnShown, which OnChangeKindApplied calls for
		/// Alignment.A.
		/// </summary>
		public void AddStyleChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuw;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuw, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cuw with the same retrying swap.
		/// </summary>
		public void RemoveStyleChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuw;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuw, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cux; its handlers run from OnResized, which OnChangeKindChanged calls for
		/// Alignment.C.
		/// </summary>
		public void AddWidthChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cux;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cux, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cux.
		/// </summary>
		public void RemoveWidthChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cux;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cux, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on field b; its handlers run from OnScrolled, the applied counterpart for
		/// Alignment.C.
		/// </summary>
		public void AddMarkerChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.b;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.b, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from b.
		/// </summary>
		public void RemoveMarkerChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.b;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.b, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on field C; its handlers run from OnFocused, the changed event for Alignment.a.
		/// </summary>
		public void AddDataChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.C;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.C, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from C.
		/// </summary>
		public void RemoveDataChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.C;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.C, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on field c, which is distinct from C because C# names are case-sensitive; its
		/// handlers run from OnBlurred, the applied event for Alignment.a.
		/// </summary>
		public void AddSizeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.c;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.c, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from c.
		/// </summary>
		public void RemoveSizeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.c;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.c, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on D; its handlers run from OnSelected for Alignment.c on change.
		/// </summary>
		public void AddVisibilityChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.D;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.D, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from D.
		/// </summary>
		public void RemoveVisibilityChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.D;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.D, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on d; its handlers run from OnDeselected for Alignment.c once applied.
		/// </summary>
		public void AddOrderChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.d;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.d, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from d.
		/// </summary>
		public void RemoveOrderChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.d;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.d, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on E; its handlers run from OnExpanded for Alignment.B on change.
		/// </summary>
		public void AddOffsetChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.E;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.E, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from E.
		/// </summary>
		public void RemoveOffsetChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.E;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.E, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on e; its handlers run from OnCollapsed for Alignment.B once applied.
		/// </summary>
		public void AddScaleChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.e;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.e, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from e.
		/// </summary>
		public void RemoveScaleChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.e;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.e, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on F; its handlers run from OnDragged for Alignment.D on change.
		/// </summary>
		public void AddRangeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.F;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.F, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from F.
		/// </summary>
		public void RemoveRangeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.F;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.F, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on f; its handlers run from OnDropped for Alignment.D once applied.
		/// </summary>
		public void AddTickChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.f;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.f, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from f.
		/// </summary>
		public void RemoveTickChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.f;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.f, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cuy; its handlers run from OnValidating for Alignment.b on change.
		/// </summary>
		public void AddAxisChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuy;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuy, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cuy.
		/// </summary>
		public void RemoveAxisChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuy;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuy, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cuz; its handlers run from OnValidated for Alignment.b once applied.
		/// </summary>
		public void AddGridChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuz;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuz, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cuz.
		/// </summary>
		public void RemoveGridChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cuz;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cuz, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cva; its handlers run from OnSaving for Alignment.d on change.
		/// </summary>
		public void AddFontChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cva;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cva, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cva.
		/// </summary>
		public void RemoveFontChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cva;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cva, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cvb; its handlers run from OnSaved for Alignment.d once applied.
		/// </summary>
		public void AddAlignChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cvb;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cvb, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cvb.
		/// </summary>
		public void RemoveAlignChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cvb;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cvb, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Raises the ColorChanged list in cuv with this as sender; with no subscribers the field
		/// is null and nothing runs. Handlers run synchronously in subscription order, and an
		/// exception in one skips the rest and propagates out of the change hook. An override that
		/// skips the base call silences the event for every subscriber.
		/// </summary>
		protected virtual void OnOpened (System.EventArgs o)
		{
			if (this.cuv != null) {
				this.cuv (this, o);
			}
		}

		/// <summary>
		/// Raises the StyleChanged list in cuw.
		/// </summary>
		protected virtual void OnShown (System.EventArgs o)
		{
			if (this.cuw != null) {
				this.cuw (this, o);
			}
		}

		/// <summary>
		/// Raises the WidthChanged list in cux.
		/// </summary>
		protected virtual void OnResized (System.EventArgs o)
		{
			if (this.cux != null) {
				this.cux (this, o);
			}
		}

		/// <summary>
		/// Raises the MarkerChanged list in b.
		/// </summary>
		protected virtual void OnScrolled (System.EventArgs o)
		{
			if (this.b != null) {
				this.b (this, o);
			}
		}

		/// <summary>
		/// Raises the DataChanged list in C.
		/// </summary>
		protected virtual void OnFocused (System.EventArgs o)
		{
			if (this.C != null) {
				this.C (this, o);
			}
		}

		/// <summary>
		/// Raises the SizeChanged list in c.
		/// </summary>
		protected virtual void OnBlurred (System.EventArgs o)
		{
			if (this.c != null) {
				this.c (this, o);
			}
		}

		/// <summary>
		/// Raises the VisibilityChanged list in D.
		/// </summary>
		protected virtual void OnSelected (System.EventArgs o)
		{
			if (this.D != null) {
				this.D (this, o);
			}
		}

		/// <summary>
		/// Raises the OrderChanged list in d.
		/// </summary>
		protected virtual void OnDeselected (System.EventArgs o)
		{
			if (this.d != null) {
				this.d (this, o);
			}
		}

		/// <summary>
		/// Raises the OffsetChanged list in E.
		/// </summary>
		protected virtual void OnExpanded (System.EventArgs o)
		{
			if (this.E != null) {
				this.E (this, o);
			}
		}

		/// <summary>
		/// Raises the ScaleChanged list in e.
		/// </summary>
		protected virtual void OnCollapsed (System.EventArgs o)
		{
			if (this.e != null) {
				this.e (this, o);
			}
		}

		/// <summary>
		/// Raises the RangeChanged list in F.
		/// </summary>
		protected virtual void OnDragged (System.EventArgs o)
		{
			if (this.F != null) {
				this.F (this, o);
			}
		}

		/// <summary>
		/// Raises the TickChanged list in f.
		/// </summary>
		protected virtual void OnDropped (System.EventArgs o)
		{
			if (this.f != null) {
				this.f (this, o);
			}
		}

		/// <summary>
		/// Raises the AxisChanged list in cuy.
		/// </summary>
		protected virtual void OnValidating (System.EventArgs o)
		{
			if (this.cuy != null) {
				this.cuy (this, o);
			}
		}

		/// <summary>
		/// Raises the GridChanged list in cuz.
		/// </summary>
		protected virtual void OnValidated (System.EventArgs o)
		{
			if (this.cuz != null) {
				this.cuz (this, o);
			}
		}

		/// <summary>
		/// Raises the FontChanged list in cva.
		/// </summary>
		protected virtual void OnSaving (System.EventArgs o)
		{
			if (this.cva != null) {
				this.cva (this, o);
			}
		}

		/// <summary>
		/// Raises the AlignChanged list in cvb.
		/// </summary>
		protected virtual void OnSaved (System.EventArgs o)
		{
			if (this.cvb != null) {
				this.cvb (this, o);
			}
		}

		/// <summary>
		/// The base hook runs first, so base handling precedes these events. Eight Alignment values
		/// map to "before" events: A to OnOpened, C to OnResized, a to OnFocused, c to OnSelected,
		/// B to OnExpanded, D to OnDragged, b to OnValidating and d to OnSaving. Any other value
		/// raises nothing here. Only EventArgs.Empty is sent, and the ChangeContext goes to base
		/// alone.
		/// </summary>
		protected override void OnChangeKindChanged (ChangeContext o, Alignment az)
		{
			base.OnChangeKindChanged (o, az);
			// The case labels differ only by letter case (A and a, C and c, and so on); they are
			// distinct members, so mixing them up routes the change to a different event pair.
			switch (az) {
			case Alignment.A:
				this.OnOpened (EventArgs.Empty);
				break;
			case Alignment.C:
				this.OnResized (EventArgs.Empty);
				break;
			case Alignment.a:
				this.OnFocused (EventArgs.Empty);
				break;
			case Alignment.c:
				this.OnSelected (EventArgs.Empty);
				break;
			case Alignment.B:
				this.OnExpanded (EventArgs.Empty);
				break;
			case Alignment.D:
				this.OnDragged (EventArgs.Empty);
				break;
			case Alignment.b:
				this.OnValidating (EventArgs.Empty);
				break;
			case Alignment.d:
				this.OnSaving (EventArgs.Empty);
				break;
			}
		}

		/// <summary>
		/// Applied counterpart: for the same Alignment value it raises the partner event, A to
		/// OnShown, C to OnScrolled, a to OnBlurred, c to OnDeselected, B to OnCollapsed, D to
		/// OnDropped, b to OnValidated and d to OnSaved. For example, a change with Alignment.C
		/// first raises OnResized (WidthChanged subscribers), then this hook raises OnScrolled
		/// (MarkerChanged subscribers).
		/// </summary>
		protected override void OnChangeKindApplied (ChangeContext o, Alignment az)
		{
			base.OnChangeKindApplied (o, az);
			switch (az) {
			case Alignment.A:
				this.OnShown (EventArgs.Empty);
				break;
			case Alignment.C:
				this.OnScrolled (EventArgs.Empty);
				break;
			case Alignment.a:
				this.OnBlurred (EventArgs.Empty);
				break;
			case Alignment.c:
				this.OnDeselected (EventArgs.Empty);
				break;
			case Alignment.B:
				this.OnCollapsed (EventArgs.Empty);
				break;
			case Alignment.D:
				this.OnDropped (EventArgs.Empty);
				break;
			case Alignment.b:
				this.OnValidated (EventArgs.Empty);
				break;
			case Alignment.d:
				this.OnSaved (EventArgs.Empty);
				break;
			}
		}

		/// <summary>
		/// After the base hook, Orientation.A raises OnNavigating (LayoutChanged subscribers).
		/// Orientation.a raises OnLoading and then OnRenamed before OnCommitting, but only when cvc
		/// and cvd are different references. If both fields hold one object, or both are null, only
		/// OnCommitting runs. Other values raise nothing.
		/// </summary>
		protected override void OnActionKindChanged (global::Flows.FlowModel o, Orientation az)
		{
			base.OnActionKindChanged (o, az);
			switch (az) {
			case Orientation.A:
				this.OnNavigating (EventArgs.Empty);
				break;
			case Orientation.a:
				// ReferenceEquals tests identity, not content, so two distinct IStock objects
				// holding equal data still count as different and the guarded events fire.
				if (!object.ReferenceEquals (this.cvc, this.cvd)) {
					this.OnLoading (EventArgs.Empty);
					this.OnRenamed (EventArgs.Empty);
				}
				this.OnCommitting (EventArgs.Empty);
				break;
			}
		}

		/// <summary>
		/// Mirrors OnActionKindChanged in reverse: for Orientation.a, OnCommitted fires first and
		/// the guarded pair follows as OnUpdating then OnLoaded. Across both phases the sequence is
		/// Loading, Renamed, Committing, Committed, Updating, Loaded. Orientation.A raises
		/// OnNavigated (StateChanged subscribers).
		/// </summary>
		protected override void OnActionKindApplied (global::Flows.FlowModel o, Orientation az)
		{
			base.OnActionKindApplied (o, az);
			switch (az) {
			case Orientation.A:
				this.OnNavigated (EventArgs.Empty);
				break;
			case Orientation.a:
				this.OnCommitted (EventArgs.Empty);
				// Same identity test as in the changed hook. It is evaluated again here, so if cvc
				// or cvd is reassigned between the two hooks, one phase can raise the guarded
				// events while the other does not.
				if (!object.ReferenceEquals (this.cvc, this.cvd)) {
					this.OnUpdating (EventArgs.Empty);
					this.OnLoaded (EventArgs.Empty);
				}
				break;
			}
		}

		/// <summary>
		/// The flag picks the event: true raises OnLoading (ShapeChanged subscribers in cve), false
		/// raises OnRenamed (EdgeChanged subscribers in J). Unlike the hooks above, which always
		/// send EventArgs.Empty, this passes o through unchanged.
		/// </summary>
		private void RaiseLoadingOrRenamed (System.EventArgs o, Boolean az)
		{
			if (az) {
				this.OnLoading (o);
			} else {
				this.OnRenamed (o);
			}
		}

		/// <summary>
		/// True raises OnLoaded (FillChanged subscribers in cvf); false raises OnUpdating
		/// (CaptionChanged subscribers in j).
		/// </summary>
		private void RaiseLoadedOrUpdating (System.EventArgs o, Boolean az)
		{
			if (az) {
				this.OnLoaded (o);
			} else {
				this.OnUpdating (o);
			}
		}

		/// <summary>
		/// True raises OnUpdated (FormatChanged subscribers in K); false raises OnRefreshing
		/// (ModeChanged subscribers in k).
		/// </summary>
		private void RaiseUpdatedOrRefreshing (System.EventArgs o, Boolean az)
		{
			if (az) {
				this.OnUpdated (o);
			} else {
				this.OnRefreshing (o);
			}
		}

		/// <summary>
		/// Picks by the flag bV().Q(), the same one GetIsSmooth returns: true gives cvc and false
		/// gives cvd. GetAxisY gives the other field for the same flag, so with the flag false X is
		/// cvd and Y is cvc. The flag is read afresh on every call, so if it flips between reading
		/// X and Y, both calls can return the same field.
		/// </summary>
		public IStock GetAxisX ()
		{ 
			if (this.bV ().Q ()) {
				return this.cvc; 
			} else {
				return this.cvd;
			}
		}

		/// <summary>
		/// Reverse of GetAxisX: a true flag gives cvd, a false flag gives cvc.
		/// </summary>
		public IStock GetAxisY ()
		{ 
			if (this.bV ().Q ()) {
				return this.cvd; 
			} else {
				return this.cvc;
			}
		}

		/// <summary>
		/// Works on cve; its handlers run from OnLoading, which is reached from OnActionKindChanged
		/// for Orientation.a when cvc and cvd differ, or from RaiseLoadingOrRenamed with true.
		/// </summary>
		public void AddShapeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cve;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cve, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cve.
		/// </summary>
		public void RemoveShapeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cve;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cve, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on cvf; its handlers run from OnLoaded, the last guarded event of the applied hook
		/// for Orientation.a, or from RaiseLoadedOrUpdating with true.
		/// </summary>
		public void AddFillChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cvf;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cvf, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from cvf.
		/// </summary>
		public void RemoveFillChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.cvf;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.cvf, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on J; its handlers run from OnRenamed, right after OnLoading in the guarded
		/// changed branch.
		/// </summary>
		public void AddEdgeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.J;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.J, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from J.
		/// </summary>
		public void RemoveEdgeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.J;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.J, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on j; its handlers run from OnUpdating, right after OnCommitted when cvc and cvd
		/// differ.
		/// </summary>
		public void AddCaptionChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.j;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.j, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from j.
		/// </summary>
		public void RemoveCaptionChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.j;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.j, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on K; its handlers run from OnUpdated, reached through RaiseUpdatedOrRefreshing
		/// with true.
		/// </summary>
		public void AddFormatChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.K;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.K, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from K.
		/// </summary>
		public void RemoveFormatChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.K;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.K, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on k; its handlers run from OnRefreshing, reached through RaiseUpdatedOrRefreshing
		/// with false.
		/// </summary>
		public void AddModeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.k;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.k, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from k.
		/// </summary>
		public void RemoveModeChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.k;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.k, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Raises the ShapeChanged list in cve; it does nothing when no handler is subscribed.
		/// </summary>
		protected virtual void OnLoading (System.EventArgs o)
		{
			if (this.cve != null) {
				this.cve (this, o);
			}
		}

		/// <summary>
		/// Raises the FillChanged list in cvf.
		/// </summary>
		protected virtual void OnLoaded (System.EventArgs o)
		{
			if (this.cvf != null) {
				this.cvf (this, o);
			}
		}

		/// <summary>
		/// Raises the EdgeChanged list in J.
		/// </summary>
		protected virtual void OnRenamed (System.EventArgs o)
		{
			if (this.J != null) {
				this.J (this, o);
			}
		}

		/// <summary>
		/// Raises the CaptionChanged list in j.
		/// </summary>
		protected virtual void OnUpdating (System.EventArgs o)
		{
			if (this.j != null) {
				this.j (this, o);
			}
		}

		/// <summary>
		/// Raises the FormatChanged list in K.
		/// </summary>
		protected virtual void OnUpdated (System.EventArgs o)
		{
			if (this.K != null) {
				this.K (this, o);
			}
		}

		/// <summary>
		/// Raises the ModeChanged list in k.
		/// </summary>
		protected virtual void OnRefreshing (System.EventArgs o)
		{
			if (this.k != null) {
				this.k (this, o);
			}
		}

		/// <summary>
		/// After the base hook, reads bd() through an explicit LinkWithLabels cast, which throws
		/// InvalidCastException if this instance is not one, and passes the result to A. The
		/// as-cast turns a value that is not an IStock into null rather than throwing, so A
		/// receives null in that case.
		/// </summary>
		protected override void OnAttached (EventArgs o)
		{
			base.OnAttached (o);
			this.A (((global::Flows.LinkWithLabels) this).bd () as IStock);
		}

		/// <summary>
		/// Detach counterpart: after the base hook it reads bK() through the same cast and passes
		/// it to a, again null when the value is not an IStock.
		/// </summary>
		protected override void OnDetached (EventArgs o)
		{
			base.OnDetached (o);
			this.a (((global::Flows.LinkWithLabels) this).bK () as IStock);
		}

		/// <summary>
		/// IsStacked and IsSmooth go through bV(), a different member from the bv() used by the
		/// style accessors above.
		/// </summary>
		public Boolean GetIsStacked () { return this.bV ().p (); }

		public void SetIsStacked(Boolean o) { this.bV ().A (o); }

		/// <summary>
		/// Q() is also the flag GetAxisX and GetAxisY test, so the smooth setting decides which of
		/// cvc and cvd serves as the X axis.
		/// </summary>
		public Boolean GetIsSmooth () { return this.bV ().Q (); }

		/// <summary>
		/// Passes the bool to a(bool) on the object bV() returns; whether Q() then reports it is
		/// decided by that object.
		/// </summary>
		public void SetIsSmooth(Boolean o) { this.bV ().a (o); }

		/// <summary>
		/// Works on L; its handlers run from OnNavigating for Orientation.A on change.
		/// </summary>
		public void AddLayoutChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.L;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.L, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from L.
		/// </summary>
		public void RemoveLayoutChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.L;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.L, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on l; its handlers run from OnNavigated for Orientation.A once applied.
		/// </summary>
		public void AddStateChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.l;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.l, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from l.
		/// </summary>
		public void RemoveStateChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.l;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.l, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on M; its handlers run from OnCommitting, which fires for Orientation.a whether or
		/// not cvc and cvd differ.
		/// </summary>
		public void AddSelectionChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.M;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.M, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from M.
		/// </summary>
		public void RemoveSelectionChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.M;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.M, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on m; its handlers run from OnCommitted, the first event of the applied branch for
		/// Orientation.a.
		/// </summary>
		public void AddFocusChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.m;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.m, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from m.
		/// </summary>
		public void RemoveFocusChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.m;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.m, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Raises the LayoutChanged list in L.
		/// </summary>
		protected virtual void OnNavigating (System.EventArgs o)
		{
			if (this.L != null) {
				this.L (this, o);
			}
		}

		/// <summary>
		/// Raises the StateChanged list in l.
		/// </summary>
		protected virtual void OnNavigated (System.EventArgs o)
		{
			if (this.l != null) {
				this.l (this, o);
			}
		}

		/// <summary>
		/// Raises the SelectionChanged list in M.
		/// </summary>
		protected virtual void OnCommitting (System.EventArgs o)
		{
			if (this.M != null) {
				this.M (this, o);
			}
		}

		/// <summary>
		/// Raises the FocusChanged list in m.
		/// </summary>
		protected virtual void OnCommitted (System.EventArgs o)
		{
			if (this.m != null) {
				this.m (this, o);
			}
		}

		/// <summary>
		/// Returns the holder reference as stored; the only assignment here is in
		/// UpdateStockHolder.
		/// </summary>
		public IStockHolder GetBorder () { return this.cvg; }

		/// <summary>
		/// Does nothing when o is the same reference as cvg, so repeated requests with an unchanged
		/// sheet raise no events; for example, a null cvg with a null o fires nothing. Otherwise
		/// OnClosing (ValueChanged subscribers) runs while GetBorder still returns the old holder,
		/// then cvg is replaced, then OnDisposing (LabelChanged subscribers) runs when GetBorder
		/// returns the new one. If an OnClosing handler throws, cvg keeps the old holder and
		/// OnDisposing is skipped.
		/// </summary>
		private void UpdateStockHolder (IStockHolder o)
		{
			if (!object.ReferenceEquals (this.cvg, o)) {
				this.OnClosing (EventArgs.Empty);
				this.cvg = o;
				this.OnDisposing (EventArgs.Empty);
			}
		}

		/// <summary>
		/// Works on N; its handlers run from OnClosing, before cvg is replaced.
		/// </summary>
		public void AddValueChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.N;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.N, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from N.
		/// </summary>
		public void RemoveValueChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.N;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.N, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Works on n; its handlers run from OnDisposing, after cvg holds the new value.
		/// </summary>
		public void AddLabelChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.n;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Combine (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.n, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Removes from n.
		/// </summary>
		public void RemoveLabelChanged (System.EventHandler o)
		{
			System.EventHandler handler;
			System.EventHandler handler2;
			handler = this.n;
			do
			{
				handler2 = handler;
				System.EventHandler value2 = (System.EventHandler)System.Delegate.Remove (handler2, o);
				handler = System.Threading.Interlocked.CompareExchange<System.EventHandler> (ref this.n, value2, handler2);
			}
			while ((object) handler != (object) handler2);
		}

		/// <summary>
		/// Raises the ValueChanged list in N while cvg still holds the previous holder.
		/// </summary>
		protected virtual void OnClosing (System.EventArgs o)
		{
			if (this.N != null) {
				this.N (this, o);
			}
		}

		/// <summary>
		/// Raises the LabelChanged list in n once cvg holds the new holder.
		/// </summary>
		protected virtual void OnDisposing (System.EventArgs o)
		{
			if (this.n != null) {
				this.n (this, o);
			}
		}

		/// <summary>
		/// After the base hook, reads GetSheet() through an explicit FlowNodeBase cast. A sheet
		/// that is not an IStockHolder becomes null, which clears cvg, firing both events, unless
		/// cvg is already null.
		/// </summary>
		protected override void OnThemeRequested (EventArgs o)
		{
			base.OnThemeRequested (o);
			this.UpdateStockHolder (((global::App.Axes.FlowNodeBase) this).GetSheet () as IStockHolder);
		}
	}

	#pragma warning restore 1591
}
