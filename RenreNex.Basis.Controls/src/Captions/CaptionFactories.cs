/*
 * Three singleton label factories, one each for title, value and hint captions; each hands out its
 * shared static instance, and every CreateElement call returns a fresh caption of its own kind.
 */
using Flows;
using Model;

namespace Captions
{
    public class TitleCaptionFactory : LabelFactory
    {
        public static readonly TitleCaptionFactory Instance3 = new TitleCaptionFactory();

        /// <summary>
        /// Protected, so only this class or a subclass can make more factories beyond Instance3.
        /// </summary>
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
        /// <summary>
        /// The field names differ per factory (Instance3, Instance5, Instance8), so callers must
        /// use each one by its exact name.
        /// </summary>
        public static readonly ValueCaptionFactory Instance5 = new ValueCaptionFactory();

        protected ValueCaptionFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ValueCaption();
        }
    }

    public class HintCaptionFactory : LabelFactory
    {
        public static readonly HintCaptionFactory Instance8 = new HintCaptionFactory();

        protected HintCaptionFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new HintCaption();
        }
    }
}
