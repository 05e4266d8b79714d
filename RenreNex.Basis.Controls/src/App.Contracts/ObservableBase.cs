using System;

namespace App.Contracts
{
    /// <summary>
    /// The builder that ObservableSource computations are written with; its steps are in
    /// XmlParsing.AsyncHelpers.
    /// </summary>
    [Serializable]
    public class ObservableBase
    {
    }
}
