using Flows;

namespace Captions {

	/// <summary>
	/// Represents a value caption.
	/// </summary>
	public partial class ValueCaption :
		LabelElement {

		/// <summary>
		/// Gets the default text.
		/// </summary>
		protected override string GetDefaultText () {

			// The value caption's default text is CaptionText.
			return CaptionText;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public ValueCaption () {
		}
	}
}
