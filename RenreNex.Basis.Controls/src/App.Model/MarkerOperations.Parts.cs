using App.Contracts;

namespace App.Model
{
    /// <summary>
    /// The start of a named compound edit, written as an op element.
    /// </summary>
    public partial class AppendTextOperation
    {
        internal static int InitStage;
        internal static string OperationName;
        internal static IOperationReader OperationReader;

        internal readonly string text;
        internal readonly bool append;

        public AppendTextOperation(string text, bool append)
        {
            this.text = text;
            this.append = append;
        }
    }

    public partial class AppendMarker
    {
        internal readonly string text;
        internal readonly bool append;

        public AppendMarker(string text, bool append)
        {
            this.text = text;
            this.append = append;
        }
    }

    /// <summary>
    /// The start of a named compound edit as the undo register receives it; append joins it to
    /// the compound edit before it.
    /// </summary>
    public partial class AppendSource
    {
        internal readonly string text;
        internal readonly bool append;

        public AppendSource(string text, bool append)
        {
            this.text = text;
            this.append = append;
        }
    }

    /// <summary>
    /// The end of a compound edit, written as an op element.
    /// </summary>
    public partial class EndMarkerOperation
    {
        internal static int InitStage;
        internal static string OperationName;
        internal static IOperationReader OperationReader;

        internal readonly bool prepend;

        public EndMarkerOperation(bool prepend)
        {
            this.prepend = prepend;
        }
    }

    /// <summary>
    /// The end of a compound edit as the undo register receives it; prepend joins it to the
    /// compound edit after it.
    /// </summary>
    public partial class EndSource
    {
        internal readonly bool prepend;

        public EndSource(bool prepend)
        {
            this.prepend = prepend;
        }
    }
}
