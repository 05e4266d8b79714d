/*
 * Shows a LargeMessageControl filled with license text and an agreement caption from this class's
 * resources; the static constructor loads both strings before the parameterless constructor passes
 * them to the base.
 */
namespace RenreNex.UI.Utils;

using System.Windows.Controls;
using System.Resources;

/// <summary>
/// Represents a large message control that shows a license agreement.
/// </summary>
public class WebLicenseAgreement: LargeMessageControl
{
    private static readonly string licenseText;
    private static readonly string agreementText;

    static WebLicenseAgreement()
    {
        var assembly = typeof(WebLicenseAgreement).Assembly;
        var manager = new ResourceManager(typeof(WebLicenseAgreement).FullName, assembly);

        licenseText = manager.GetString("licenseText");
        agreementText = manager.GetString("agreementText");
    }

    public WebLicenseAgreement()
        : base(licenseText, agreementText)
    {
    }
}
