/*
 * Concrete accumulator whose curve is element 0 of its element list, cast to CurveShape.
 */
namespace App.Overlays {
    public class Accumulator : global::App.Axes.AccumulatorBase {
        public Accumulator(string name) : base(name) {
        }

        public override global::App.Layout.CurveShape GetCurve() {
            return (global::App.Layout.CurveShape)this.GetElements()[0];
        }
    }
}
