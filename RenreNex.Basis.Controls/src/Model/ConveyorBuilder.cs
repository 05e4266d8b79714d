/*
 * Wires up named data units and code generators for four kinds of computed node: conveyors,
 * multi-argument computation blocks, ranges and mappers. Each Create makes a scope named with a
 * per-class counter under the given unit's context, looks up the child units and assigns each one
 * a generator. Synchronous creation makes a builder its own root: its inputs go through
 * Expression.LiftReference, Assign wraps generators in a ReferenceComputation bound to the init
 * unit, and accessors return init units. An unscaled builder has no root until GetOrCreateRoot
 * (CreateRoot for Mapper) builds a separate root that holds init units and points back through
 * origin.
 */
namespace Model
{
	using App.Blocks;
	using App.Evaluation;
	using App.Facility;
	using App.Streams;
	using App.Translation;
	using BlockComputations;
	using CodeDomAdapters;
	using Core;
	using ModelGraph;
	using Expressions;
	using ModelExpressions;
	using Models;
	using Scoping;

	using System.Diagnostics;
	using System.Runtime.CompilerServices;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;

	public class ConveyorBuilder
	{
		/// <summary>
		/// Refers to this builder when created synchronously, to a separate builder once
		/// GetOrCreateRoot runs on an unscaled one, and is null otherwise.
		/// </summary>
		private ConveyorBuilder root;
		/// <summary>
		/// Set only on a root built by GetOrCreateRoot, where it names the builder that made it;
		/// the Resolve methods forward to it.
		/// </summary>
		private ConveyorBuilder origin;
		private DataUnit value;
		private DataUnit scale;
		private DataUnit offset;
		private DataUnit inflow;
		private DataUnit transitTime;
		private DataUnit decayRate;
		private DataUnit capacity;
		private DataUnit valueInit;
		private DataUnit syncInflow;
		private DataUnit syncLeakage;
		private DataUnit syncCommit;
		private DataUnit maxInflow;
		private DataUnit outflow;
		private DataUnit overflow;
		private DataUnit leakageFlow;

		[SpecialName]
		public DataUnit Value()
		{
			return Synced(value);
		}

		/// <summary>
		/// Returns the same unit as Value.
		/// </summary>
		public DataUnit Conveyer() => Value();

		[SpecialName]
		public DataUnit Scale()
		{
			return Synced(scale);
		}

		[SpecialName]
		public DataUnit Offset()
		{
			return Synced(offset);
		}

		[SpecialName]
		public DataUnit Inflow()
		{
			return Synced(inflow);
		}

		[SpecialName]
		public DataUnit TransitTime()
		{
			return Synced(transitTime);
		}

		[SpecialName]
		public DataUnit DecayRate()
		{
			// Null when Create received no decay rate.
			if (decayRate == null)
			{
				return null;
			}
			return Synced(decayRate);
		}

		[SpecialName]
		public DataUnit Capacity()
		{
			// Create sets capacity only on the root, so on an unscaled builder that made a
			// separate root this returns null. The unit is returned as stored, without init-unit
			// mapping.
			if (capacity == null)
			{
				return null;
			}
			return Unsynced(capacity);
		}

		[SpecialName]
		public DataUnit ValueInit()
		{
			// Stored on the root like capacity and likewise returned without init-unit mapping.
			if (valueInit == null)
			{
				return null;
			}
			return Unsynced(valueInit);
		}

		[SpecialName]
		public DataUnit SyncInflow()
		{
			return Synced(syncInflow);
		}

		[SpecialName]
		public DataUnit SyncLeakage()
		{
			return Synced(syncLeakage);
		}

		[SpecialName]
		public DataUnit SyncCommit()
		{
			return Synced(syncCommit);
		}

		[SpecialName]
		public DataUnit MaxInflow()
		{
			if (maxInflow == null)
			{
				return null;
			}
			return Synced(maxInflow);
		}

		[SpecialName]
		public DataUnit Outflow()
		{
			if (outflow == null)
			{
				return null;
			}
			return Synced(outflow);
		}

