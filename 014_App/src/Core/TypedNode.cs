using Core;

namespace Core
{
	/// <summary>
	/// Encapsulates an event array with its description.
	/// </summary>
	public class TypedNode
	{
		public TypedNode(IStorageProvider node, t descriptor)
		{
			this.node = node;
			this.descriptor = descriptor;
		}

		private IStorageProvider node;
		private t descriptor;

		public IStorageProvider Node()
		{
			return node;
		}

		public t Descriptor()
		{
			return descriptor;
		}
	}
}
