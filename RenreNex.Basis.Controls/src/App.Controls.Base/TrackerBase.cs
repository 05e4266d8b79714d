using App.Events;
using ModelElement = App.Events.ModelElement;
using App.Rules;
using Core;


namespace App.Controls.Base
{
	/// <summary>Represents a base tracker node view.</summary>
	public abstract class TrackerBase : BaseNodeView
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="TrackerBase" /> class.</summary>
		protected TrackerBase(ModelElement owner, IStorageProvider provider)
			: base(owner, provider)
		{
		}

		#endregion
	}
}
