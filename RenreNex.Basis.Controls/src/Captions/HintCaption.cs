using Flows;

namespace Captions {

	/// <summary>
	/// Represents a hint caption.
	/// </summary>
	public partial class HintCaption :
		LabelElement {

		/// <summary>
		/// Gets the default text.
		/// </summary>
		protected override string GetDefaultText () {

			// The hint caption's default text is CaptionText.
			return CaptionText;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public HintCaption () {
		}
	}
}
