/*
 * Shared factory, reached through Instance because its constructor is protected, that builds
 * ShapeElement instances described as Shape.
 */
namespace Flows
{
	public class ShapeFactory : global::Factories.FactoryBase
	{
		protected ShapeFactory()
		{
		}

		public override global::Model.IShape CreateElement()
		{
			return new global::Flows.ShapeElement();
		}

		public override string GetDescription()
		{
			return "Shape";
		}

		public static readonly global::Flows.ShapeFactory Instance = new global::Flows.ShapeFactory();
	}
}
