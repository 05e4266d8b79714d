using System;
using Microsoft.FSharp.Core;

namespace App.Contracts
{
    /// <summary>
    /// The identity of one change: the id that the nodes it links take as their shared path.
    /// </summary>
    [Serializable]
    public sealed class ChangeMode
    {
        public ChangeMode(FSharpOption<string> id)
        {
            this.Id = id;
        }

        public FSharpOption<string> Id { get; }
    }
}
