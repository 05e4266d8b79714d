/*
 * Stores a one-operand expression node, with its Core.Toggle kind and operand set once by the
 * constructor, and prints it in prefix form.
 */
using System;
using Core;

#nullable disable

namespace Blocks
{
    public class UnaryExpression : Core.Node {
        private Core.Toggle kind;
        private Core.Node operand;
        public Core.Toggle Kind()
        {
            return this.kind;
        }
        public Core.Node Operand()
        {
            return this.operand;
        }
        public UnaryExpression(Core.SourceSpan span, Core.Toggle kind, Core.Node operand) : base(span)
        {
            this.kind = kind;
            this.operand = operand;
        }
        public override string ToString()
        {
            // Off prints as (- x) and OffAlt as (not x), so an operand that prints 5 gives (- 5);
            // any other Toggle value throws.
            switch (kind) {
                case Core.Toggle.Off:
                    return "(- " + Convert.ToString(operand) + ")";
                case Core.Toggle.OffAlt:
                    return "(not " + Convert.ToString(operand) + ")";
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
