using System;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;

namespace App.Axes
{
	/// <summary>
	/// Describes a reference expression region.
	/// </summary>
	/// <remarks>The classes follows the <b>Adapter</b> design pattern [GoF].</remarks>
	public abstract partial class ReferenceWrapper : Presentation.NodeShape
	{
		private App.Series.SeriesElement ourContainerRectangle;

		#region вложенные классы

		/// <summary>
		/// Describes an extra reference expression element.
		/// </summary>
		protected class ReferenceAdapter : Presentation.NodeShape.NodePointAdorner
		{
			private readonly ReferenceWrapper ourContainer;

			/// <summary>
			/// Initializes a new instance of the <see cref="ReferenceAdapter"/> class.
			/// </summary>
			/// <param name="container">The expression container.</param>
			public ReferenceAdapter(ReferenceWrapper container)
				: base(container)
			{
				this.ourContainer = container;
			}
		}

		#endregion

		#region конструкторы

		/// <summary>
		/// Initializes a new instance of the <see cref="ReferenceWrapper"/> class.
		/// </summary>
		/// <param name="name">The name of form element.</param>
		public ReferenceWrapper(string name)
			: base(name)
		{
		}

		#endregion

		#region свойства

		/// <summary>
		/// Returns the target of the reference.
		/// </summary>
		public App.Series.SeriesElement GetReferenceTarget()
		{
			return ourContainerRectangle;
		}

		#endregion

		#region методы

		/// <summary>
		/// Updates the element.
		/// </summary>
		/// <param name="e">The event data.</param>
		public override void OnUpdate(EventArgs e)
		{
			base.OnUpdate(e);

			// While restoring, the element attaches to its target; any other update detaches it.
			if (IsRestoring())
			{
				AttachTarget(GetReferenceTarget());
			}
			else
			{
				DetachTarget(GetReferenceTarget());
			}
		}

		/// <summary>
		/// Called when a member of the target rectangle has changed.
		/// </summary>
		/// <param name="sender">The rectangle.</param>
		/// <param name="member">The changed member.</param>
		private void OnTargetChanged(
			Captions.RectangleBase sender, global::Abstractions.Options member)
		{
			// The drag is started only once, so repeated target changes during a drag do not begin
			// another one.
			if (!IsDragging)
			{
				BeginDrag();
			}
		}

		#endregion
	}
}
