using Domains;
using Formatting;
using Providers;
using Styles;
using Themes;

namespace App.Views
{
	/// <summary>
	/// Supplies the default styles, theme, serializer and formatter of the views.
	/// </summary>
	public class ResourceProvider: ResourceProviderBase
	{
		/// <summary>
		/// Return the default style.
		/// </summary>
		public override DomainStyle GetDefaultStyle()
		{
			// The default and fallback styles return the same standard style.
			return DefaultStyles.Standard;
		}

		/// <summary>
		/// Return the fallback style.
		/// </summary>
		public override DomainStyle GetFallbackStyle()
		{
			return DefaultStyles.Standard;
		}

		/// <summary>
		/// Return the default theme.
		/// </summary>
		public override DomainStyle GetDefaultTheme()
		{
			return ThemeRegistry.GetDefault();
		}

		/// <summary>
		/// Return the serializer.
		/// </summary>
		public override DomainSerializer GetSerializer()
		{
			// The cast assumes this provider is also a DomainView, and that the serializer is its
			// first component and the formatter its second.
			return (DomainSerializer)((DomainView)this).GetComponents()[0];
		}

		/// <summary>
		/// Return the formatter.
		/// </summary>
		public override DomainFormatter GetFormatter()
		{
			return (DomainFormatter)((DomainView)this).GetComponents()[1];
		}
	}
}
