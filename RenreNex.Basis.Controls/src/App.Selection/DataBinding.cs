/*
 * Holds a DataSource item that derived bindings can read but, being readonly, only a constructor
 * can set.
 */
namespace App.Selection
{
	public class DataBinding
	{
		protected readonly DataItem DataSource;
	}
}