		[SpecialName]
		public DataUnit Overflow()
		{
			if (overflow == null)
			{
				return null;
			}
			return Synced(overflow);
		}

		[SpecialName]
		public DataUnit LeakageFlow()
		{
			if (leakageFlow == null)
			{
				return null;
			}
			return Synced(leakageFlow);
		}

		public DataUnit ResolveMaxInflow()
		{
			// The unit is made on first request in the inflow's delay scope. On a root with an
			// origin, the origin does the work and writes the init unit into this root's field,
			// which the assert checks. On an unscaled origin with a separate root, the root gets
			// the new unit's init unit. The flow unit gets a MaxInflowNode, and the inflow sync
			// unit gets a fresh InflowSyncNode.
			if (maxInflow == null)
			{
				if (origin != null)
				{
					origin.ResolveMaxInflow();
					Trace.Assert(maxInflow != null, "maxinflow != null");
				}
				else
				{
					maxInflow = ((ChangeNotice)inflow.GetContext()).Value().Lookup("(maxinflow)");
					if (root != null && root != this)
					{
						root.maxInflow = maxInflow.GetInitUnit();
					}
					Assign(maxInflow, new ConveyorValue.MaxInflowNode(this));
					Assign(syncInflow, new ConveyorValue.InflowSyncNode(this));
				}
			}
			return Synced(maxInflow);
		}

		public DataUnit ResolveOutflow()
		{
			// Same lazy scheme as ResolveMaxInflow, creating the outflow unit and giving the
			// inflow sync unit a fresh InflowSyncNode.
			if (outflow == null)
			{
				if (origin != null)
				{
					origin.ResolveOutflow();
					Trace.Assert(outflow != null, "outflow != null");
				}
				else
				{
					outflow = ((ChangeNotice)inflow.GetContext()).Value().Lookup("(outflow)");
					if (root != null && root != this)
					{
						root.outflow = outflow.GetInitUnit();
					}
					Assign(outflow, new ConveyorValue.OutflowNode(this));
					Assign(syncInflow, new ConveyorValue.InflowSyncNode(this));
				}
			}
			return Synced(outflow);
		}

		public DataUnit ResolveOverflow()
		{
			// Same lazy scheme, creating the overflow unit; here the leakage sync unit gets a
			// fresh LeakageSyncNode.
			if (overflow == null)
			{
				if (origin != null)
				{
					origin.ResolveOverflow();
					Trace.Assert(overflow != null, "overflow != null");
				}
				else
				{
					overflow = ((ChangeNotice)inflow.GetContext()).Value().Lookup("(overflow)");
					if (root != null && root != this)
					{
						root.overflow = overflow.GetInitUnit();
					}
					Assign(overflow, new ConveyorValue.OverflowNode(this));
					Assign(syncLeakage, new ConveyorValue.LeakageSyncNode(this));
				}
			}
			return Synced(overflow);
		}

		public DataUnit ResolveLeakageFlow()
		{
			// Same lazy scheme, creating the leakage-flow unit; here the commit sync unit gets a
			// fresh CommitSyncNode.
			if (leakageFlow == null)
			{
				if (origin != null)
				{
					origin.ResolveLeakageFlow();
					Trace.Assert(leakageFlow != null, "leakageflow != null");
				}
				else
				{
					leakageFlow = ((ChangeNotice)inflow.GetContext()).Value().Lookup("(leakage-flow)");
					if (root != null && root != this)
					{
						root.leakageFlow = leakageFlow.GetInitUnit();
					}
					Assign(leakageFlow, new ConveyorValue.LeakageFlowNode(this));
					Assign(syncCommit, new ConveyorValue.CommitSyncNode(this));
				}
			}
			return Synced(leakageFlow);
		}

		private DataUnit Synced(DataUnit unit)
		{
			// A root reads and writes init units, while any other builder uses the units it
			// created.
			if (!IsRoot())
			{
				return unit;
			}
			return unit.GetInitUnit();
		}

		private DataUnit Unsynced(DataUnit unit)
		{
			return unit;
		}

		[SpecialName]
		public bool IsRoot()
		{
			return root != null && ReferenceEquals(root, this);
		}

