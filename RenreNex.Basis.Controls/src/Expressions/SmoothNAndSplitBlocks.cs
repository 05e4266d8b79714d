/*
 * Defines two block-computation terms whose Gradient wires several named nodes together.
 * SmoothNBlock builds a timer node plus a result node and a list node named after it. It fills
 * their slots with the input, the delay, a synchronization unit and an entity unit that all share
 * one SmoothOption, and returns a reference to the timer's value slot. SplitBlock builds a
 * transact scope with a result node beneath it and links their slots through one SplitBlockOption.
 */
using System.CodeDom;
using System.Diagnostics;

using ModelGraph;
using CodeDomAdapters;
using App.Expressions;
using App.Facility;
using ComputeNodes;
using Models;

namespace Expressions {
    //  
    // smoothN
    //

    public partial class SmoothNBlock : ComputationFunction {
		private global::CodeDomAdapters.Expression Input;
		private global::CodeDomAdapters.Expression DelayTime;
		private int Order;
		private global::CodeDomAdapters.Expression InitialValue;
        /// <summary>
        /// Per-class sequence starting at 1; each Gradient call uses the current value in the timer
        /// node's name.
        /// </summary>
        private static long counter;
        public SmoothNBlock (Expression m, Expression m1, int i, Expression m2) {
            // Order must be positive; Trace.Assert reports 0 or a negative value.
            Trace.Assert (i > 0, "order > 0");
            Input = m;
            DelayTime = m1;
            Order = i;
            InitialValue = m2;
        }

        public override Expression Derivative (DataUnit p) {
            // Ignores the input, delay and order: the derivative is that of the initial value.
            return InitialValue .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            var i = p.GetContext ();
            var id = counter++;
            ChangeNotice c3 = new TimerNode (i, "(smoothN-" + id + ")");
            // Both helper nodes take their names from the timer's segment name, so they stay tied
            // to this numbered timer node.
            var c1 = new ResultNode (p.GetContext (), c3 .SegmentName () + ".(delay)");
            ChangeNotice c2 = new ListNode (p.GetContext (), c3 .SegmentName () + ".(singular)");

            var c = c1 .Value () .Lookup ("(input)");
            var d = c1 .Value () .Lookup ("(value)");
            var e = c2 .Value () .Lookup ("(synch)");
            var f = c3 .Value () .Lookup ("(entity)");
            var g = c3 .Value () .Lookup ("(value)");
            g .GetInitUnit ();
            p.GetInputs () .Add (g);
            // The option must exist before the two units below, because both are built around it.
            // It receives every slot plus Order and InitialValue.
            var h = new SmoothOption (g, c, d, e, f, Order, InitialValue);
            var j = new SmoothOption.SmoothSynchronizationUnit (h, Input, DelayTime);
            var k = new SmoothOption.SmoothEntityUnit (h);
            // Slots are filled only after all helper objects exist. The delay node's input and
            // delay slots get the raw expressions, and the synch and entity slots get the units.
            c .SetValue (Input);
            d .SetValue (DelayTime);
            e .SetValue (j);
            f .SetValue (k);
            // The value slot is given category Status.Value4 before it receives the option.
            g .SetCategory (Status.Value4);
            g .SetValue (h);
            return new MapReference (g);
        }

        public override string ToString() {
            return "smoothN" + " (" + Input + ", " + DelayTime + ", " + Order + ", " + InitialValue + ")";
        }

        static SmoothNBlock () {
            counter = 1L;
        }
    }

    //
    // split
    //

    public partial class SplitBlock : ComputationFunction {
		private global::CodeDomAdapters.Expression Left;
		private global::CodeDomAdapters.Expression Right;
        private static long counter;
        public SplitBlock (Expression l, Expression r) {
            Left = l;
            Right = r;
        }

        public override Expression Derivative (DataUnit p) {
            return new IdentityBlock () .Derivative (p);
        }

        public override Expression Gradient (DataUnit p) {
            var i = p.GetContext ();
            var id = counter++;
            var c1 = new TransactScope (i, "(split-block-" + id + ")");
            // This result node is created under the split scope c1 instead of under the context,
            // and its name is derived from the numbered split scope.
            ChangeNotice b = new ResultNode (c1, "(split-block-" + id + ").(delay)");
            var c = c1 .Value () .Lookup ("(value)");
            var d = b .Value () .Lookup ("(block)");
            var e = c1 .Value () .Lookup ("(entity)");

            // Only the scope's "(value)" slot becomes an input of p; the block and entity slots
            // are reached through the option built next.
            p.GetInputs () .Add (c);
            var f = new SplitBlockOption (c, Left, d, e);
            var g = new SplitBlockOption.SplitBlockEntityUnit (f);
            // Right is wrapped in a BlockInvoker in the result node's block slot, while Left goes
            // into the option itself.
            d .SetValue (new BlockInvoker (Right));
            e .SetValue (g);
            c .SetValue (f);
            return new MapReference (c);
        }

        public override string ToString() {
            return "Block.split" + "(" + Left + ", " + Right + ")";
        }

        static SplitBlock () {
            counter = 1L;
        }
    }
}
