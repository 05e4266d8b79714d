/*
 * Compiles a node's flow equation from the connectors on its index and keeps its binding informed
 * when those connectors change. The node owns a FlowListener, created lazily, that is aimed at the
 * outflow connectors while the node is activated with a nonzero stock type and at null otherwise.
 * The nested FlowNodeEvaluator picks a formula by stock type, records failures on the owner
 * through SetState and returns null for them. It also attaches or detaches outflow caption labels
 * on activation. Stock changes, prioritizing and listener events all end in NotifyBindingChanged.
 */
using System;
using Abstractions;
using App.Overlays;
using App.Series;
using SfmElements;
using Bindings;
using Contracts;
using SfmNodes;

namespace Auxiliaries
{
	/// <summary>
	/// Represents an abstract flow node whose equation is built from the connected inflows and outflows.
	/// </summary>
	public abstract partial class FlowNode : SpecializedFlow
	{
		/// <summary>
		/// Created on the first AttachListener call that finds the node activated with a nonzero
		/// stock type; afterwards it is kept and only retargeted, a null target meaning it tracks
		/// nothing.
		/// </summary>
		private FlowListener listener;

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="nickname">the unique case-sensitive nickname of the equation</param>
		public FlowNode(string nickname) : base(nickname)
		{
		}

		/// <summary>
		/// Base handling runs first; if the node still reports itself activated, the listener's
		/// target is cleared while the instance is kept for a later AttachListener.
		/// </summary>
		public override void OnDeactivate(EventArgs e)
		{
			base.OnDeactivate(e);
			if (IsActivated())
			{
				DetachListener();
			}
		}

		public override void OnRefresh(EventArgs e)
		{
			base.OnRefresh(e);
			if (IsActivated())
			{
				AttachListener();
			}
		}

		protected override void OnStockChanged(Weighting kind)
		{
			base.OnStockChanged(kind);
			// Only the zero Weighting value retargets the listener, since the stock type decides
			// whether outflows are tracked; the binding is notified for every kind.
			if (kind == 0)
			{
				AttachListener();
			}
			NotifyBindingChanged();
		}

		protected override void OnPrioritizing(Permissions permissions)
		{
			base.OnPrioritizing(permissions);
			NotifyBindingChanged();
		}

		private void NotifyBindingChanged()
		{
			if (GetBinding() != null)
			{
				GetBinding().NotifyChanged();
			}
		}

		public override bool IsTransient()
		{
			return true;
		}

		protected override string GetElementName()
		{
			return "init-text";
		}

		/// <summary>
		/// Does nothing unless activated. A nonzero stock type creates the listener if needed and
		/// aims it at the outflows; a zero stock type aims an existing listener at null and creates
		/// none.
		/// </summary>
		private void AttachListener()
		{
			if (!IsActivated())
			{
				return;
			}
			if (HasStockType)
			{
				if (listener == null)
				{
					listener = new FlowListener(this);
				}
				listener.SetTarget(GetIndex().GetProperty(Mode.Outflow));
			}
			else if (listener != null)
			{
				listener.SetTarget(null);
			}
		}

		private void DetachListener()
		{
			if (listener != null)
			{
				listener.SetTarget(null);
			}
		}

		private bool HasStockType
		{
			get { return GetStock().StockType != 0; }
		}

		/// <summary>
		/// Builds the flow equation from the connected inflows and outflows.
		/// </summary>
		protected partial class FlowNodeEvaluator : EquationCompiler.Builder
		{
			/// <summary>
			/// Labels are handled only for nonzero stock types, matching the listener; Deactivate
			/// below detaches the same outflow labels, and connectors without a label are skipped
			/// in both.
			/// </summary>
			protected override void Activate()
			{
				base.Activate();
				if (owner.GetStock().StockType != 0)
				{
					foreach (IConnector connector in owner.GetIndex().GetProperty(Mode.Outflow))
					{
						CaptionLabel label = FindLabel(connector);
						if (label != null)
						{
							label.Attach();
						}
					}
				}
			}

			protected override void Deactivate()
			{
				base.Deactivate();
				if (owner.GetStock().StockType != 0)
				{
					foreach (IConnector connector in owner.GetIndex().GetProperty(Mode.Outflow))
					{
						CaptionLabel label = FindLabel(connector);
						if (label != null)
						{
							label.Detach();
						}
					}
				}
			}

			/// <summary>
			/// ClearError runs before any Fail can set a state. A null base result fails as
			/// Missing; Conveyor uses the conveyor formula, the zero stock type the plain sum, and
			/// any other type fails as Unsupported.
			/// </summary>
			protected override ValueAccessor Compile()
			{
				ClearError();
				ValueAccessor value = base.Compile();
				if (value == null)
				{
					return Fail(Visibility.Missing);
				}
				if (owner.GetStock().StockType == Scale.Conveyor)
				{
					return BuildConveyorRate(value);
				}
				if (owner.GetStock().StockType == 0)
				{
					return BuildStockRate(value);
				}
				return Fail(Visibility.Unsupported);
			}

			/// <summary>
			/// Starts from a lifted zero, adds every inflow, subtracts every outflow, then takes
			/// the minimum with the compiled value. Example: inflows 5 and 3, outflow 2, value 4
			/// give 5 + 3 - 2 = 6, then min(6, 4) = 4. With no connectors the result is min(0,
			/// value); any unresolved connector fails as Unresolved.
			/// </summary>
			private ValueAccessor BuildStockRate(ValueAccessor value)
			{
				ValueAccessor rate = value.Lift((ValueAccessor)0);
				foreach (IConnector connector in owner.GetIndex().GetProperty(Mode.Inflow))
				{
					ValueAccessor inflow = GetConnectorValue(connector);
					if (inflow == null)
					{
						return Fail(Visibility.Unresolved);
					}
					rate = rate.Apply((x, y) => x + y, inflow);
				}
				foreach (IConnector connector in owner.GetIndex().GetProperty(Mode.Outflow))
				{
					ValueAccessor outflow = GetConnectorValue(connector);
					if (outflow == null)
					{
						return Fail(Visibility.Unresolved);
					}
					rate = rate.Apply((x, y) => x - y, outflow);
				}
				return rate.Apply((x, y) => ValueAccessor.Min(x, y), value);
			}