		[SpecialName]
		public bool HasRoot()
		{
			return root != null;
		}

		[SpecialName]
		public ConveyorBuilder GetOrCreateRoot()
		{
			if (root == null)
			{
				DataUnit newValue = value.GetInitUnit();
				DataUnit newScale = scale.GetInitUnit();
				DataUnit newOffset = offset.GetInitUnit();
				DataUnit newInflow = inflow.GetInitUnit();
				DataUnit newTransitTime = transitTime.GetInitUnit();
				DataUnit newDecayRate = decayRate != null ? decayRate.GetInitUnit() : null;
				DataUnit newSyncInflow = syncInflow.GetInitUnit();
				DataUnit newSyncLeakage = syncLeakage.GetInitUnit();
				DataUnit newSyncCommit = syncCommit.GetInitUnit();
				DataUnit newMaxInflow = maxInflow != null ? maxInflow.GetInitUnit() : null;
				DataUnit newOutflow = outflow != null ? outflow.GetInitUnit() : null;
				DataUnit newOverflow = overflow != null ? overflow.GetInitUnit() : null;
				DataUnit newLeakageFlow = leakageFlow != null ? leakageFlow.GetInitUnit() : null;
				if (root == null)
				{
					root = new ConveyorBuilder();
					root.root = root;
					root.origin = this;
					root.value = newValue;
					root.scale = newScale;
					root.offset = newOffset;
					root.inflow = newInflow;
					root.transitTime = newTransitTime;
					root.decayRate = newDecayRate;
					root.syncInflow = newSyncInflow;
					root.syncLeakage = newSyncLeakage;
					root.syncCommit = newSyncCommit;
					root.maxInflow = newMaxInflow;
					root.outflow = newOutflow;
					root.overflow = newOverflow;
					root.leakageFlow = newLeakageFlow;
				}
			}
			return root;
		}

		[SpecialName]
		public ConveyorBuilder Origin()
		{
			// A builder made by Create has no origin and counts as its own origin.
			if (origin == null)
			{
				return this;
			}
			return origin;
		}

		public Expression BuildFlow()
		{
			Expression object1 = ToExpression(inflow);
			Expression object2 = ToExpression(transitTime);
			Expression object3 = null;

			if (decayRate != null)
			{
				object3 = ToExpression(decayRate);
			}

			Expression object4 = null;
			Expression object5 = null;

			// With any root present and value an init unit, the flow inputs become ConstantTerm
			// wrappers. Capacity and initial value are read unmapped from the root, so an unscaled
			// builder without a root passes null for both.
			if (root != null)
			{
				if (value.IsInitUnit())
				{
					object1 = new ConstantTerm(object1);
					object2 = new ConstantTerm(object2);
					if (decayRate != null)
					{
						object3 = new ConstantTerm(object3);
					}
				}

				if (root.capacity != null)
				{
					object4 = ToUnsyncedExpression(root.capacity);
				}

				if (root.valueInit != null)
				{
					object5 = ToUnsyncedExpression(root.valueInit);
				}
			}

			// For example, an unscaled builder with no root and a value that is not an init unit
			// returns a bare ConveyorTerm(inflow, transit, decay, null, null).
			if (!value.IsInitUnit())
			{
				return new ConveyorTerm(object1, object2, object3, object4, object5);
			}
			return new InitWrapper(new ConveyorTerm(object1, object2, object3, object4, object5));
		}

		private Expression ToExpression(DataUnit unit)
		{
			return Synced(unit).GetValue().GetStatements();
		}

		private Expression ToUnsyncedExpression(DataUnit unit)
		{
			return Unsynced(unit).GetValue().GetStatements();
		}

		private ConveyorBuilder() { }

		public static ConveyorBuilder Create(DataUnit unit, Expression inflow, Expression transitTime, Expression decayRate, Expression capacity, Expression valueInit)
		{
			Expression initValue;
			// The initial value expression is wrapped in InitWrapper before it reaches the shared
			// Create; CreateUnscaled does the same.
			if (valueInit != null)
			{
				initValue = new InitWrapper(valueInit);
			}
			else
			{
				initValue = null;
			}
			return Create(unit, inflow, transitTime, decayRate, capacity, initValue, true);
		}

