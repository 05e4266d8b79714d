using Core;

namespace App
{
    /// <summary>
    /// A reference parameter: the element a model reference binds one of its parameters to.
    /// </summary>
    public sealed class ParameterReference
    {
        private readonly IStorageProvider target;

        public ParameterReference(IStorageProvider target)
        {
            this.target = target;
        }

        /// <summary>
        /// The referenced element.
        /// </summary>
        public IStorageProvider Target
        {
            get { return target; }
        }

        /// <summary>
        /// The reference as it stands for its owner: a reference without a target, or one that
        /// points back at the owner itself, binds nothing and reduces to null.
        /// </summary>
        public static ParameterReference Reduce(IStorageProvider owner, ParameterReference parameter)
        {
            if (parameter == null || parameter.target == null || object.ReferenceEquals(parameter.target, owner))
            {
                return null;
            }
            return parameter;
        }

        /// <summary>
        /// A copy of the reference taken from the given owner, for another list.
        /// </summary>
        public static ParameterReference Copy(IStorageProvider owner, ParameterReference parameter)
        {
            ParameterReference reduced = Reduce(owner, parameter);
            return reduced == null ? null : new ParameterReference(reduced.target);
        }
    }
}
