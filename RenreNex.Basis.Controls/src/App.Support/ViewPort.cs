namespace App.Support
{
	/// <summary>
	/// A view onto a target object, such as the model a page shows.
	/// </summary>
	public class ViewPort
	{
		private object target;

		public ViewPort()
		{
		}

		public ViewPort(object target)
		{
			this.target = target;
		}

		public object GetTarget()
		{
			return target;
		}

		public void SetTarget(object value)
		{
			target = value;
		}
	}
}
