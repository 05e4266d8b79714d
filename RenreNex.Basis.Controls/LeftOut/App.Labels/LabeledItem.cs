/*
 * Declares an abstract labeled item whose constructor passes its label unchanged to LabeledBase.
 */
namespace App.Labels
{
	public abstract class LabeledItem : LabeledBase
	{
		public LabeledItem (string label) : base (label)
		{
		}
	}
}
