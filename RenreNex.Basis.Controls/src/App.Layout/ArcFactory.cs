namespace App.Layout
{
    using Factories;
    using global::Model;
    using Arcs;

    /// <summary>
    /// It represents a drawing pad factory which is 
    /// able to create diagram arcs.
    /// </summary>
    public class ArcFactory : FactoryBase
    {

        // Constructors
        protected ArcFactory()
        {
        }

        // Factory methods

        /// <summary>
        /// It creates a diagram arc.
        /// </summary>
        public override IShape CreateElement()
        {
            return new ArcSegment();
        }

        // Properies
        /// <summary>
        /// It stores the drawing pad name.
        /// </summary>
        public override string GetDescription()
        {
            return "Arc";
        }

        public static readonly ArcFactory Instance = new ArcFactory();
    }
}
