using a;

namespace App.Kinds
{
    /// <summary>
    /// Implements the binding node for tests.
    /// </summary>
    public partial class TestBindingNode : NodeKind
    {
        /// <summary>
        /// Initializes a new instance.
        /// </summary>
        public TestBindingNode()
        {
        }

        /// <summary>
        /// The shared instance exists before the first call to GetInstance. The public constructor
        /// can still create separate instances.
        /// </summary>
        static TestBindingNode()
        {
            instance = new TestBindingNode();
        }

        /// <summary>
        /// Requests the information about ports.
        /// </summary>
        public override Port[] GetFeatures()
        {
            // A new array is built on every call, so a caller that changes it affects no other
            // caller. The output client port comes first.
            return
                new Port[]
                {
                    App.Containers.ClientPorts.OutputClientPort,
                    Switching.ServerPorts.InputServerPort
                };
        }

        /// <summary>
        /// Returns the name of the node.
        /// </summary>
        public override string GetName()
        {
            return "TestBindingNode";
        }

        /// <summary>
        /// Returns the full name of the node.
        /// </summary>
        public override string GetFullName()
        {
            // The full name is "Test." followed by the value of GetName.
            return "Test.TestBindingNode";
        }

        /// <summary>
        /// Gets the singleton instance of the node.
        /// </summary>
        public static TestBindingNode GetInstance()
        {
            return instance;
        }
    }
}
