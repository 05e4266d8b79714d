using App.Selection;

namespace App.Diagrams.Descriptors
{
	/// <summary>
	/// A kind of element of the diagrams: the element kind with its tag, which places the
	/// elements of the kind among the others drawn on the same layer.
	/// </summary>
	public abstract class ElementKind : ElementDescriptorBase
	{
		/// <summary>
		/// The offset of the kind's elements inside their layer's band of z values; kinds that
		/// give none are drawn at the bottom of the band.
		/// </summary>
		public virtual int Tag
		{
			get
			{
				return 0;
			}
		}
	}
}
