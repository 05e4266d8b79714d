namespace App.Layout
{
    using Factories;
    using global::Model;

    /// <summary>
    /// It represents a drawing pad factory which is able 
    /// to create diagram curves.
    /// </summary>
    public class CurveFactory : FactoryBase
    {

        // Constructors
        protected CurveFactory()
        {
        }

        // Factory methods

        /// <summary>
        /// It creates a diagram curve.
        /// </summary>
        public override IShape CreateElement()
        {
            return new CurveShape();
        }

        // Properies
        /// <summary>
        /// It stores the drawing pad name.
        /// </summary>
        public override string GetDescription()
        {
            return "Curve";
        }

        public static readonly CurveFactory Instance = new CurveFactory();
    }
}
