using App.Layout;
using App.Series;

namespace App.Axes
{
	public abstract partial class ReferenceWrapper
	{
		/// <summary>
		/// Creates a reference with no name.
		/// </summary>
		protected ReferenceWrapper()
			: this(null)
		{
		}

		/// <summary>
		/// Points the reference at the target; the reference attaches to it when it is restored.
		/// </summary>
		public void SetReferenceTarget(SeriesElement value)
		{
			if (ourContainerRectangle != value)
			{
				DetachTarget(ourContainerRectangle);
				ourContainerRectangle = value;
			}
		}

		/// <summary>
		/// Gets the curve the reference is drawn along.
		/// </summary>
		public virtual CurveShape Curve
		{
			get { return GetCurve(); }
		}

		/// <summary>
		/// Gets whether the reference is flagged; a reference is flagged while it points at a
		/// target.
		/// </summary>
		protected virtual bool IsFlagged
		{
			get { return ourContainerRectangle != null; }
		}

		/// <summary>
		/// Attaches the reference to its target; no target attaches it to none.
		/// </summary>
		protected void AttachTarget(SeriesElement target)
		{
			if (target != null)
			{
				target.Attach(this);
			}
		}

		/// <summary>
		/// Detaches the reference from its target.
		/// </summary>
		protected void DetachTarget(SeriesElement target)
		{
			if (target != null)
			{
				target.Detach(this);
			}
		}

		/// <summary>
		/// Lets go of the target: the reference points at nothing from then on.
		/// </summary>
		protected void ReleaseReference()
		{
			SetReferenceTarget(null);
		}
	}
}
