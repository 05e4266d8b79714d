namespace App.Controls
{
	public abstract class ValueNode : LinkBase
	{
		public override bool IsLoaded()
		{
			// Mirrors the active state of the flag.
			return flag.IsActive();
		}
	}
}