		public static ConveyorBuilder CreateUnscaled(DataUnit unit, Expression inflow, Expression transitTime, Expression decayRate, Expression capacity, Expression valueInit)
		{
			Expression initValue;
			if (valueInit != null)
			{
				initValue = new InitWrapper(valueInit);
			}
			else
			{
				initValue = null;
			}
			return Create(unit, inflow, transitTime, decayRate, capacity, initValue, false);
		}

		private static ConveyorBuilder Create(DataUnit unit, Expression inflow, Expression transitTime, Expression decayRate, Expression capacity, Expression valueInit, bool synchronous)
		{
			ChangeArgs context = unit.GetContext();
			// The conveyor scope holds value, a "(delay)" child holds inflow, transit time and
			// decay rate, and a "(singular)" child holds the three sync units.
			ChangeNotice conveyer = new TimerNode(context, "(conveyer-" + uidGenerator++ + ")");
			ChangeNotice delay = new ResultNode(conveyer, "(delay)");
			ChangeNotice singular = new ListNode(conveyer, "(singular)");
			ConveyorBuilder conveyor = new ConveyorBuilder();
			{
				conveyor.root = synchronous ? conveyor : null;
				conveyor.origin = null;
				conveyor.value = conveyer.Value().Lookup("(value)");
				// The category marks the value as synchronous (Value1) or unscaled (Value4).
				conveyor.value.SetCategory(synchronous ? Status.Value1 : Status.Value4);
				// Scale and offset are not created here; they are located through NodeTraversal
				// from the given unit's key.
				conveyor.scale = NodeTraversal.GetRoot(unit.GetUnitKey());
				conveyor.offset = NodeTraversal.GetSibling(unit.GetUnitKey());
				conveyor.inflow = delay.Value().Lookup("(inflow)");
				conveyor.transitTime = delay.Value().Lookup("(transit-time)");

				if (decayRate != null)
				{
					conveyor.decayRate = delay.Value().Lookup("(decay-rate)");
				}

				conveyor.syncInflow = singular.Value().Lookup("(sync-inflow)");
				conveyor.syncLeakage = singular.Value().Lookup("(sync-leakage)");
				conveyor.syncCommit = singular.Value().Lookup("(sync-commit)");

				// Capacity and initial value live in a "(params)" scope under the root's value
				// context. For an unscaled builder this is where the separate root is first built,
				// so it happens before any generator below is assigned.
				if (capacity != null || valueInit != null)
				{
					ChangeNotice parameters = new TimerNode(conveyor.GetOrCreateRoot().Value().GetContext(), "(params)");
					if (capacity != null)
					{
						conveyor.GetOrCreateRoot().capacity = parameters.Value().Lookup("(capacity)");
					}

					if (valueInit != null)
					{
						conveyor.GetOrCreateRoot().valueInit = parameters.Value().Lookup("(value-init)");
					}
				}

				// Synchronous inputs pass through LiftReference, and because such a builder is its
				// own root, Assign also wraps them in a ReferenceComputation.
				conveyor.Assign(conveyor.inflow, synchronous ? Expression.LiftReference(inflow) : inflow);
				conveyor.Assign(conveyor.transitTime, synchronous ? Expression.LiftReference(transitTime) : transitTime);

				if (decayRate != null)
				{
					conveyor.Assign(conveyor.decayRate, synchronous ? Expression.LiftReference(decayRate) : decayRate);
				}

				if (capacity != null)
				{
					// AssignDirect never adds the ReferenceComputation wrapper, even on a root.
					conveyor.AssignDirect(conveyor.GetOrCreateRoot().capacity, capacity);
				}

				if (valueInit != null)
				{
					conveyor.AssignDirect(conveyor.GetOrCreateRoot().valueInit, valueInit);
				}

				// The sync units and then value are assigned after all inputs have their
				// generators.
				conveyor.Assign(conveyor.syncInflow, new ConveyorValue.InflowSyncNode(conveyor));
				conveyor.Assign(conveyor.syncLeakage, new ConveyorValue.LeakageSyncNode(conveyor));
				conveyor.Assign(conveyor.syncCommit, new ConveyorValue.CommitSyncNode(conveyor));
				conveyor.Assign(conveyor.value, new ConveyorValue(conveyor));
			}
			return conveyor;
		}

