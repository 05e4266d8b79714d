using System;
using App.Diagrams.Descriptors;
using App.Events;
using App.Selection;
using Core;
using Model;

namespace App.Diagrams.Nodes
{
	/// <summary>
	/// A node that follows the equation of a variable (its model): it finds the state of the
	/// equation against the variables of the model's scope each time the equation, the
	/// variable's key or the scope's variables change, and tells whether it did (updated) or
	/// failed to read the equation (failed). A node may be bound to another node, whose
	/// parameters its own are checked against.
	/// </summary>
	public abstract class ExpressionNodeBase
	{
		private readonly string name;
		private EquationModel model;
		private ParameterGroup variables;
		private NodeStatus status = new NodeStatus(false, false, false, false);
		private Exception exception;
		private int issues;
		private bool evaluating;
		private ExpressionNodeBase binding;
		private IRecordIndex parameters;
		private RecordKind consistency;

		protected ExpressionNodeBase(string name)
		{
			this.name = name;
		}

		/// <summary>
		/// The type name of the node.
		/// </summary>
		public string GetTypeName()
		{
			return name;
		}

		public EquationModel GetModel()
		{
			return model;
		}

		/// <summary>
		/// Follows another model, or none: the state is found again.
		/// </summary>
		public void SetModel(EquationModel value)
		{
			if (model != value)
			{
				status = new NodeStatus(false, false, false, false);
				if (model != null)
				{
					OnModelDetaching(EventArgs.Empty);
					Follow(false);
				}
				model = value;
				if (model != null)
				{
					Follow(true);
					OnModelAttached(EventArgs.Empty);
					Evaluate();
				}
			}
		}

		private void Follow(bool follow)
		{
			if (follow)
			{
				variables = model.GetVariables();
				model.AddChanged(OnModelChanged);
				model.AddKeyChanged(OnModelChanged);
			}
			else
			{
				model.RemoveChanged(OnModelChanged);
				model.RemoveKeyChanged(OnModelChanged);
			}
			if (variables != null)
			{
				if (follow)
				{
					variables.AddChanged(OnModelChanged);
					variables.AddAdded(OnModelChanged);
					variables.AddRemoved(OnModelChanged);
				}
				else
				{
					variables.RemoveChanged(OnModelChanged);
					variables.RemoveAdded(OnModelChanged);
					variables.RemoveRemoved(OnModelChanged);
					variables = null;
				}
			}
		}

		/// <summary>
		/// A change told while the node tells its own state is its own doing, and is not followed.
		/// </summary>
		private void OnModelChanged(object sender, EventArgs e)
		{
			if (!evaluating)
			{
				Evaluate();
			}
		}

		/// <summary>
		/// The state found for the equation.
		/// </summary>
		public NodeStatus GetStatus()
		{
			return status;
		}

		/// <summary>
		/// The error met reading the equation, or null.
		/// </summary>
		public Exception GetException()
		{
			return exception;
		}

		/// <summary>
		/// The number of issues found with the variable, such as other variables of its name.
		/// </summary>
		public int GetIssues()
		{
			return issues;
		}

		protected void SetIssues(int value)
		{
			issues = value;
		}

		public ExpressionNodeBase GetBinding()
		{
			return binding;
		}

		public void SetBinding(ExpressionNodeBase value)
		{
			binding = value;
		}

		public IRecordIndex GetParameters()
		{
			return parameters;
		}

		protected void SetConsistency(RecordKind value)
		{
			consistency = value;
		}

		/// <summary>
		/// Finds the state of the equation: defined when it is not empty, resolved when every
		/// variable it names is in the scope, connected when a link of the model goes from each
		/// of them to the variable. An equation whose brackets do not match, or that the parser
		/// cannot read, is not read.
		/// </summary>
		private void Evaluate()
		{
			OnBeforeEvaluate();
			bool defined = model.GetEquation().Trim().Length > 0;
			bool resolved = true;
			bool connected = true;
			exception = null;
			try
			{
				CheckBrackets(model.GetEquation());
				foreach (NamedBinding word in defined ? EquationParser.CollectNames(EquationParser.Parse(model.GetEquation())) : new NamedBinding[0])
				{
					if (word.GetName() != model.Name)
					{
						EquationModel named = variables == null ? null : variables.Find(word.GetName());
						resolved &= named != null;
						connected &= named == null || variables.IsLinked(named, model);
					}
				}
			}
			catch (FormatException e)
			{
				exception = e;
				defined = false;
			}
			catch (ErrorBase e)
			{
				exception = e;
				defined = false;
			}
			status = new NodeStatus(defined, connected, resolved, true);
			OnAfterEvaluate();
			evaluating = true;
			try
			{
				if (exception == null)
				{
					OnUpdated(EventArgs.Empty);
				}
				else
				{
					OnFailed(EventArgs.Empty);
				}
			}
			finally
			{
				evaluating = false;
			}
		}

		private static void CheckBrackets(string equation)
		{
			int depth = 0;
			foreach (char c in equation)
			{
				depth += c == '(' ? 1 : c == ')' ? -1 : 0;
				if (depth < 0)
				{
					break;
				}
			}
			if (depth != 0)
			{
				throw new FormatException("The brackets of the equation do not match.");
			}
		}

		protected virtual void OnModelAttached(EventArgs e)
		{
		}

		protected virtual void OnModelDetaching(EventArgs e)
		{
		}

		/// <summary>
		/// The node is shown.
		/// </summary>
		public virtual void OnAttached(EventArgs e)
		{
		}

		/// <summary>
		/// The node is no longer shown.
		/// </summary>
		public virtual void OnDetached(EventArgs e)
		{
		}

		protected virtual void OnBeforeEvaluate()
		{
		}

		protected virtual void OnAfterEvaluate()
		{
		}

		/// <summary>
		/// The state of the equation has been found.
		/// </summary>
		protected virtual void OnUpdated(EventArgs e)
		{
		}

		/// <summary>
		/// The equation could not be read.
		/// </summary>
		protected virtual void OnFailed(EventArgs e)
		{
		}
	}
}
