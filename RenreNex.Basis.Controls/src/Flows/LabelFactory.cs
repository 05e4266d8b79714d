/*
 * Single shared factory, reached through Instance because the constructor is protected, that
 * creates LabelElement instances described as Label.
 */
namespace Flows
{
	public class LabelFactory : global::Factories.FactoryBase
	{
		protected LabelFactory()
		{
		}

		public override global::Model.IShape CreateElement()
		{
			return new global::Flows.LabelElement();
		}

		public override string GetDescription()
		{
			return "Label";
		}

		public static readonly global::Flows.LabelFactory Instance = new global::Flows.LabelFactory();
	}
}
