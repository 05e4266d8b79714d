using System.Windows;
using System.Windows.Controls;
using Model;
using RenreNex.UI.Projects;

namespace RenreNex.UI.Domains
{
    public partial class SubdomainMenuItem
    {
        /// <summary>
        /// The runtime of the project whose subdomains the menu offers.
        /// </summary>
        private ProjectRuntime modelView;

        /// <summary>
        /// The entire model, chosen while no subdomain is.
        /// </summary>
        private static MenuItem CreateItemForObject(ProjectRuntime runtime)
        {
            MenuItem anItem = new MenuItem();
            anItem.Header = entireModelText;
            anItem.IsCheckable = true;
            anItem.IsChecked = runtime.CurrentSubdomain == null;
            anItem.Click += delegate(object sender, RoutedEventArgs e)
            {
                runtime.CurrentSubdomain = null;
            };
            return anItem;
        }

        /// <summary>
        /// A subdomain of the model, which a click chooses as the part simulated.
        /// </summary>
        private static MenuItem CreateSubdomainItem(ProjectRuntime runtime, Subdomain subdomain)
        {
            MenuItem anItem = new MenuItem();
            anItem.Header = subdomain.GetName();
            anItem.IsCheckable = true;
            anItem.IsChecked = runtime.CurrentSubdomain == subdomain;
            anItem.Click += delegate(object sender, RoutedEventArgs e)
            {
                runtime.CurrentSubdomain = subdomain;
            };
            return anItem;
        }
    }
}
