namespace Flows
{
    public partial class GroupedBinder
    {
        protected partial class ItemBinding
        {
            /// <summary>
            /// Writes the title of the label.
            /// </summary>
            protected static void WriteItem(LabelElement label, object value)
            {
                label.SetTitle((string)value);
            }
        }

        protected partial class ValueBinding
        {
            /// <summary>
            /// Writes the text of the label.
            /// </summary>
            protected static void WriteValue(LabelElement label, object value)
            {
                label.SetText((string)value);
            }
        }
    }
}
