/*
 * An abstract observable node that only passes its name to the base.
 */
namespace App.Diagrams.Links
{
	public abstract class InstanceNodeBase : ObservableBase
	{
		public InstanceNodeBase (string name) : base (name)
		{
		}
	}
}