		private void Assign(DataUnit unit, CodeGenerator generator)
		{
			// On a root, the generator is wrapped in a ReferenceComputation bound to the unit's
			// init unit; otherwise it is set unchanged.
			unit.SetValue(IsRoot() ? new ReferenceComputation(unit.GetInitUnit(), generator) : generator);
		}

		private void AssignDirect(DataUnit unit, CodeGenerator generator)
		{
			unit.SetValue(generator);
		}

		/// <summary>
		/// Numbers conveyor scopes "(conveyer-1)", "(conveyer-2)" and so on; each builder class
		/// keeps its own counter.
		/// </summary>
		private static long uidGenerator = 1;
	}

	public class Guarded
	{
		private Procedure owner;

		private DataUnit trigger;

		private DataUnit[] items;

		[SpecialName]
		public Procedure Owner()
		{
			return owner;
		}

		[SpecialName]
		public DataUnit Trigger()
		{
			return trigger;
		}

		[SpecialName]
		public DataUnit[] Items()
		{
			return items;
		}

		public Guarded(Procedure owner, DataUnit trigger, DataUnit[] items)
		{
			this.owner = owner;
			this.trigger = trigger;
			this.items = items;
		}

		[SpecialName]
		public bool IsActive()
		{
			// Active when the trigger is an init unit or when the owning procedure is canonical.
			return trigger.IsInitUnit() || owner.IsCanonical;
		}
	}

	public class ComputationBlock
	{
		private ComputationBlock root;
		private ComputationBlock origin;
		private DataUnit[] arguments;
		private DataUnit result;

		[SpecialName]
		public int Count()
		{
			// Counts the arguments, which is always at least one because Create asserts a
			// non-empty item list.
			return arguments.Length;
		}

		public DataUnit GetArgument(int index)
		{
			// An index outside the argument array throws IndexOutOfRangeException.
			return Synced(arguments[index]);
		}

		[SpecialName]
		public DataUnit Result()
		{
			return Synced(result);
		}

		private DataUnit Synced(DataUnit unit)
		{
			if (!IsRoot())
			{
				return unit;
			}
			return unit.GetInitUnit();
		}

		private Expression ToExpression(DataUnit unit)
		{
			return Synced(unit).GetValue().GetStatements();
		}

		public Expression ToArrayFlow()
		{
			// On a root, each argument expression becomes a ConstantTerm and the whole
			// SequenceComputation is wrapped in InitWrapper; otherwise the argument expressions
			// are used as they are.
			Expression[] object1 = new Expression[arguments.Length];
			{
				for (int n = 0; n < arguments.Length; n++)
				{
					object1[n] = IsRoot() ? new ConstantTerm(ToExpression(arguments[n])) : ToExpression(arguments[n]);
				}
			}

			if (!IsRoot())
			{
				return new SequenceComputation(object1);
			}

			return new InitWrapper(new SequenceComputation(object1));
		}

		[SpecialName]
		public bool IsRoot()
		{
			return root != null && ReferenceEquals(root, this);
		}

		[SpecialName]
		public bool HasRoot()
		{
			return root != null;
		}

		[SpecialName]
		public ComputationBlock GetOrCreateRoot()
		{
			if (root == null)
			{
				// Each argument's and the result's init unit is requested before the root exists,
				// and again when its fields are filled.
				for (int n = 0; n < arguments.Length; n++)
				{
					arguments[n].GetInitUnit();
				}

				result.GetInitUnit();
				if (root == null)
				{
					root = new ComputationBlock();
					root.root = root;
					root.origin = this;
					// The root holds the init unit of each argument at the same index, plus the
					// result's init unit.
					root.arguments = new DataUnit[arguments.Length];
					root.result = result.GetInitUnit();
					for (int n = 0; n < arguments.Length; n++)
					{
						root.arguments[n] = arguments[n].GetInitUnit();
					}
				}
			}
			return root;
		}

