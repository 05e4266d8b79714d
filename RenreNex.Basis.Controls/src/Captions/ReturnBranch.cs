/*
 * ReturnBranch is an ImageItem with no changes of its own. ReturnBranchFactory, reached through
 * its static Instance10, builds a new one on each CreateElement call.
 */
using App.Layout;
using Model;

namespace Captions
{
    public class ReturnBranch : ImageItem
    {
        public ReturnBranch()
        {
        }
    }

    public class ReturnBranchFactory : ImageItemFactory
    {
        public static readonly ReturnBranchFactory Instance10 = new ReturnBranchFactory();

        protected ReturnBranchFactory()
        {
        }

        public override IShape CreateElement()
        {
            return new ReturnBranch();
        }
    }
}
