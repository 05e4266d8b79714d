/*
 * Abstract factory that gives each element kind a description and a way to create new instances.
 */
namespace Factories
{
	public abstract class FactoryBase : global::Model.IDescribable
	{
		public abstract string GetDescription();

		public abstract global::Model.IShape CreateElement();

		protected FactoryBase()
		{
		}
	}
}