		[SpecialName]
		public ComputationBlock Origin()
		{
			if (origin == null)
			{
				return this;
			}
			return origin;
		}

		private ComputationBlock() { }

		public static ComputationBlock Create(DataUnit unit, params Expression[] items)
		{
			return Create(unit, items, true);
		}

		public static ComputationBlock CreateUnscaled(DataUnit unit, params Expression[] items)
		{
			return Create(unit, items, false);
		}

		private static ComputationBlock Create(DataUnit unit, Expression[] items, bool synchronous)
		{
			// Argument units are named from 1 while the array is indexed from 0: three items give
			// "(arg-1)", "(arg-2)" and "(arg-3)" at indices 0, 1 and 2.
			Trace.Assert(items.Length != 0, "items.Length > 0");
			ComputationBlock block = new ComputationBlock();
			{

				block.root = synchronous ? block : null;
				block.origin = null;

				ChangeArgs context = unit.GetContext();
				ChangeNotice pipe = new TimerNode(context, "(pipe-" + uidGenerator++ + ")");

				block.arguments = new DataUnit[items.Length];
				for (int n = 0; n < items.Length; n++)
				{
					block.arguments[n] = pipe.Value().Lookup("(arg-" + (n + 1) + ")");
				}
				block.result = pipe.Value().Lookup("(result)");

				for (int n = 0; n < items.Length; n++)
				{
					Expression item = synchronous ? Expression.LiftReference(items[n]) : items[n];
					// Each argument's generator is told its index, and the result gets a
					// PipeAccumulator over the whole block.
					CodeGenerator generator = new PipeAccumulator.PipeItemAccumulator(block, n, item);
					block.Assign(block.arguments[n], generator);
				}

				block.Assign(block.result, new PipeAccumulator(block));

			}
			return block;
		}

		private void Assign(DataUnit unit, CodeGenerator generator)
		{
			unit.SetValue(IsRoot() ? new ReferenceComputation(unit.GetInitUnit(), generator) : generator);
		}

		private static long uidGenerator = 1;
	}

	public class RangeNode
	{
		private RangeNode root;
		private RangeNode origin;
		private DataUnit start;
		private DataUnit last;
		private DataUnit result;

		[SpecialName]
		public DataUnit Start()
		{
			return Synced(start);
		}

		[SpecialName]
		public DataUnit Last()
		{
			return Synced(last);
		}

		[SpecialName]
		public DataUnit RangeResult()
		{
			return Synced(result);
		}

		private DataUnit Synced(DataUnit unit)
		{
			if (!IsRoot())
			{
				return unit;
			}

			return unit.GetInitUnit();
		}

		private Expression ToExpression(DataUnit unit)
		{
			return Synced(unit).GetValue().GetStatements();
		}

		public Expression BuildFlow()
		{
			// Builds a RangeComputation from the start and last units; on a root both bounds
			// become ConstantTerm and the result is wrapped in InitWrapper.
			if (!IsRoot())
			{
				return new RangeComputation(ToExpression(start), ToExpression(last));
			}

			return new InitWrapper(new RangeComputation(new ConstantTerm(ToExpression(start)), new ConstantTerm(ToExpression(last))));
		}

		[SpecialName]
		public bool IsRoot()
		{
			return root != null && ReferenceEquals(root, this);
		}

		[SpecialName]
		public bool HasRoot()
		{
			return root != null;
		}

		[SpecialName]
		public RangeNode GetOrCreateRoot()
		{
			if (root == null)
			{
				// The root holds the init units of start, last and result, and origin points back
				// here.
				DataUnit newStart = start.GetInitUnit();
				DataUnit newLast = last.GetInitUnit();
				DataUnit newResult = result.GetInitUnit();

				if (root == null)
				{

					root = new RangeNode();
					root.root = root;
					root.origin = this;
					root.start = newStart;
					root.last = newLast;
					root.result = newResult;

				}
			}
			return root;
		}

		[SpecialName]
		public RangeNode Origin()
		{
			if (origin == null)
			{
				return this;
			}
			return origin;
		}

