using Core;

namespace Core
{
	/// <summary>
	/// Encapsulates an event array with its description.
	/// </summary>
	public class TypedNode
	{
		public TypedNode(IStorageProvider node, NamePath descriptor)
		{
			this.node = node;
			this.descriptor = descriptor;
		}

		private IStorageProvider node;
		private NamePath descriptor;

		public IStorageProvider Node()
		{
			return node;
		}

		public NamePath Descriptor()
		{
			return descriptor;
		}
	}
}
