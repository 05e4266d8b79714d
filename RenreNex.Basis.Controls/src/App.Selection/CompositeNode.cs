/*
 * Builds one child node for each dependency container of the node's element definition, in the
 * same order. Activation and saving run the base node's work before the children's, while loading
 * offers the reader to the children before the base.
 */
using System.Xml;
using App.Diagrams.Bases;

namespace App.Selection
{
	/// <summary>
	/// A diagram node that is built of the child nodes required by its definition.
	/// </summary>
	public abstract class CompositeNode : ConstrainedNode
	{
		private readonly IProjectNode[] children;

		public IProjectNode[] Children
		{
			get
			{
				return children;
			}
		}

		protected CompositeNode(string name) : base(name)
		{
			// When the definition is not an ElementDefinition or has no dependencies, children
			// stays null and every member below skips the children. For three containers, Children
			// gets three nodes at indexes 0 to 2.
			ElementDefinition definition = this.GetDefinition() as ElementDefinition;
			IContainer[] containers = definition == null ? null : definition.Dependencies;
			if (containers != null)
			{
				children = new IProjectNode[containers.Length];
				for (int i = 0; i < containers.Length; i++)
				{
					children[i] = containers[i].GetNode();
				}
			}
		}

		public override void Activate()
		{
			base.Activate();
			if (children != null)
			{
				foreach (IProjectNode child in children)
				{
					child.Reset();
				}
			}
		}

		public override void WriteChildren(XmlWriter writer)
		{
			base.WriteChildren(writer);
			if (children != null)
			{
				foreach (IProjectNode child in children)
				{
					child.Save(writer);
				}
			}
		}

		/// <summary>
		/// The children get the reader first, in order, and the first whose Load returns true ends
		/// the call; the base reads only if no child claims it. Writing, in contrast, saves the
		/// base content before the children.
		/// </summary>
		public override bool ReadChildren(XmlReader reader)
		{
			if (children != null)
			{
				foreach (IProjectNode child in children)
				{
					if (child.Load(reader))
					{
						return true;
					}
				}
			}
			return base.ReadChildren(reader);
		}
	}
}