		private RangeNode() { }

		public static RangeNode Create(DataUnit unit, Expression from, Expression to)
		{
			return Create(unit, from, to, true);
		}

		public static RangeNode CreateUnscaled(DataUnit unit, Expression from, Expression to)
		{
			return Create(unit, from, to, false);
		}

		private static RangeNode Create(DataUnit unit, Expression from, Expression to, bool synchronous)
		{
			RangeNode range = new RangeNode();
			{
				range.root = synchronous ? range : null;
				range.origin = null;
				ChangeArgs context = unit.GetContext();
				// The "(range-N)" scope holds start, last and result; result is computed by a
				// RangeAccumulatorExpression over this range.
				ChangeNotice node = new TimerNode(context, "(range-" + uidGenerator++ + ")");
				range.start = node.Value().Lookup("(start)");
				range.last = node.Value().Lookup("(last)");
				range.result = node.Value().Lookup("(result)");
				range.Assign(range.start, synchronous ? Expression.LiftReference(from) : from);
				range.Assign(range.last, synchronous ? Expression.LiftReference(to) : to);
				range.Assign(range.result, new RangeAccumulatorExpression(range));
			}
			return range;
		}

		private void Assign(DataUnit unit, CodeGenerator generator)
		{
			unit.SetValue(IsRoot() ? new ReferenceComputation(unit.GetInitUnit(), generator) : generator);
		}


		private static long uidGenerator = 1;
	}

	public class Mapper
	{
		private Mapper root;
		private Mapper origin;
		/// <summary>
		/// Holds the negated operation on a synchronous mapper and on a root made by CreateRoot,
		/// and the operation as given otherwise.
		/// </summary>
		private Operation source;
		private DataUnit argument;
		private DataUnit recipient;
		private DataUnit result;

		[SpecialName]
		public Operation Source()
		{
			return source;
		}

		[SpecialName]
		public DataUnit Argument()
		{
			return Synced(argument);
		}

		[SpecialName]
		public DataUnit Recipient()
		{
			return Synced(recipient);
		}

		[SpecialName]
		public DataUnit Result()
		{
			return Synced(result);
		}

		private DataUnit Synced(DataUnit unit)
		{
			if (!IsRoot())
			{
				return unit;
			}

			return unit.GetInitUnit();
		}

		private Expression ToExpression(DataUnit unit)
		{
			return Synced(unit).GetValue().GetStatements();
		}

		/// <summary>
		/// Wraps the operation and the argument expression in a BlockWrapper; on a root the
		/// argument becomes a ConstantTerm and the whole is wrapped in InitWrapper.
		/// </summary>
		public Expression BuildFlow()
		{
			if (!IsRoot())
			{
				return new BlockWrapper(source, ToExpression(argument));
			}

			return new InitWrapper(new BlockWrapper(source, new ConstantTerm(ToExpression(argument))));
		}

		[SpecialName]
		public bool IsRoot()
		{
			return root != null && ReferenceEquals(root, this);
		}

		[SpecialName]
		public bool HasRoot()
		{
			return root != null;
		}

		[SpecialName]
		public Mapper CreateRoot()
		{
			if (root == null)
			{
				DataUnit newArgument = argument.GetInitUnit();
				DataUnit newRecipient = recipient.GetInitUnit();
				DataUnit newResult = result.GetInitUnit();

				if (root == null)
				{

					root = new Mapper();
					root.root = root;
					root.origin = this;

					// The root gets the negation of this mapper's operation together with the init
					// units of its three units.
					root.source = source.Negate();
					root.argument = newArgument;
					root.recipient = newRecipient;
					root.result = newResult;

				}
			}
			return root;
		}

		[SpecialName]
		public Mapper Origin()
		{
			if (origin == null)
			{
				return this;
			}

			return origin;
		}

		private Mapper() { }

		public static Mapper Create(DataUnit unit, Operation operation, Expression input)
		{
			return Create(unit, operation, input, true);
		}

		public static Mapper CreateUnscaled(DataUnit unit, Operation operation, Expression input)
		{
			return Create(unit, operation, input, false);
		}

