using System;
using Editing;

namespace Graph
{
    /// <summary>
    /// Creates the edits that add or remove the relation.
    /// </summary>
    [Serializable]
    public partial class RelationOperationFactory : Factory
    {
        /// <summary>
        /// Gets whether the factory is enabled.
        /// </summary>
        public override Boolean IsEnabled
        {
            get
            {
                // The enabled and disabled states come straight from the inner and outer flags
                // passed on to the edit.
                return inner;
            }
        }

        /// <summary>
        /// Gets whether the factory is disabled.
        /// </summary>
        public override Boolean IsDisabled
        {
            get
            {
                return outer;
            }
        }

        /// <summary>
        /// Creates the operation that keeps the relation change.
        /// </summary>
        public override A.EntryTemplate CreateState()
        {
            GraphNode2 source = linker.Source;
            GraphNode2 target = linker.Target;
            // Only node names are stored, so replay depends on nodes with the same names being
            // registered in the context.
            return new RelationOperation(kind, source.Name, target.Name, linker.Direction, inner, outer);
        }

        /// <summary>
        /// Registers both nodes in the context and creates the edit.
        /// </summary>
        public override A.IEdit Build(A.Context context)
        {
            GraphNode2 source = linker.Source;
            GraphNode2 target = linker.Target;
            // Both ends are registered before the edit is created, since the edit resolves them by
            // name and releases both names when disposed.
            context.Register(source.Name, source);
            context.Register(target.Name, target);
            return new NestedRelation(context, kind, source.Name, target.Name, linker.Direction, inner, outer);
        }
    }
}