			private ValueAccessor BuildConveyorRate(ValueAccessor value)
			{
				FlowSet flows = FlowSet.Classify(owner.GetIndex());
				Visibility issue = flows.GetIssue();
				if (issue != 0)
				{
					return Fail(issue);
				}
				// All three lookups run before issue is checked; each can only set it to
				// Unresolved, when a classified reference exists but yields no value.
				ValueAccessor outflow = GetValue(flows.GetOutflow(), ref issue);
				ValueAccessor leakflow = GetValue(flows.GetLeakflow(), ref issue);
				ValueAccessor overflow = GetValue(flows.GetOverflow(), ref issue);
				if (issue != 0)
				{
					return Fail(issue);
				}
				// Missing optional flows get neutral defaults: outflow and overflow become
				// positive infinity and leakflow zero, each lifted to the shape of the compiled
				// value.
				if (outflow == null)
				{
					outflow = value.Lift((ValueAccessor)double.PositiveInfinity);
				}
				ValueAccessor inflow = SumValues(owner.GetIndex().GetProperty(Mode.Inflow), value);
				if (inflow == null)
				{
					return Fail(Visibility.Unresolved);
				}
				if (leakflow == null)
				{
					leakflow = value.Lift((ValueAccessor)0);
				}
				if (overflow == null)
				{
					overflow = value.Lift((ValueAccessor)double.PositiveInfinity);
				}
				return value.Apply(
					(stock, input, output, leak, over) => ValueAccessor.Limit(input, output, leak, over, stock),
					inflow, outflow, leakflow, overflow);
			}

			private void ClearError()
			{
				((FlowNode)owner).ClearDirty();
			}

			/// <summary>
			/// Records the issue on the owner and returns null, so callers fail with a single
			/// return statement.
			/// </summary>
			private ValueAccessor Fail(Visibility issue)
			{
				((FlowNode)owner).SetState(issue);
				return null;
			}

			protected override void Reset()
			{
				base.Reset();
				((FlowNode)owner).ResetState();
			}

			/// <summary>
			/// Returns null when the connector's element is not IStyleSettings or has no border;
			/// otherwise the label comes from BindingObserver.GetAccessor.
			/// </summary>
			private static CaptionLabel FindLabel(IConnector connector)
			{
				IStyleSettings reference = connector.GetElement() as IStyleSettings;
				if (reference == null)
				{
					return null;
				}
				return FindLabel(reference);
			}

			private static CaptionLabel FindLabel(IStyleSettings reference)
			{
				IStockHolder holder = reference.GetBorder();
				if (holder == null)
				{
					return null;
				}
				return ExpressionBase.BindingObserver.GetAccessor((Equation)holder);
			}

			/// <summary>
			/// A null reference is not an error: it returns null and leaves issue unchanged.
			/// </summary>
			private static ValueAccessor GetValue(IStyleSettings reference, ref Visibility issue)
			{
				ValueAccessor value = null;
				if (reference != null)
				{
					value = ExpressionBase.BindingObserver.GetFacade((Equation)reference.GetBorder());
					if (value == null)
					{
						issue = Visibility.Unresolved;
					}
				}
				return value;
			}

			/// <summary>
			/// An empty collection gives a lifted zero. The first item is lifted into the shape of
			/// value by keeping only the item, later items are added, and any unresolved item
			/// returns null. Example: items 2 and 3 give 2, then 5.
			/// </summary>
			private static ValueAccessor SumValues(IRowCollection rows, ValueAccessor value)
			{
				if (rows.Count == 0)
				{
					return value.Lift((ValueAccessor)0);
				}
				ValueAccessor sum = null;
				for (int index = 0; index < rows.Count; index++)
				{
					ValueAccessor item = GetConnectorValue(rows.GetItem(index));
					if (item == null)
					{
						return null;
					}
					if (sum == null)
					{
						sum = value.Apply((x, y) => y, item);
					}
					else
					{
						sum = sum.Apply((x, y) => x + y, item);
					}
				}
				return sum;
			}
		}

		/// <summary>
		/// Tracks the outflows of the node and refreshes its binding.
		/// </summary>
		private class FlowListener : ModelNotifier
		{
			private readonly FlowNode owner;

			public FlowListener(FlowNode owner)
			{
				this.owner = owner;
			}

			protected override void OnFailed(SubdomainEventArgs e)
			{
				base.OnFailed(e);
				owner.NotifyBindingChanged();
			}

			protected override void OnStarted(SubdomainEventArgs e)
			{
				base.OnStarted(e);
				if (((Equation)e.GetElement()).GetOwner() != null)
				{
					owner.NotifyBindingChanged();
				}
			}

			protected override void OnOpened(SubdomainEventArgs e)
			{
				base.OnOpened(e);
				// Opening and closing notify only when the event reports IsCurrent.
				if (e.IsCurrent())
				{
					owner.NotifyBindingChanged();
				}
			}

			protected override void OnClosed(SubdomainEventArgs e)
			{
				base.OnClosed(e);
				if (e.IsCurrent())
				{
					owner.NotifyBindingChanged();
				}
			}
		}
	}
}
