using System;

namespace App.Controls
{
    /// <summary>
    /// The settings of the diagram controls; Shared.Default is the one instance they share.
    /// </summary>
    [Serializable]
    public class Settings
    {
    }
}
