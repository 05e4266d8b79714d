/*
 * Edge shape base that builds a resizable bounds view reporting the fixed kind 19.
 */
namespace App.Axes {
    public abstract class ConnectionBase : global::Presentation.EdgeShape {
        public ConnectionBase(string name) : base(name) {
        }

        protected override LayoutHelper CreateView() {
            return new ConnectionBase.ConnectionState(this);
        }

        /// <summary>
        /// Turns off parallel links for each connection derived from this class.
        /// </summary>
        protected override bool SupportsParallelLinks() {
            return false;
        }

        protected class ConnectionState : global::Presentation.ResizableNode.ResizableNodeBounds {
            private static readonly int kind = 19;
            private readonly ConnectionBase owner;

            public ConnectionState(ConnectionBase owner) : base(owner) {
                this.owner = owner;
            }

            public override int GetKind() {
                return kind;
            }
        }
    }
}
