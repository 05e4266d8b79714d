/*
 * ImageSelectionChange has two constructors that differ only in argument order. Passing the value
 * first records it as the undo value, and passing the recorder first records it as the redo value.
 */
namespace Flows
{
    public partial class ImageLayer
    {
        protected partial class ImageSelectionChange
        {
            private int undoValue;
            private int redoValue;

            public ImageSelectionChange(int value, ImageLayer recorder)
            {
                this.recorder = recorder;
                this.undoEnabled = true;
                this.undoValue = value;
            }

            public ImageSelectionChange(ImageLayer recorder, int value)
            {
                this.recorder = recorder;
                this.redoEnabled = true;
                this.redoValue = value;
            }
        }
    }
}
