/*
 * SequenceComputation holds an ordered list of expressions. It turns the list into a computation
 * block whose result unit becomes an input of the unit being processed, and Combine flattens
 * nested sequences into one list. GuardedComputation, in the App.Functions namespace, looks for
 * its key or name among the children of the resolved scope. Only when the child exists does it
 * defer to BlockReference.
 */
using System;
using System.Collections.Generic;
using System.Text;

using ModelGraph;
using Model;
using CodeDomAdapters;
using Expressions;
using ModelExpressions;
using App.Expressions;
using App.Facility;

namespace App.Streams
{
    public class SequenceComputation : ComputationFunction
    {
        public SequenceComputation(params Expression[] items)
        {
            this.items = items;
        }

        Expression[] items;

        public override Expression Derivative(DataUnit unit)
        {
            ComputationBlock block = ComputationBlock.Create(unit, this.items);
            unit.GetInputs().Add(block.Result());
            return new MapReference(block.Result());
        }

        public override Expression Gradient(DataUnit unit)
        {
            // Gradient differs from Derivative only in building the block with CreateUnscaled
            // instead of Create.
            ComputationBlock block = ComputationBlock.CreateUnscaled(unit, this.items);
            unit.GetInputs().Add(block.Result());
            return new MapReference(block.Result());
        }

        public override String ToString()
        {
            StringBuilder sb = new StringBuilder();

            // Items are joined with :+: between them, so a, b and c print as a :+: b :+: c and an
            // empty array prints as empty text. A null item throws, since its ToString is called
            // directly.
            for (int i = 0; i < this.items.Length; i++)
            {
                if (i > 0)
                {
                    sb.Append(" :+: ").Append(this.items[i].ToString());
                }
                else
                {
                    sb.Append(this.items[i].ToString());
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Flattens one level only: the items of any argument that is itself a SequenceComputation
        /// are copied in its place, so Combine(seq(a, b), c) yields a sequence of a, b and c. Other
        /// expressions are kept in the order given.
        /// </summary>
        public static SequenceComputation Combine(params Expression[] items)
        {
            List<Expression> result = new List<Expression>();

            foreach (Expression item in items)
            {
                SequenceComputation sequence = item as SequenceComputation;

                if (sequence != null)
                {
                    result.AddRange(sequence.items);
                }
                else
                {
                    result.Add(item);
                }
            }

            return new SequenceComputation(result.ToArray());
        }
    }
}

namespace App.Functions
{
    public class GuardedComputation : BlockReference
    {
        public GuardedComputation(UnitKey key) :
            base(key)
        {
        }

        public GuardedComputation(String name) :
            base(name)
        {
        }

        public override Expression Derivative(DataUnit unit)
        {
            ChangeArgs scope = this.ResolveScope(unit.GetContext());

            // The key is checked when present; otherwise the lookup falls back to the name.
            if (key != null ? scope.Children().Contains(key) : scope.Children().ContainsName(name))
            {
                return base.Derivative(unit);
            }

            // When the scope has no such child, Derivative wraps this term in an InitWrapper,
            // while Gradient returns the term unchanged.
            return new InitWrapper(this);
        }

        public override Expression Gradient(DataUnit unit)
        {
            ChangeArgs scope = this.ResolveScope(unit.GetContext());

            if (key != null ? scope.Children().Contains(key) : scope.Children().ContainsName(name))
            {
                return base.Gradient(unit);
            }

            return this;
        }
    }
}
