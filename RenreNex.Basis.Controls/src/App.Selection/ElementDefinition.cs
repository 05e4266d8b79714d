namespace App.Selection
{
	/// <summary>
	/// The definition of a kind of model element: its full name, its display name and the layer
	/// definitions it depends on, in the order of the children of its nodes.
	/// </summary>
	public abstract class ElementDefinition : ElementDescriptorBase
	{
		public abstract string FullName { get; }

		public abstract string DisplayName { get; }

		public abstract IContainer[] Dependencies { get; }

		public override string GetTypeName()
		{
			return FullName;
		}

		public override string GetDisplayName()
		{
			return DisplayName;
		}

		public override IContainer[] GetDefinitions()
		{
			return Dependencies;
		}
	}
}
