using System;

namespace Collections
{
	/// <summary>
	/// The arguments of a change of the model that an element or a project belongs to.
	/// </summary>
	public class ModelChangedArgs : EventArgs
	{
		private readonly object model;

		public ModelChangedArgs(object model)
		{
			this.model = model;
		}

		public object GetModel()
		{
			return model;
		}
	}
}
