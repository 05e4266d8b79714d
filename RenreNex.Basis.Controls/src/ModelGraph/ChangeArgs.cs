namespace ModelGraph {
	/// <summary>
	/// This is the base class for all basic definitions in the language.
	/// </summary>
	public abstract class ChangeArgs {
		/// <summary>
		/// The underlying model.
		/// </summary>
		protected readonly global::App.Expressions.Domain root;
		/// <summary>
		/// The underlying model container.
		/// </summary>
		protected readonly global::App.Expressions.ModelingSystem scope;
		/// <summary>
		/// The outer definition.
		/// </summary>
		protected readonly ChangeArgs parent;
		/// <summary>
		/// This equals this instance unless the three-argument constructor supplied another
		/// definition.
		/// </summary>
		protected readonly ChangeArgs owner;
		private bool propertiesComputed;
		private global::Core.Mode2 mode = global::Core.Mode2.Value1;
		private Direction level;
		private IExpressionNode layer;
		private System.Collections.IDictionary handlers;
		/// <summary>
		/// Gets the items of the definition.
		/// </summary>
		public abstract ITermCollection Children();
		/// <summary>
		/// Gets the name of the definition.
		/// </summary>
		public abstract string SegmentName();
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ChangeArgs(global::App.Expressions.Domain domain) {
			// A top-level definition has no parent and owns itself. It takes its container from
			// the model, so domain must not be null.
			root = domain;
			scope = domain.Owner();
			parent = null;
			owner = this;
		}
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ChangeArgs(ChangeArgs outer) {
			// outer must not be null. A nested definition shares the model and container of its
			// enclosing definition.
			root = outer.GetRoot();
			scope = outer.GetScope();
			parent = outer;
			owner = this;
		}
		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		protected ChangeArgs(ChangeArgs outer, ChangeArgs definitionOwner) {
			// The owner may be a different definition here. Only GetOwner reads it; inheritance,
			// full names and event propagation all follow the parent chain.
			root = outer.GetRoot();
			scope = outer.GetScope();
			parent = outer;
			owner = definitionOwner;
		}
		/// <summary>
		/// Gets the underlying model container.
		/// </summary>
		public global::App.Expressions.ModelingSystem GetScope() {
			return scope;
		}
		/// <summary>
		/// Gets the underlying model.
		/// </summary>
		public global::App.Expressions.Domain GetRoot() {
			return root;
		}
		/// <summary>
		/// Gets the outer definition.
		/// </summary>
		public ChangeArgs GetParent() {
			return parent;
		}
		public ChangeArgs GetOwner() {
			return owner;
		}
		/// <summary>
		/// Tests whether the current definition has a parent specified one.
		/// </summary>
		public bool HasAncestor(ChangeArgs definition) {
			// The walk starts at the parent, so a definition is never its own ancestor, and a null
			// argument always gives false.
			for (ChangeArgs current = parent; current != null; current = current.GetParent()) {
				if (current == definition) {
					return true;
				}
			}
			return false;
		}
		public global::Core.Mode2 GetMode() {
			// The values are computed on first use, not in the constructor. The virtual defaults
			// therefore run after derived constructors have finished, as long as no getter is
			// called during construction.
			if (!propertiesComputed) {
				ComputeProperties();
			}
			return mode;
		}
		public Direction GetLevel() {
			if (!propertiesComputed) {
				ComputeProperties();
			}
			return level;
		}
		public IExpressionNode GetLayer() {
			if (!propertiesComputed) {
				ComputeProperties();
			}
			return layer;
		}
		/// <summary>
		/// Reaches the parent through its getters, so the first call on a deep definition computes
		/// and caches every ancestor from the root down. Mode is never inherited, since both
		/// branches take DefaultMode. Level and layer combine the parent's result with this
		/// definition's default. If the layer combination throws, mode and level are already
		/// assigned but the flag stays false, so the next getter call recomputes and throws again.
		/// </summary>
		private void ComputeProperties() {
			if (parent != null) {
				mode = DefaultMode();
				level = Aggregate(parent.GetLevel(), DefaultLevel());
				layer = Aggregate(parent.GetLayer(), DefaultLayer());
			} else {
				mode = DefaultMode();
				level = DefaultLevel();
				layer = DefaultLayer();
			}
			// This is set only after all three values are in place, and nothing clears it. A
			// definition that has already computed does not see later changes to an ancestor's
			// defaults.
			propertiesComputed = true;
		}
		/// <summary>
		/// Returns the partial definition according to the specified context.
		/// </summary>
		public virtual global::CodeDomAdapters.ChangeNotice CreateReference(DataUnit unit) {
			return new global::Models.ExtendedNode(this, unit.Name());
		}
		/// <summary>
		/// Returns the default partial definition for the specified context.
		/// </summary>
		public virtual global::CodeDomAdapters.ChangeNotice CreateDefaultPartial(DataUnit unit, global::App.Expressions.Domain domain) {
			// The name is built from the unit's id, so an id printing as 7 gives "(partial-7)".
			// The node is built on the closed view of the domain passed in, not on this
			// definition's model.
			return new global::Models.BasicNode(domain.GetClosedView(), "(partial-" + unit.GetId().ToString() + ")");
		}
		/// <summary>
		/// Returns the unit whose inputs the units of this definition take, or null when they
		/// have their own.
		/// </summary>
		public virtual DataUnit GetSource() {
			return null;
		}
		protected virtual global::Core.Mode2 DefaultMode() {
			return global::Core.Mode2.Value1;
		}
		protected virtual Direction DefaultLevel() {
			return Direction.Value0;
		}
		protected virtual IExpressionNode DefaultLayer() {
			return null;
		}
		/// <summary>
		/// The higher level by enum order wins. On a tie the inherited value is returned.
		/// </summary>
		private static Direction Aggregate(Direction first, Direction second) {
			if (first >= second) {
				return first;
			}
			return second;
		}
		/// <summary>
		/// Combines the inherited layer (first) with this definition's own layer (second). A null
		/// side yields the other side, and the same instance is returned unchanged. An own layer
		/// whose Next() is the inherited one replaces it. Any other pair throws
		/// ArithmeticException, so a nested definition may only keep its parent's layer or name one
		/// whose Next() is that layer. The test runs one way only: an inherited layer whose Next()
		/// is the own layer still throws.
		/// </summary>
		private static IExpressionNode Aggregate(IExpressionNode first, IExpressionNode second) {
			if (first == null) {
				return second;
			}
			if (second == null) {
				return first;
			}
			if (object.ReferenceEquals(first, second)) {
				return first;
			}
			if (object.ReferenceEquals(first, second.Next())) {
				return second;
			}
			throw new System.ArithmeticException();
		}
		public virtual bool IsCollapsed() {
			return false;
		}
		public virtual bool IsTransactSpace() {
			return false;
		}
		public virtual bool IsLocked() {
			return false;
		}
		/// <summary>
		/// A definition that is pinned itself reports false even when an ancestor is pinned. The
		/// result is true only when the pin comes from an enclosing definition alone.
		/// </summary>
		public bool IsNestedTransactSubSpace() {
			if (IsTransactSpace()) {
				return false;
			}
			for (ChangeArgs definition = parent; definition != null; definition = definition.GetParent()) {
				if (definition.IsTransactSpace()) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Same rule as IsNestedTransactSubSpace. This returns false when this definition is locked
		/// itself, and true only for a lock held by an enclosing definition.
		/// </summary>
		public bool HasLockedAncestor() {
			if (IsLocked()) {
				return false;
			}
			for (ChangeArgs definition = parent; definition != null; definition = definition.GetParent()) {
				if (definition.IsLocked()) {
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the full name of the definition.
		/// </summary>
		public string FullPath() {
			// Each call rebuilds the whole path from the root.
			return ToString();
		}
		/// <summary>
		/// Returns the full name of the definition.
		/// </summary>
		public override string ToString() {
			return BuildPath().ToString();
		}
		/// <summary>
		/// Returns the full name of the definition.
		/// </summary>
		public virtual System.Text.StringBuilder BuildPath() {
			// The root's name comes from the model. Each level appends to the builder its parent
			// returned, so overriding BuildPath also changes the full names of every nested
			// definition. A dot goes in only when something precedes the segment: a parent path
			// "M.a" and segment "b" give "M.a.b".
			if (parent == null) {
				return root.GetStoppedView();
			}
			System.Text.StringBuilder path = parent.BuildPath();
			// Both names refer to one builder. The separator and the segment go into the parent's
			// returned builder, not into a copy.
			System.Text.StringBuilder builder = path;
			builder.Append(builder.Length > 0 ? "." : "");
			path.Append(SegmentName());
			return path;
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddAttachedHandler(global::ModelGraph.BlockHandler handler) {
			// The field is null until the first handler is added. The registry's result replaces
			// it on every add.
			handlers = global::ModelGraph.EventRegistry.AddHandler(handlers, global::ModelGraph.EventRegistry.ChangedKey, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveAttachedHandler(global::ModelGraph.BlockHandler handler) {
			global::ModelGraph.EventRegistry.RemoveHandler(handlers, global::ModelGraph.EventRegistry.ChangedKey, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDetachedHandler(global::ModelGraph.BlockHandler handler) {
			handlers = global::ModelGraph.EventRegistry.AddHandler(handlers, global::ModelGraph.EventRegistry.SavedKey, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDetachedHandler(global::ModelGraph.BlockHandler handler) {
			global::ModelGraph.EventRegistry.RemoveHandler(handlers, global::ModelGraph.EventRegistry.SavedKey, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddRenamedHandler(global::ModelGraph.BlockHandler handler) {
			handlers = global::ModelGraph.EventRegistry.AddHandler(handlers, global::ModelGraph.EventRegistry.LoadedKey, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveRenamedHandler(global::ModelGraph.BlockHandler handler) {
			global::ModelGraph.EventRegistry.RemoveHandler(handlers, global::ModelGraph.EventRegistry.LoadedKey, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddChildHandler(global::ModelGraph.BlockVisitor handler) {
			// Handlers on this key are raised by OnMoved, which also passes the runnable.
			handlers = global::ModelGraph.EventRegistry.AddHandler(handlers, global::ModelGraph.EventRegistry.ClosedKey, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveChildHandler(global::ModelGraph.BlockVisitor handler) {
			global::ModelGraph.EventRegistry.RemoveHandler(handlers, global::ModelGraph.EventRegistry.ClosedKey, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddMovedHandler(global::ModelGraph.BlockHandler handler) {
			// Handlers on this key are raised by OnChildChanged.
			handlers = global::ModelGraph.EventRegistry.AddHandler(handlers, global::ModelGraph.EventRegistry.FailedKey, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveMovedHandler(global::ModelGraph.BlockHandler handler) {
			global::ModelGraph.EventRegistry.RemoveHandler(handlers, global::ModelGraph.EventRegistry.FailedKey, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddPointerHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnPointerPressed.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyAul, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemovePointerHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyAul, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddShownHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnPointerReleased.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyAum, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveShownHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyAum, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddHiddenHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnShown.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyB, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveHiddenHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyB, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddFocusedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnHidden.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerB, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveFocusedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerB, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddBlurredHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnFocused.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyC, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveBlurredHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyC, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddResizedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnBlurred.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerC, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveResizedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerC, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddMovedNodeHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnResized.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyD, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveMovedNodeHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyD, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddEnabledHandler(global::ModelGraph.TermAction handler) {
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerD, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveEnabledHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerD, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDisabledHandler(global::ModelGraph.TermAction handler) {
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyE, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDisabledHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyE, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddPressedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnDragged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerE, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemovePressedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerE, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddReleasedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnTextChanged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyF, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveReleasedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyF, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddClickedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnLayoutChanged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerF, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveClickedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerF, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDraggedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnStyleChanged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyG, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDraggedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyG, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDragStartedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnVisibilityChanged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerG, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDragStartedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerG, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDragEndedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnCollapsed.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyH, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDragEndedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyH, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddValueChangedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnDragStarted.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerH, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveValueChangedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerH, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddSelectedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnDragEnded.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyI, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveSelectedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyI, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDeselectedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnValueChanged.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerI, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDeselectedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerI, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddExpandedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnSelected.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyJ, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveExpandedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyJ, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddCollapsedHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnDeselected.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerJ, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveCollapsedHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerJ, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddScrolledHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnExpanded.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyK, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveScrolledHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyK, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddKeyDownHandler(global::ModelGraph.TermAssignHandler handler) {
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerK, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveKeyDownHandler(global::ModelGraph.TermAssignHandler handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerK, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddKeyUpHandler(global::ModelGraph.TermAssignHandler handler) {
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyL, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveKeyUpHandler(global::ModelGraph.TermAssignHandler handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyL, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddTextChangedHandler(global::ModelGraph.PairAction handler) {
			// Handlers on this key are raised by OnScrolled, which passes the other unit first.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerL, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveTextChangedHandler(global::ModelGraph.PairAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerL, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddLayoutChangedHandler(global::ModelGraph.PairAction handler) {
			// Handlers on this key are raised by OnDragEntered, which passes the other unit first.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyM, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveLayoutChangedHandler(global::ModelGraph.PairAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyM, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddStyleChangedHandler(global::ModelGraph.PairHandler handler) {
			// Handlers on this key are raised by OnDragLeft.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerN, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveStyleChangedHandler(global::ModelGraph.PairHandler handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyLowerN, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddVisibilityChangedHandler(global::ModelGraph.PairHandler handler) {
			// Handlers on this key are raised by OnDropped.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyAun, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveVisibilityChangedHandler(global::ModelGraph.PairHandler handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyAun, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDragEnterHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnFocusGained.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyP, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDragEnterHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyP, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDragLeaveHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnFocusLost.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyQ2, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDragLeaveHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyQ2, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddDropHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnHovered.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyQ, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveDropHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyQ, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddFocusGainedHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnWheel.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyR2, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveFocusGainedHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyR2, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddFocusLostHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnTap.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyR, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveFocusLostHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyR, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddHoverHandler(global::ModelGraph.PairCallback handler) {
			// Handlers on this key are raised by OnResize.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyS2, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveHoverHandler(global::ModelGraph.PairCallback handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyS2, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddWheelHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnReleased.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyT, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveWheelHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyT, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddResizeHandler(global::ModelGraph.TermHandler handler) {
			// Handlers on this key are raised by CreatePartial, which also passes the runnable.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyU2, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveResizeHandler(global::ModelGraph.TermHandler handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyU2, handler);
		}
		/// <summary>
		/// Adds the action.
		/// </summary>
		public void AddTapHandler(global::ModelGraph.TermAction handler) {
			// Handlers on this key are raised by OnPointerMoved.
			handlers = global::ModelGraph.EventHelper.AddHandler(handlers, global::ModelGraph.EventHelper.EventKeyU, handler);
		}
		/// <summary>
		/// Removes the action.
		/// </summary>
		public void RemoveTapHandler(global::ModelGraph.TermAction handler) {
			global::ModelGraph.EventHelper.RemoveHandler(handlers, global::ModelGraph.EventHelper.EventKeyU, handler);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnAttached(ChangeArgs definition) {
			global::ModelGraph.EventRegistry.Raise(handlers, global::ModelGraph.EventRegistry.ChangedKey, this, definition);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDetached(ChangeArgs definition) {
			global::ModelGraph.EventRegistry.Raise(handlers, global::ModelGraph.EventRegistry.SavedKey, this, definition);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnRenamed(ChangeArgs definition) {
			global::ModelGraph.EventRegistry.Raise(handlers, global::ModelGraph.EventRegistry.LoadedKey, this, definition);
		}
		/// <summary>
		/// Raises the event for the specified point of time.
		/// </summary>
		protected virtual void OnMoved(ChangeArgs definition, IRunnable runnable) {
			global::ModelGraph.EventRegistry.Raise(handlers, global::ModelGraph.EventRegistry.ClosedKey, this, definition, runnable);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnChildChanged(ChangeArgs definition) {
			global::ModelGraph.EventRegistry.Raise(handlers, global::ModelGraph.EventRegistry.FailedKey, this, definition);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnPointerPressed(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyAul, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnPointerReleased(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyAum, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnShown(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyB, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnHidden(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerB, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnFocused(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyC, this, unit);
		}
		/// <summary>
		/// Raises the event for the specified point of time.
		/// </summary>
		protected virtual void OnBlurred(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerC, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnResized(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyD, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnEnabled(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerD, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDisabled(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyE, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDragged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerE, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDragStarted(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerH, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDragEnded(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyI, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnValueChanged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerI, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnSelected(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyJ, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDeselected(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerJ, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnExpanded(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyK, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnKeyDown(DataUnit unit, object value) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerK, this, unit, value);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnKeyUp(DataUnit unit, object value) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyL, this, unit, value);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnTextChanged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyF, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnLayoutChanged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerF, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnStyleChanged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyG, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnVisibilityChanged(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerG, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnCollapsed(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyH, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnScrolled(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerL, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDragEntered(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyM, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDragLeft(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyLowerN, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnDropped(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyAun, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnFocusGained(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyP, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnFocusLost(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyQ2, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnHovered(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyQ, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnWheel(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyR2, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnTap(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyR, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnResize(DataUnit unit, DataUnit other) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyS2, this, unit, other);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnReleased(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyT, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void CreatePartial(DataUnit unit, IRunnable runnable) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyU2, this, unit, runnable);
		}
		/// <summary>
		/// Raises the event for the current definition.
		/// </summary>
		protected virtual void OnPointerMoved(DataUnit unit) {
			global::ModelGraph.EventHelper.Raise(handlers, global::ModelGraph.EventHelper.EventKeyU, this, unit);
		}
		/// <summary>
		/// Raises the event for the current definition and also for all non-hereditable definitions.
		/// </summary>
		protected virtual void RaiseAttached() {
			// The event is raised on this definition first and then on each enclosing definition
			// out to the root, always with this as the source. That lets an ancestor's handlers
			// tell which nested definition was attached. The model and the container are told only
			// after every handler has run.
			for (ChangeArgs definition = this; definition != null; definition = definition.parent) {
				definition.OnAttached(this);
			}
			root.ForwardContextOpen(this);
			scope.AddNode(this);
		}
		/// <summary>
		/// Raises the event for the current definition and also for all non-hereditable definitions.
		/// </summary>
		protected virtual void RaiseDetached() {
			// Uses the same outward order as attaching. Removal from the container comes last,
			// after all handlers and the model have been notified.
			for (ChangeArgs definition = this; definition != null; definition = definition.parent) {
				definition.OnDetached(this);
			}
			root.ForwardContextClose(this);
			scope.RemoveNode(this);
		}
		/// <summary>
		/// Raises the event for the current definition and also for all non-hereditable definition.
		/// </summary>
		protected virtual void RaiseRenamed() {
			// Handlers run from this definition outward, then the model is told, then the
			// container.
			for (ChangeArgs definition = this; definition != null; definition = definition.parent) {
				definition.OnRenamed(this);
			}
			root.ForwardContextSave(this);
			scope.AddNodeChild(this);
		}
		/// <summary>
		/// Raises the event for the specified point of time, for the current definition and also for all non-hereditable definition.
		/// </summary>
		protected virtual void RaiseMoved(IRunnable runnable) {
			// The runnable is passed unchanged to every level, to the model and to the container.
			for (ChangeArgs definition = this; definition != null; definition = definition.parent) {
				definition.OnMoved(this, runnable);
			}
			root.ForwardContextWith(this, runnable);
			scope.NotifyNode(this, runnable);
		}
		/// <summary>
		/// Raises the event for the current definition and also for all non-hereditable definition.
		/// </summary>
		protected virtual void RaiseChildChanged() {
			// Handlers run from this definition outward, then the model is told, then the
			// container.
			for (ChangeArgs definition = this; definition != null; definition = definition.parent) {
				definition.OnChildChanged(this);
			}
			root.ForwardContextLoad(this);
			scope.RemoveNodeChild(this);
		}
		/// <summary>
		/// Base for items that belong to a definition. Each raise override runs the base behaviour
		/// first. It then repeats the event on the owning definition and every enclosing one, with
		/// the item as the source.
		/// </summary>
		protected abstract class ContextUnit : global::App.Expressions.NodeBase {
			protected ContextUnit(ChangeArgs definition)
				: base(definition) {
			}
			/// <summary>
			/// Returns the full name of the definition.
			/// </summary>
			public override System.Text.StringBuilder ToText() {
				// A unit with no definition reports "(removed)" in place of a dotted name.
				if (context == null) {
					return new System.Text.StringBuilder("(removed)");
				}
				// Follows the same dotted scheme as BuildPath: a definition path "M.a" and name
				// "x" give "M.a.x".
				System.Text.StringBuilder path = context.BuildPath();
				System.Text.StringBuilder builder = path;
				builder.Append(builder.Length > 0 ? "." : "");
				path.Append(Name());
				return path;
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void RaiseDisposed() {
				base.RaiseDisposed();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// Disposal reaches the definitions through OnPointerReleased, the key that
					// AddShownHandler registers on.
					definition.OnPointerReleased(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void RaiseInitialized() {
				base.RaiseInitialized();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// Initialization reaches the definitions through OnPointerPressed, the key
					// that AddPointerHandler registers on.
					definition.OnPointerPressed(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definition.
			/// </summary>
			protected override void OnFrameChanged() {
				base.OnFrameChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnShown(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definition.
			/// </summary>
			protected override void OnValueChanged() {
				base.OnValueChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnHidden(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definition.
			/// </summary>
			public override void Start() {
				base.Start();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnFocused(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			public override void Dispose() {
				base.Dispose();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnBlurred(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnCategoryChanging() {
				base.OnCategoryChanging();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnResized(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnCategoryChanged() {
				base.OnCategoryChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnEnabled(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnStyleChanging() {
				base.OnStyleChanging();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDisabled(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnEnabledChanging() {
				base.OnEnabledChanging();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDragged(this);
				}
			}
			/// <summary>
			/// Raises the event for the specified point of time, for the basic definition and also for all non-hereditable definition.
			/// </summary>
			protected override void OnStyleChanged() {
				base.OnStyleChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnTextChanged(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnEnabledChanged() {
				base.OnEnabledChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnLayoutChanged(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnPriorityChanging() {
				base.OnPriorityChanging();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnStyleChanged(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnPriorityChanged() {
				base.OnPriorityChanged();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnVisibilityChanged(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnActivating() {
				base.OnActivating();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnCollapsed(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnLinked() {
				base.OnLinked();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDragStarted(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnKeyRefined() {
				base.OnKeyRefined();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDragEnded(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnKeyReleased() {
				base.OnKeyReleased();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnValueChanged(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnKeyCreated() {
				base.OnKeyCreated();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnSelected(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnDirty() {
				base.OnDirty();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// This override forwards through OnDeselected.
					definition.OnDeselected(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnKeyFinished() {
				base.OnKeyFinished();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnExpanded(this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnValue(object value) {
				base.OnValue(value);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnKeyDown(this, value);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void RaiseValueCallback(object value) {
				base.RaiseValueCallback(value);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnKeyUp(this, value);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnInputAdded(DataUnit unit) {
				base.OnInputAdded(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// Here the other unit comes first and this item second, as it does for
					// drag-enter. From drag-leave onward, handlers receive this item first.
					definition.OnScrolled(unit, this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnInputRemoved(DataUnit unit) {
				base.OnInputRemoved(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDragEntered(unit, this);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void NotifyInput(DataUnit unit) {
				base.NotifyInput(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// NotifyInput reports through OnDragLeft and NotifyOutput through OnDropped.
					definition.OnDragLeft(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void NotifyOutput(DataUnit unit) {
				base.NotifyOutput(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnDropped(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnOutputAdded(DataUnit unit) {
				base.OnOutputAdded(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnFocusGained(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnOutputRemoved(DataUnit unit) {
				base.OnOutputRemoved(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnFocusLost(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnParentAdded(DataUnit unit) {
				base.OnParentAdded(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnHovered(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnParentRemoved(DataUnit unit) {
				base.OnParentRemoved(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnWheel(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnActivationAdded(DataUnit unit) {
				base.OnActivationAdded(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnTap(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnActivationRemoved(DataUnit unit) {
				base.OnActivationRemoved(unit);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnResize(this, unit);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnClean() {
				base.OnClean();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnReleased(this);
				}
			}
			/// <summary>
			/// Raises the event for the current definition.
			/// </summary>
			protected override void OnScheduled(IRunnable runnable) {
				base.OnScheduled(runnable);
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					// This forwards through CreatePartial, which raises the key that
					// AddResizeHandler registers on.
					definition.CreatePartial(this, runnable);
				}
			}
			/// <summary>
			/// Raises the event for the basic definition and also for all non-hereditable definitions.
			/// </summary>
			protected override void OnValueChanging() {
				base.OnValueChanging();
				for (ChangeArgs definition = context; definition != null; definition = definition.parent) {
					definition.OnPointerMoved(this);
				}
			}
		}
		/// <summary>
		/// Enumerates the items of the start definition, then those of its parent, and so on out to
		/// the root. The nearest items come first, and an item listed at several levels appears
		/// once per level.
		/// </summary>
		protected class ContextEnumerator : ITermEnumerator, System.Collections.IEnumerator {
			private ChangeArgs origin;
			private ChangeArgs definition;
			private System.Collections.IEnumerator items;
			/// <summary>
			/// Initializes a new instance of the class.
			/// </summary>
			public ContextEnumerator(ChangeArgs start) {
				origin = start;
				definition = start;
				// The first enumerator is taken eagerly, so Children() of the start definition
				// runs at construction.
				items = start.Children().GetEnumerator2();
			}
			/// <summary>
			/// Resets the enumerator.
			/// </summary>
			public void Reset() {
				definition = origin;
				// Takes a fresh enumerator rather than resetting the old one.
				items = origin.Children().GetEnumerator2();
			}
			/// <summary>
			/// Advances to the next element of the enumeration.
			/// </summary>
			/// <returns>true if the enumerator was successfully advanced to the next element; false if the enumerator has passed the end of the collection.</returns>
			public bool MoveNext() {
				while (definition != null) {
					// A level whose enumerator is null is skipped.
					if (items != null && items.MoveNext()) {
						return true;
					}
					// Once the root is exhausted, definition is null and every further call
					// returns false until Reset. Items keeps the root's finished enumerator.
					if ((definition = definition.parent) != null) {
						items = definition.Children().GetEnumerator2();
					}
				}
				return false;
			}
			/// <summary>
			/// Gets the current element.
			/// </summary>
			public DataUnit Current() {
				// Valid only after MoveNext has returned true. An item that is not a DataUnit
				// makes the cast throw InvalidCastException.
				return (DataUnit)items.Current;
			}
			/// <summary>
			/// Returns the current element.
			/// </summary>
			object System.Collections.IEnumerator.Current {
				get {
					return items.Current;
				}
			}
		}
	}
}
