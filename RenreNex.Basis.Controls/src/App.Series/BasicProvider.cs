/*
 * LabelFactory whose CreateElement returns a new CaptionLabel on each call; with a protected
 * constructor, Instance18 is the shared instance.
 */
using Flows;
using Model;

namespace App.Series
{
    public class BasicProvider : LabelFactory
    {
        protected BasicProvider()
        { }
        public override IShape CreateElement()
        {
            return new CaptionLabel();
        }
        public static readonly BasicProvider Instance18 = new BasicProvider();
    }
}
