/*
 * An abstract observable node base that only passes its name down.
 */
namespace App.Diagrams.Links
{
	public abstract class ModuleNodeBase : ObservableBase
	{
		public ModuleNodeBase (string name) : base (name)
		{
		}
	}
}
