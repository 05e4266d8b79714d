using System;

namespace CacheMetricExpressions
{
	/// <summary>
	/// A fault of the model that stops its translation.
	/// </summary>
	public class ModelException : Exception
	{
		public ModelException ()
		{
		}

		public ModelException (string message) : base (message)
		{
		}
	}
}
