using App.Events;
using ModelElement = App.Events.ModelElement;
using Core;


namespace App.Controls.Base
{
	/// <summary>Represents an item that keeps an active flag.</summary>
	public abstract partial class ActiveFlag : FlagsItem
	{
		#region Constructors

		/// <summary>Initializes a new instance of the <see cref="ActiveFlag" /> class.</summary>
		protected ActiveFlag(ModelElement owner, IStorageProvider provider)
			: base(owner, provider)
		{
		}

		#endregion

		#region Fields

		private bool isActive;

		#endregion

		#region Public properties

		/// <summary>Gets a value indicating whether the item is active.</summary>
		public override bool HasContent()
		{
			return isActive;
		}

		#endregion

		#region Private methods

		private void SetActive(bool value)
		{
			// OnActiveChanged runs only on a real change, so setting the same value twice raises
			// nothing.
			if (isActive != value) {
				isActive = value;
				OnUnloading();
			}
		}

		#endregion
	}
}
