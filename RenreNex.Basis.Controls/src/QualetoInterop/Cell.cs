/*
 * Models a closed set of seven alternatives, each holding one Boxed payload: a constant, a
 * parameter, a simulation, dynamics, a block, or a function from one transact or a pair of
 * transacts to an eventive. Each alternative is a nested sealed-by-constructor subclass that
 * passes a fixed number from 0 to 6 to the base constructor, and that number, read through Tag, is
 * what the Is... properties test. The FromBlock, Create and Of overloads choose the subclass by
 * the compile-time type of the argument. The internal view classes wrap one case each and read its
 * payload field on demand.
 */
namespace QualetoInterop
{
    /// <summary>
    /// The debugger shows the text from __DebugDisplay; nq drops the surrounding quotes, so the
    /// formatted text appears as is.
    /// </summary>
    [System.Serializable]
    [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class Cell<T0>
    {
        /// <summary>
        /// Internal, so only code in this assembly can derive; each nested case calls it with its
        /// own fixed number, and that number is the only state the base holds.
        /// </summary>
        internal Cell(int x)
        {
            // Written once here; caseTag is readonly, so a case's number cannot change after
            // construction.
            caseTag = x;
        }
        /// <summary>
        /// Overload resolution picks the case at compile time from the argument's static type, so a
        /// Boxed&lt;T0&gt; always yields ConstantCase with tag 0. No argument is checked, and a
        /// null x produces a case whose payload is null.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<T0> x) => new ConstantCase(x);
        /// <summary>
        /// Each Is... property compares the int Tag of the base type, so it reads the number even
        /// when the object is a case class whose own Tag hides it.
        /// </summary>
        public bool IsValue => Tag == 0;
        /// <summary>
        /// A Boxed&lt;Parameter&lt;T0&gt;&gt; yields ParameterCase, tag 1.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Simulation.Qualeto.Parameter<T0>> x) => new ParameterCase(x);
        public bool IsParameter => Tag == 1;
        /// <summary>
        /// A Boxed&lt;Simulation&lt;T0&gt;&gt; yields SimulationCase, tag 2.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Simulation.Qualeto.Simulation<T0>> x) => new SimulationCase(x);
        public bool IsSimulation => Tag == 2;
        /// <summary>
        /// A Boxed&lt;Dynamics&lt;T0&gt;&gt; yields DynamicsCase, tag 3.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Simulation.Qualeto.Dynamics<T0>> x) => new DynamicsCase(x);
        public bool IsDynamics => Tag == 3;
        /// <summary>
        /// A boxed Block over transacts of string-to-object maps yields BlockCase, tag 4.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> x) => new BlockCase(x);
        public bool IsBlock => Tag == 4;
        /// <summary>
        /// A boxed function from one transact to an eventive yields EventiveCase, tag 5.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventiveCase(x);
        /// <summary>
        /// The property name differs from the case name: IsTransactFunction is true for
        /// EventiveCase, tag 5.
        /// </summary>
        public bool IsTransactFunction => Tag == 5;
        /// <summary>
        /// A boxed function that takes a tuple of two transacts yields EventivePairArgCase, tag 6.
        /// </summary>
        public static Cell<T0> FromBlock(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventivePairArgCase(x);
        /// <summary>
        /// IsTupleTransactFunction is true for EventivePairArgCase, tag 6.
        /// </summary>
        public bool IsTupleTransactFunction => Tag == 6;
        /// <summary>
        /// The callers' other names for the factories: Create and Of choose the case by the
        /// argument's type like FromBlock; each New... names its case.
        /// </summary>
        public static Cell<T0> Create(Boxed<T0> x) => new ConstantCase(x);
        public static Cell<T0> Create(Boxed<Simulation.Qualeto.Parameter<T0>> x) => new ParameterCase(x);
        public static Cell<T0> Create(Boxed<Simulation.Qualeto.Simulation<T0>> x) => new SimulationCase(x);
        public static Cell<T0> Create(Boxed<Simulation.Qualeto.Dynamics<T0>> x) => new DynamicsCase(x);
        public static Cell<T0> Create(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> x) => new BlockCase(x);
        public static Cell<T0> Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventiveCase(x);
        public static Cell<T0> Create(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventivePairArgCase(x);
        /// <summary>
        /// Of maps each argument type to the same case and tag as the FromBlock and Create
        /// overloads with that type.
        /// </summary>
        public static Cell<T0> Of(Boxed<T0> x) => new ConstantCase(x);
        public static Cell<T0> Of(Boxed<Simulation.Qualeto.Parameter<T0>> x) => new ParameterCase(x);
        public static Cell<T0> Of(Boxed<Simulation.Qualeto.Simulation<T0>> x) => new SimulationCase(x);
        public static Cell<T0> Of(Boxed<Simulation.Qualeto.Dynamics<T0>> x) => new DynamicsCase(x);
        public static Cell<T0> Of(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> x) => new BlockCase(x);
        public static Cell<T0> Of(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventiveCase(x);
        public static Cell<T0> Of(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventivePairArgCase(x);
        /// <summary>
        /// NewConstant through NewEventivePair fix the case by name: tags 0, 1, 2, 3, 4, 5 and 6 in
        /// the order listed.
        /// </summary>
        public static Cell<T0> NewConstant(Boxed<T0> x) => new ConstantCase(x);
        public static Cell<T0> NewParameter(Boxed<Simulation.Qualeto.Parameter<T0>> x) => new ParameterCase(x);
        public static Cell<T0> NewSimulation(Boxed<Simulation.Qualeto.Simulation<T0>> x) => new SimulationCase(x);
        public static Cell<T0> NewDynamics(Boxed<Simulation.Qualeto.Dynamics<T0>> x) => new DynamicsCase(x);
        public static Cell<T0> NewBlock(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> x) => new BlockCase(x);
        public static Cell<T0> NewEventive(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventiveCase(x);
        public static Cell<T0> NewEventivePair(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> x) => new EventivePairArgCase(x);
        /// <summary>
        /// A further alias of NewDynamics; it also yields DynamicsCase with tag 3.
        /// </summary>
        public static Cell<T0> FromDynamics(Boxed<Simulation.Qualeto.Dynamics<T0>> x) => new DynamicsCase(x);
        /// <summary>
        /// Returns the stored number. Each case class hides this with its own Tag, so the result
        /// depends on the reference type: for a ConstantCase c, ((Cell&lt;T0&gt;)c).Tag is 0, while
        /// c.Tag returns the Boxed payload.
        /// </summary>
        public int Tag => caseTag;
        /// <summary>
        /// Formats this object with F# printf structured formatting under the "%+0.8A" pattern. It
        /// supplies the debugger text named in the DebuggerDisplay attributes.
        /// </summary>
        internal object __DebugDisplay() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Cell<T0>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Cell<T0>, string>, Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
        /// <summary>
        /// Uses the F# "%+A" structured format, where the + flag includes non-public members in the
        /// output.
        /// </summary>
        public override string ToString() => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Cell<T0>, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Cell<T0>, string>, Microsoft.FSharp.Core.Unit, string, string, Cell<T0>>("%+A")).Invoke(this);

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ConstantCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 0. It is readonly and set only by the constructor, and Item,
            /// Values, xu, Tag and ValueView all return this same reference.
            /// </summary>
            internal readonly Boxed<T0> value;
            public Boxed<T0> Item => value;
            public Boxed<T0> Values => value;
            internal Boxed<T0> xu => value;
            /// <summary>
            /// Passes 0, the number IsValue tests for.
            /// </summary>
            internal ConstantCase(Boxed<T0> x) : base(0)
            {
                value = x;
            }
            /// <summary>
            /// The new modifier hides the base int Tag. Code holding a ConstantCase-typed reference
            /// gets the payload here, not the number 0.
            /// </summary>
            public new Boxed<T0> Tag => value;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class ParameterCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 1, set once by the constructor. Item, Parameters, xv, Tag and
            /// ParameterView all return this same reference.
            /// </summary>
            internal readonly Boxed<Simulation.Qualeto.Parameter<T0>> parameter;
            public Boxed<Simulation.Qualeto.Parameter<T0>> Item => parameter;
            public Boxed<Simulation.Qualeto.Parameter<T0>> Parameters => parameter;
            internal Boxed<Simulation.Qualeto.Parameter<T0>> xv => parameter;
            /// <summary>
            /// Passes 1, the number IsParameter tests for.
            /// </summary>
            internal ParameterCase(Boxed<Simulation.Qualeto.Parameter<T0>> x) : base(1)
            {
                parameter = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the parameter payload when the reference is typed
            /// as ParameterCase.
            /// </summary>
            public new Boxed<Simulation.Qualeto.Parameter<T0>> Tag => parameter;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class SimulationCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 2, set once by the constructor. Item, Simulations, xw, Tag and
            /// SimulationView all return this same reference.
            /// </summary>
            internal readonly Boxed<Simulation.Qualeto.Simulation<T0>> simulation;
            public Boxed<Simulation.Qualeto.Simulation<T0>> Item => simulation;
            public Boxed<Simulation.Qualeto.Simulation<T0>> Simulations => simulation;
            internal Boxed<Simulation.Qualeto.Simulation<T0>> xw => simulation;
            /// <summary>
            /// Passes 2, the number IsSimulation tests for.
            /// </summary>
            internal SimulationCase(Boxed<Simulation.Qualeto.Simulation<T0>> x) : base(2)
            {
                simulation = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the simulation payload when the reference is typed
            /// as SimulationCase.
            /// </summary>
            public new Boxed<Simulation.Qualeto.Simulation<T0>> Tag => simulation;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class DynamicsCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 3, set once by the constructor. Item, DynamicsValues, xx, Tag and
            /// DynamicsView all return this same reference.
            /// </summary>
            internal readonly Boxed<Simulation.Qualeto.Dynamics<T0>> dynamics;
            public Boxed<Simulation.Qualeto.Dynamics<T0>> Item => dynamics;
            public Boxed<Simulation.Qualeto.Dynamics<T0>> DynamicsValues => dynamics;
            internal Boxed<Simulation.Qualeto.Dynamics<T0>> xx => dynamics;
            /// <summary>
            /// Passes 3; NewDynamics, FromDynamics and the Dynamics overloads of FromBlock, Create
            /// and Of all reach this constructor.
            /// </summary>
            internal DynamicsCase(Boxed<Simulation.Qualeto.Dynamics<T0>> x) : base(3)
            {
                dynamics = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the dynamics payload when the reference is typed
            /// as DynamicsCase.
            /// </summary>
            public new Boxed<Simulation.Qualeto.Dynamics<T0>> Tag => dynamics;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class BlockCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 4: a Block whose transacts carry string-keyed F# maps of objects.
            /// It is set once by the constructor.
            /// </summary>
            internal readonly Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> block;
            public Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> Item => block;
            public Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> Blocks => block;
            internal Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> xy => block;
            /// <summary>
            /// Passes 4, the number IsBlock tests for.
            /// </summary>
            internal BlockCase(Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> x) : base(4)
            {
                block = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the block payload when the reference is typed as
            /// BlockCase.
            /// </summary>
            public new Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> Tag => block;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class EventiveCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 5: an F# function value from one transact to an eventive. It is
            /// stored, not invoked.
            /// </summary>
            internal readonly Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> transactFunction;
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> Item => transactFunction;
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> Eventives => transactFunction;
            internal Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> xz => transactFunction;
            /// <summary>
            /// Passes 5, the number IsTransactFunction tests for.
            /// </summary>
            internal EventiveCase(Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> x) : base(5)
            {
                transactFunction = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the function payload when the reference is typed
            /// as EventiveCase.
            /// </summary>
            public new Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> Tag => transactFunction;
        }

        [System.Serializable]
        [System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class EventivePairArgCase : Cell<T0>
        {
            /// <summary>
            /// The payload of tag 6: an F# function whose single argument is a System.Tuple of two
            /// transacts, not a curried two-argument function.
            /// </summary>
            internal readonly Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> tupleTransactFunction;
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> Item => tupleTransactFunction;
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> EventivePairs => tupleTransactFunction;
            internal Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> ya => tupleTransactFunction;
            /// <summary>
            /// Passes 6, the number IsTupleTransactFunction tests for.
            /// </summary>
            internal EventivePairArgCase(Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> x) : base(6)
            {
                tupleTransactFunction = x;
            }
            /// <summary>
            /// Hides the base int Tag, returning the tuple-function payload when the reference is
            /// typed as EventivePairArgCase.
            /// </summary>
            public new Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> Tag => tupleTransactFunction;
        }

        /// <summary>
        /// Holds a reference to a constant case rather than a copy of its payload. Value therefore
        /// reads the case's field at each access.
        /// </summary>
        internal class ValueView
        {
            /// <summary>
            /// Neither readonly nor checked for null, so code in this assembly can replace it, and
            /// a null case makes Value throw NullReferenceException when read.
            /// </summary>
            internal ConstantCase valueCase;
            public ValueView(ConstantCase x)
            {
                valueCase = x;
            }
            /// <summary>
            /// Reads the internal field directly rather than through Item, so it returns the same
            /// reference that the case stores.
            /// </summary>
            public Boxed<T0> Value => valueCase.value;
        }

        /// <summary>
        /// Wraps a parameter case the same way; Parameter reads the case's field at each access.
        /// </summary>
        internal class ParameterView
        {
            internal ParameterCase parameterCase;
            public ParameterView(ParameterCase x)
            {
                parameterCase = x;
            }
            public Boxed<Simulation.Qualeto.Parameter<T0>> Parameter => parameterCase.parameter;
        }

        /// <summary>
        /// Wraps a simulation case; the property below resolves its type through the global
        /// namespace root.
        /// </summary>
        internal class SimulationView
        {
            internal SimulationCase simulationCase;
            public SimulationView(SimulationCase x)
            {
                simulationCase = x;
            }
            /// <summary>
            /// The global:: prefix is required here. Inside this class the property named
            /// Simulation would otherwise capture the name, and Simulation.Qualeto would no longer
            /// resolve to the namespace.
            /// </summary>
            public Boxed<global::Simulation.Qualeto.Simulation<T0>> Simulation => simulationCase.simulation;
        }

        /// <summary>
        /// Wraps a dynamics case; Dynamics reads its field on demand, and a null case throws
        /// NullReferenceException only when read.
        /// </summary>
        internal class DynamicsView
        {
            internal DynamicsCase dynamicsCase;
            public DynamicsView(DynamicsCase x)
            {
                dynamicsCase = x;
            }
            public Boxed<Simulation.Qualeto.Dynamics<T0>> Dynamics => dynamicsCase.dynamics;
        }

        /// <summary>
        /// Wraps a block case; Block returns the case's stored payload reference.
        /// </summary>
        internal class BlockView
        {
            internal BlockCase blockCase;
            public BlockView(BlockCase x)
            {
                blockCase = x;
            }
            public Boxed<Simulation.Qualeto.Blocks.Block<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, T0>> Block => blockCase.block;
        }

        /// <summary>
        /// Wraps the tag 5 case; the view name follows the Is... property, not the case class name.
        /// </summary>
        internal class TransactFunctionView
        {
            internal EventiveCase transactFunctionCase;
            public TransactFunctionView(EventiveCase x)
            {
                transactFunctionCase = x;
            }
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Eventive<T0>>> TransactFunction => transactFunctionCase.transactFunction;
        }

        /// <summary>
        /// Wraps the tag 6 case; TupleTransactFunction returns the stored function without invoking
        /// it.
        /// </summary>
        internal class TupleTransactFunctionView
        {
            internal EventivePairArgCase tupleTransactFunctionCase;
            public TupleTransactFunctionView(EventivePairArgCase x)
            {
                tupleTransactFunctionCase = x;
            }
            public Boxed<Microsoft.FSharp.Core.FSharpFunc<System.Tuple<Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>, Simulation.Qualeto.Blocks.Transact<Microsoft.FSharp.Collections.FSharpMap<string, object>>>, Simulation.Qualeto.Eventive<T0>>> TupleTransactFunction => tupleTransactFunctionCase.tupleTransactFunction;
        }

        /// <summary>
        /// Set only by the base constructor. The seven nested cases give it the values 0 to 6, and
        /// Tag and every Is... property read it.
        /// </summary>
        internal readonly int caseTag;
    }
}
