using Flows;

namespace Captions {

	/// <summary>
	/// Represents a title caption.
	/// </summary>
	public partial class TitleCaption :
		LabelElement {

		/// <summary>
		/// Gets the default text.
		/// </summary>
		protected override string GetDefaultText () {

			// The title caption's default text is CaptionText.
			return CaptionText;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		public TitleCaption () {
		}
	}
}
