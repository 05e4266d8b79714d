/*
 * An accessor whose item is read back cast to a diagram list.
 */
using Accessors;

namespace Collections
{
	public class ConnectionAccessor : AccessorBase
	{
		public DiagramList GetConnection ()
		{
			return (DiagramList)base.GetItem ();
		}
	}
}
