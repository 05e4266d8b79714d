/*
 * Walks from the given context up through GetParent, starting with the context itself, and returns
 * the first object that implements IPathProvider, or null if none does.
 */
using ModelGraph;
using CodeDomAdapters;

namespace Model
{
    public class ParentLocator
    {
        public static IPathProvider FindParent (ChangeArgs context)
        {
            for (ChangeArgs contextObj = context; contextObj != null; contextObj = contextObj.GetParent ()) {
                IPathProvider obj1 = contextObj as IPathProvider;
                if (obj1 != null) {
                    return obj1;
                }
            }
            return null;
        }
    }
}
