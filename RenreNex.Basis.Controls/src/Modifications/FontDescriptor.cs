namespace Modifications
{
	/// <summary>
	/// A font by its name and size in points.
	/// </summary>
	public sealed class FontDescriptor
	{
		private readonly string name;
		private readonly float size;

		public FontDescriptor(string name, float size)
		{
			this.name = name;
			this.size = size;
		}

		public string Name
		{
			get { return name; }
		}

		public float Size
		{
			get { return size; }
		}
	}

	/// <summary>
	/// A reference to an element of the model by its name.
	/// </summary>
	public sealed class ModelReference
	{
		private readonly string name;

		public ModelReference(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get { return name; }
		}
	}
}