		private static Mapper Create(DataUnit unit, Operation operation, Expression input, bool synchronous)
		{
			Mapper mapper = new Mapper();
			{
				mapper.root = synchronous ? mapper : null;
				// The mapper's state scope reports this operation as its scope, so the mapper's
				// own units are found through MapperState.
				mapper.source = synchronous ? operation.Negate() : operation;
				MapperState state = new MapperState(unit.GetContext(), mapper);
				mapper.argument = state.Argument();
				mapper.recipient = state.Recipient();
				mapper.result = state.Result();
				mapper.Assign(mapper.argument, synchronous ? Expression.LiftReference(input) : input);
				// Only argument and result get generators here; in this class the recipient gets
				// its value only from Transform.
				mapper.Assign(mapper.result, new DescribedTransact(mapper));
			}
			return mapper;
		}

		private void Assign(DataUnit unit, CodeGenerator generator)
		{
			unit.SetValue(IsRoot() ? new ReferenceComputation(unit.GetInitUnit(), generator) : generator);
		}

		private class MapperState : ScopeBase
		{
			/// <summary>
			/// Numbers mapper scopes "(mapper-1)", "(mapper-2)" and so on, separately from the
			/// other counters.
			/// </summary>
			private static long counter = 1L;
			private Mapper mapper;
			private DataUnit argument;
			private DataUnit recipient;
			private DataUnit result;

			public MapperState(ChangeArgs context, Mapper mapper) : base(context, "(mapper-" + (counter++).ToString() + ")")
			{
				this.mapper = mapper;
			}

			[SpecialName]
			public override Operation Scope()
			{
				return mapper.source;
			}

			[SpecialName]
			public DataUnit Argument()
			{
				// Each of the three units is looked up by name on first request and cached after
				// that.
				if (argument == null)
				{
					argument = Value().Lookup("(arg)");
				}
				return argument;
			}

			[SpecialName]
			public DataUnit Recipient()
			{
				if (recipient == null)
				{
					recipient = Value().Lookup("(recipient)");
				}
				return recipient;
			}

			[SpecialName]
			public DataUnit Result()
			{
				if (result == null)
				{
					result = Value().Lookup("(result)");
				}
				return result;
			}

			protected override void OnHidden(DataUnit unit)
			{
				base.OnHidden(unit);
				// Hiding, text changes and release of any other unit reach only the base handlers.
				if (ReferenceEquals(unit, argument))
				{
					ScheduleTransformation();
				}
			}

			protected override void OnTextChanged(DataUnit unit)
			{
				base.OnTextChanged(unit);
				if (ReferenceEquals(unit, argument))
				{
					ScheduleTransformation();
				}
			}

			protected override void OnReleased(DataUnit unit)
			{
				base.OnReleased(unit);
				if (ReferenceEquals(unit, argument))
				{
					ScheduleTransformation();
				}
			}

			private void ScheduleTransformation()
			{
				// The scope depth is lowered, a runnable that calls Transform is raised through
				// RaiseMoved, and the scope is then marked closed.
				scope.DecrementDepth();
				RaiseMoved(new TransformationTrigger(this));
				scope.MarkClosed();
			}

			private void Transform()
			{
				// Nothing happens unless the argument is flagged. A keyed argument is evaluated by
				// the mapper's operation using the argument's style, and the result becomes the
				// recipient's generator. An unkeyed argument, or a null evaluation, clears the
				// recipient's value.
				if (DataUnit.IsFlagged(argument))
				{
					Expression value = DataUnit.IsKeyed(argument) ? mapper.source.Evaluate(argument.GetStyle(), argument) : null;
					if (value != null)
					{

						mapper.Assign(mapper.recipient, value);
					}
					else
					{
						mapper.recipient.SetValue(null);
					}
				}
			}


			private class TransformationTrigger : IRunnable
			{
				private MapperState state;

				public TransformationTrigger(MapperState state)
				{
					this.state = state;
				}

				public void Run()
				{
					state.Transform();
				}

				public override string ToString()
				{
					return "Transformation";
				}
			}
		}
	}
}
