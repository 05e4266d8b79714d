namespace Flows
{
    /// <summary>
    /// Creates the flow data of a flow node.
    /// </summary>
    public class FlowModelFactory : Factories.FactoryBase
    {
        public static readonly FlowModelFactory Instance = new FlowModelFactory();

        protected FlowModelFactory()
        {
        }

        public override Model.IShape CreateElement()
        {
            return new FlowModel();
        }

        public override string GetDescription()
        {
            return "Flow";
        }
    }
}
