namespace RenreNex.UI.Domains;

using System;

public partial class SubdomainEditor
{
    /// <summary>
    /// Gives the name in the box to the selected entry.
    /// </summary>
    private void CommitName()
    {
        int index = domainTree.SelectedIndex;
        if (index >= 0 && index < registry.Count && registry.GetName(index) != currentName)
        {
            nameEditor.RenameSelected(currentName);
        }
    }

    /// <summary>
    /// Tells when the selected entry's name is empty or is the name of another entry.
    /// </summary>
    private void ValidateName()
    {
        int index = domainTree.SelectedIndex;
        if (index < 0 || index >= registry.Count)
        {
            ClearMessage();
        }
        else if (string.IsNullOrWhiteSpace(registry.GetName(index)))
        {
            messageBlock.Text = emptyNameText;
        }
        else if (registry.IsNameUsed(registry.GetName(index), index))
        {
            messageBlock.Text = usedNameText;
        }
        else
        {
            ClearMessage();
        }
    }

    /// <summary>
    /// Shows the selected entry's name in the box.
    /// </summary>
    private void UpdateName()
    {
        BeginUpdate();
        int index = domainTree.SelectedIndex;
        currentName = index >= 0 && index < registry.Count ? registry.GetName(index) : "";
        nameBox.Text = currentName;
        EndUpdate();
    }

    /// <summary>
    /// Selects the first entry when nothing is selected.
    /// </summary>
    private void UpdateSelection()
    {
        if (domainTree.SelectedIndex < 0 && registry.Count > 0)
        {
            domainTree.SelectedIndex = 0;
        }
    }

    /// <summary>
    /// Shows the entries again and the selected one's name.
    /// </summary>
    private void UpdateList()
    {
        domainTree.Refresh();
        UpdateName();
    }

    /// <summary>
    /// The title names the selected subdomain.
    /// </summary>
    private void UpdateTitle()
    {
        int index = domainTree.SelectedIndex;
        if (index >= 0 && index < registry.Count)
        {
            titleHeader.Text = titleText + " " + registry.GetName(index);
        }
    }

    private partial class SubdomainNameEditor
    {
        /// <summary>
        /// A new entry named after its number, or after the next free number.
        /// </summary>
        private static SubdomainEntry CreateSubdomain(int number, SubdomainRegistry registry)
        {
            string name = basisText + number;
            while (registry.IsNameUsed(name, -1))
            {
                number++;
                name = basisText + number;
            }
            return new SubdomainEntry(name, null);
        }
    }
}
