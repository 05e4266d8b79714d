using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace Presentation
{
	/// <summary>
	/// Describes a simple connectable form element.
	/// </summary>
	/// <remarks>The classes follows the <b>Adapter</b> design pattern [GoF].</remarks>
	public abstract class LabelBase : App.Series.SeriesElement
	{
		#region вложенные классы

		/// <summary>
		/// Describes an adapter of a simple form element.
		/// </summary>
		private class StoreAdapter : App.Panels.StoreBase
		{
			private readonly LabelBase ourElement;

			/// <summary>
			/// Initializes a new instance of the <see cref="StoreAdapter"/> class.
			/// </summary>
			/// <param name="element">A form element.</param>
			public StoreAdapter(LabelBase element)
			{
				ourElement = element;
			}
		}

		#endregion

		#region конструкторы

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelBase"/> class.
		/// </summary>
		/// <param name="name">The name of form element.</param>
		public LabelBase(string name)
			: base(name)
		{
		}

		#endregion

		#region методы

		/// <summary>
		/// Returns the adapter of element.
		/// </summary>
		protected override App.Panels.StoreBase GetStore()
		{
			// The store adapter is created lazily on first request, and the same instance is
			// reused on every later call.
			if (this.ourAdapter == null)
			{
				this.ourAdapter = new StoreAdapter(this);
			}

			return this.ourAdapter;
		}

		#endregion
	}
}
