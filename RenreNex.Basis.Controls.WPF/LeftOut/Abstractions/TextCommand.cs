/*
 * Records one change of an expression's text as an undoable step. A record built with the text
 * first holds a first value, which Attach writes. A record built with the expression first holds a
 * second value, which Detach writes. CopyFrom moves another record's second value into this one,
 * so a single record can carry both texts.
 */
using System;
using App.Layout;
using App.Overlays;
using Factories;

namespace Abstractions
{
    public partial class TextCommand : UndoableCommand
    {
        private bool hasFirstValue;
        private bool hasSecondValue;
        private string firstValue;
        private string secondValue;

        /// <summary>
        /// Sets only the first value; hasSecondValue stays false, so Detach on this record changes
        /// nothing.
        /// </summary>
        public TextCommand(string value, ExpressionBase expression)
        {
            this.expression = expression;
            hasFirstValue = true;
            firstValue = value;
        }

        public TextCommand(ExpressionBase expression, string value)
        {
            this.expression = expression;
            hasSecondValue = true;
            secondValue = value;
        }

        public override void Attach()
        {
            base.Attach();
            if (hasFirstValue)
            {
                expression.BeginUpdate();
                expression.SetExpression(firstValue);
                expression.EndUpdate();
            }
        }

        public override void Detach()
        {
            base.Detach();
            if (hasSecondValue)
            {
                expression.BeginUpdate();
                expression.SetExpression(secondValue);
                expression.EndUpdate();
            }
        }

        public override void CopyFrom(ChangeRecord record)
        {
            // The direct cast throws InvalidCastException for any other record type; this record
            // keeps its own first value.
            TextCommand other = (TextCommand)record;
            hasSecondValue = other.hasSecondValue;
            secondValue = other.secondValue;
        }

        public override bool HasSameValue()
        {
            return object.Equals(firstValue, secondValue);
        }
    }
}
