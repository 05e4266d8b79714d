using Core;

namespace Blocks
{
    /// <summary>
    /// Represents a name with its type.
    /// </summary>
    public class TypedDeclaration : Node
    {
        /// <summary>
        /// The name.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The type.
        /// </summary>
        public TypeSymbol Context { get; }

        public TypedDeclaration(SourceSpan span, string name, TypeSymbol context) : base(span)
        {
            Name = name;
            Context = context;
        }

        public override string ToString()
        {
            // A null type prints as "name: " with nothing after it.
            return Name + ": " + Context?.ToString();
        }
    }
}
