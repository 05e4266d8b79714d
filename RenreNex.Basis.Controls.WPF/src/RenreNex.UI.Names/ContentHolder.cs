using System.Windows.Controls;

namespace RenreNex.UI.Names
{
	/// <summary>
	/// A holder of content shown in its view.
	/// </summary>
	public class ContentHolder
	{
		private readonly ContentControl view = new ContentControl();

		/// <summary>
		/// Gets the view that shows the content.
		/// </summary>
		public ContentControl View
		{
			get { return view; }
		}

		/// <summary>
		/// Gets or sets the content shown.
		/// </summary>
		public object Content
		{
			get { return view.Content; }
			set { view.Content = value; }
		}
	}
}
