using Flows;
using Model;

namespace Captions
{
    public class TitleCaptionFactory : LabelFactory
    {
        public static readonly TitleCaptionFactory Instance3 = new TitleCaptionFactory();

        protected TitleCaptionFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new TitleCaption();
        }
    }

    public class ValueCaptionFactory : LabelFactory
    {
        public static readonly ValueCaptionFactory Instance5 = new ValueCaptionFactory();

        protected ValueCaptionFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ValueCaption();
        }
    }

    /// <summary>
    /// Despite the name, creates a HintCaption.
    /// </summary>
    public class ShuntFactory : LabelFactory
    {
        public static readonly ShuntFactory Instance8 = new ShuntFactory();

        protected ShuntFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new HintCaption();
        }
    }
}
