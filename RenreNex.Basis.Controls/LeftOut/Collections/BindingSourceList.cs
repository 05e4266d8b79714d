/*
 * A diagram list that wraps itself in an item adapter and always reports itself ready.
 */
namespace Collections
{
	public partial class BindingSourceList : DiagramList
	{
		public BindingSourceList (string name) : base (name)
		{
			adapter = new ItemAdapter (this);
		}

		public override bool IsReady {
			get {
				return true;
			}
		}
	}
}
