namespace App.Controls
{
	public abstract class ValueNode : LinkBase
	{
		public override bool GetValueFlag()
		{
			// Mirrors the active state of the flag.
			return flag.IsActive();
		}
	}
}
