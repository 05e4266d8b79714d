/*
 * Port shape that reports itself as a terminal through IsTerminal.
 */
namespace App.Axes {
    public abstract class TerminalBase : PortShape {
        public TerminalBase(string name) : base(name) {
        }

        public override bool IsTerminal() {
            return true;
        }
    }
}
