/*
 * Shared factory exposed through Instance, with a protected constructor, that creates
 * PolarityElement instances described as Polarity.
 */
namespace Flows
{
	public class PolarityFactory : global::Factories.FactoryBase
	{
		protected PolarityFactory()
		{
		}

		public override global::Model.IShape CreateElement()
		{
			return new global::Flows.PolarityElement();
		}

		public override string GetDescription()
		{
			return "Polarity";
		}

		public static readonly global::Flows.PolarityFactory Instance = new global::Flows.PolarityFactory();
	}
}
