using System;

namespace SfmElements
{
	/// <summary>
	/// The equation of a variable of the model: its name, the expression that defines it,
	/// whether it gives the initial value, and its variance (the kind of variation it takes part
	/// in). Every change is announced to the listeners of that part; the element that holds the
	/// equation is its owner. Its evaluation announces when it started, stopped or failed.
	/// </summary>
	public class Equation
	{
		private string name;
		private string expression;
		private bool init;
		private EquationVariance variance;
		private object owner;
		private EventHandler nameChanged;
		private EventHandler expressionChanged;
		private EventHandler initChanged;
		private EventHandler varianceChanging;
		private EventHandler varianceChanged;
		private EventHandler started;
		private EventHandler stopped;
		private EventHandler failed;

		/// <summary>
		/// Raised when anything shown of the equation has changed: its name, expression, initial
		/// flag or variance.
		/// </summary>
		public event EventHandler SpecsViewModelChanged;

		/// <summary>
		/// Raised when the value the equation gives may have changed: its expression, initial
		/// flag or variance.
		/// </summary>
		public event EventHandler ValueChanged;

		/// <summary>
		/// Creates an equation with no name and an empty expression.
		/// </summary>
		public Equation()
		{
			expression = "";
		}

		/// <summary>
		/// Creates the equation of the named variable.
		/// </summary>
		public Equation(string name, string expression)
		{
			this.name = name;
			this.expression = expression ?? "";
		}

		/// <summary>
		/// Gets or sets the name of the variable; null when the equation has none of its own.
		/// </summary>
		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					Raise(nameChanged);
					Raise(SpecsViewModelChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the expression that defines the variable.
		/// </summary>
		public string Expression
		{
			get { return expression; }
			set
			{
				if (expression != value)
				{
					expression = value;
					Raise(expressionChanged);
					Raise(SpecsViewModelChanged);
					Raise(ValueChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets whether the equation gives the initial value of the variable.
		/// </summary>
		public bool Init
		{
			get { return init; }
			set
			{
				if (init != value)
				{
					init = value;
					Raise(initChanged);
					Raise(SpecsViewModelChanged);
					Raise(ValueChanged);
				}
			}
		}

		/// <summary>
		/// Gets or sets the variance of the variable; null when it takes part in none.
		/// </summary>
		public EquationVariance Variance
		{
			get { return variance; }
			set
			{
				if (!ReferenceEquals(variance, value))
				{
					Raise(varianceChanging);
					variance = value;
					Raise(varianceChanged);
					Raise(SpecsViewModelChanged);
					Raise(ValueChanged);
				}
			}
		}

		/// <summary>
		/// Returns the element that holds the equation; null while it is held by none.
		/// </summary>
		public object GetOwner()
		{
			return owner;
		}

		/// <summary>
		/// Returns what defines the variable: the element that holds its equation; null for an
		/// equation held by none.
		/// </summary>
		public object GetDefinition()
		{
			return owner;
		}

		/// <summary>
		/// Gives the equation to the element that holds it.
		/// </summary>
		public void SetOwner(object value)
		{
			owner = value;
		}

		public void AddNameChanged(EventHandler handler)
		{
			nameChanged += handler;
		}

		public void RemoveNameChanged(EventHandler handler)
		{
			nameChanged -= handler;
		}

		public void AddExpressionChanged(EventHandler handler)
		{
			expressionChanged += handler;
		}

		public void RemoveExpressionChanged(EventHandler handler)
		{
			expressionChanged -= handler;
		}

		public void AddInitChanged(EventHandler handler)
		{
			initChanged += handler;
		}

		public void RemoveInitChanged(EventHandler handler)
		{
			initChanged -= handler;
		}

		/// <summary>
		/// Adds a handler raised before the variance is replaced, while the old one is in place.
		/// </summary>
		public void AddVarianceChanging(EventHandler handler)
		{
			varianceChanging += handler;
		}

		public void RemoveVarianceChanging(EventHandler handler)
		{
			varianceChanging -= handler;
		}

		/// <summary>
		/// Adds a handler raised after the variance has been replaced.
		/// </summary>
		public void AddVarianceChanged(EventHandler handler)
		{
			varianceChanged += handler;
		}

		public void RemoveVarianceChanged(EventHandler handler)
		{
			varianceChanged -= handler;
		}

		public void AddStarted(EventHandler handler)
		{
			started += handler;
		}

		public void RemoveStarted(EventHandler handler)
		{
			started -= handler;
		}

		public void AddStopped(EventHandler handler)
		{
			stopped += handler;
		}

		public void RemoveStopped(EventHandler handler)
		{
			stopped -= handler;
		}

		public void AddFailed(EventHandler handler)
		{
			failed += handler;
		}

		public void RemoveFailed(EventHandler handler)
		{
			failed -= handler;
		}

		private void Raise(EventHandler handler)
		{
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}
	}
}
