using a;

namespace Conditions
{
    /// <summary>
    /// The condition that is always true.
    /// </summary>
    public partial class ConstantCondition : SizedItem
    {
        /// <summary>
        /// Gets a value indicating whether the condition is always true.
        /// </summary>
        public override bool IsAlwaysTrue()
        {
            // Because this is always true, a ComponentBase targeting this condition treats itself
            // as having no condition.
            return true;
        }

        /// <summary>
        /// Gets the condition expression.
        /// </summary>
        public override ConditionExpression GetExpression()
        {
            return this.expression;
        }
    }
}
