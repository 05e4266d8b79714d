namespace Diagrams.Parameters
{
	/// <summary>
	/// The range of a diagram element: its start and length across, its position and value down.
	/// The minimum is the end across (start plus length), the maximum the end down (position plus
	/// value).
	/// </summary>
	public class Bounds
	{
		private double start;
		private double length;
		private double position;
		private double value;

		public double GetStart()
		{
			return start;
		}

		public void SetStart(double value)
		{
			start = value;
		}

		public double GetLength()
		{
			return length;
		}

		public void SetLength(double value)
		{
			length = value;
		}

		public double GetPosition()
		{
			return position;
		}

		public void SetPosition(double value)
		{
			position = value;
		}

		public double GetValue()
		{
			return value;
		}

		public void SetValue(double value)
		{
			this.value = value;
		}

		public double GetMinimum()
		{
			return start + length;
		}

		public double GetMaximum()
		{
			return position + value;
		}
	}
}
