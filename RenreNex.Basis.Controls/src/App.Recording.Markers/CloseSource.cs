using System;
using App.Bases;
using App.Contracts;
using App.Recording.Records;

namespace App.Recording.Markers
{
    /// <summary>
    /// Closes every compound edit still open: no operation is written for it, and the record it
    /// leaves marks where the open edits end.
    /// </summary>
    [Serializable]
    public class CloseSource : OperationSourceBase
    {
        public override bool IsReady
        {
            get { return true; }
        }

        public override bool IsComplete
        {
            get { return true; }
        }

        public override IOperationWriter Create()
        {
            return new App.Model.EndMarkerOperation(false);
        }

        public override IPatchStep CreateFor(IDocumentNode d)
        {
            return new App.Model.EndMarker(false);
        }

        public override string ToString()
        {
            return "Close";
        }
    }
}
