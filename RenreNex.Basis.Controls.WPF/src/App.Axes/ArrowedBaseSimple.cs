/*
 * Adds nothing to ArrowedBase beyond passing the name to its constructor.
 */
namespace App.Axes {
    public abstract class ArrowedBaseSimple : global::Presentation.ArrowedBase {
        public ArrowedBaseSimple(string name) : base(name) {
        }
    }
}
