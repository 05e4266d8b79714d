using System;

namespace SfmElements
{
	/// <summary>
	/// The variation an equation takes part in: its name, the expression it varies by, and its
	/// kind. A change of kind is announced to the kind's listeners.
	/// </summary>
	public class EquationVariance
	{
		private readonly string name;
		private readonly string expression;
		private string kind;
		private EventHandler kindChanged;

		/// <summary>
		/// Creates the variance with its name and expression.
		/// </summary>
		public EquationVariance(string name, string expression)
		{
			this.name = name;
			this.expression = expression;
		}

		/// <summary>
		/// Gets the name of the variance.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// Gets the expression the variable varies by.
		/// </summary>
		public string Expression
		{
			get { return expression; }
		}

		/// <summary>
		/// Gets or sets the kind of the variance.
		/// </summary>
		public string Kind
		{
			get { return kind; }
			set
			{
				if (kind != value)
				{
					kind = value;
					if (kindChanged != null)
					{
						kindChanged(this, EventArgs.Empty);
					}
				}
			}
		}

		public void AddKindChanged(EventHandler handler)
		{
			kindChanged += handler;
		}

		public void RemoveKindChanged(EventHandler handler)
		{
			kindChanged -= handler;
		}
	}
}
