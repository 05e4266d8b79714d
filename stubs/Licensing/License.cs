// Stands in for the licence of the program's maker, which cannot be had from here: it makes no key
// and never reports a valid licence.
namespace RenreNex.UI.Licensing
{
	/// <summary>
	/// The licence of the program as the about text shows it. No licence is ever valid here: the
	/// about text shows "---" in place of the licensee.
	/// </summary>
	public sealed class License
	{
		private readonly string licensedTo;

		public License(string licensedTo)
		{
			this.licensedTo = licensedTo;
		}

		/// <summary>
		/// Gets whether the licence is valid; always false.
		/// </summary>
		public bool IsLicenseValid
		{
			get { return false; }
		}

		/// <summary>
		/// Gets the name the licence was issued to.
		/// </summary>
		public string LicensedTo
		{
			get { return licensedTo; }
		}
	}
}
