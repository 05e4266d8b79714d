/*
 * Picks out the IStorageProvider objects from a sequence of arbitrary values.
 */
using System.Collections;

namespace Core
{
	/// <summary>
	/// Selects the components among arbitrary objects.
	/// </summary>
	public class NodeFilter
	{
		public static IStorageProvider AsNode(object value)
		{
			return value as IStorageProvider;
		}

		public static ICollection FilterNodes(IEnumerable values)
		{
			// The list is created only on the first match, so empty input, or input with no match,
			// returns null.
			IList result = null;
			foreach (object value in values)
			{
				IStorageProvider node = value as IStorageProvider;
				if (node != null)
				{
					if (result == null)
					{
						result = new ArrayList();
					}
					result.Add(node);
				}
			}
			return result;
		}
	}
}
