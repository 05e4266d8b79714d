using System;

namespace App.Elements
{
	/// <summary>
	/// Adds nothing to ContainerBase and only passes the name through, serving as the common base
	/// type for models.
	/// </summary>
	public abstract class ModelBase : App.Boundaries.ContainerBase
	{
		#region Constructors
		
		/// <summary>
		/// Initializes a new instance of the class by the 
		/// specified name.
		/// </summary>
		/// <param name="name">The name</param>
		public ModelBase(String name) : base(name)
		{
			// no actions
		}
		
		#endregion
	}
}
