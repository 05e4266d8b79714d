using System.Collections;

namespace Nodes
{
    /// <summary>
    /// The contexts a node is shown in, in the order they were added.
    /// </summary>
    public class ContextCollection : ReadOnlyCollectionBase
    {
        public ContextCollection(ICollection contexts)
        {
            if (contexts != null)
            {
                InnerList.AddRange(contexts);
            }
        }

        public object this[int index]
        {
            get { return InnerList[index]; }
        }
    }
}
