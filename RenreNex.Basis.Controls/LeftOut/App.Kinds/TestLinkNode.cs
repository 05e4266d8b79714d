using a;

namespace App.Kinds
{
    /// <summary>
    /// Implements the link node for tests.
    /// </summary>
    public partial class TestLinkNode : NodeKind
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TestLinkNode()
        {
        }

        /// <summary>
        /// The shared instance exists before the first call to GetInstance. The public constructor
        /// can still create separate instances.
        /// </summary>
        static TestLinkNode()
        {
            instance = new TestLinkNode();
        }

        /// <summary>
        /// Requests the information about ports.
        /// </summary>
        public override Port[] GetFeatures()
        {
            // A new array is built on every call, so a caller that changes it affects no other
            // caller. It holds only the left port.
            return
                new Port[]
                {
                    Switching.BinaryLinkPorts.LeftPort
                };
        }

        /// <summary>
        /// Returns the name of the node.
        /// </summary>
        public override string GetName()
        {
            return "TestLinkNode";
        }

        /// <summary>
        /// Returns the full name of the node.
        /// </summary>
        public override string GetFullName()
        {
            // The full name is "Test." followed by the value of GetName.
            return "Test.TestLinkNode";
        }

        /// <summary>
        /// Gets the singleton instance of the node.
        /// </summary>
        public static TestLinkNode GetInstance()
        {
            return instance;
        }
    }
}
