/*
 * Abstract named model element base that adds no members of its own.
 */
namespace Core
{
	public abstract class ModelBase : ModelElement
	{
		public ModelBase(string name) : base(name)
		{
		}
	}
}
