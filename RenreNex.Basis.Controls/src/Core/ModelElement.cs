namespace Core
{
	/// <summary>
	/// An element of the model, known by its name.
	/// </summary>
	public abstract class ModelElement
	{
		private readonly string name;

		protected ModelElement(string name)
		{
			this.name = name;
		}

		public string Name
		{
			get
			{
				return name;
			}
		}
	}
}
