/*
 * Follows one Equation and keeps derived display strings (caption, name, expression, value and
 * text), raising a changing and a changed event around each update. SetVariable is the only path
 * that rebinds. OnVariableChanging detaches every handler from the old equation and its Variance
 * while v still holds it. OnVariableChanged attaches to the new equation and recomputes the
 * strings. After that, the equation's own events drive UpdateValues and UpdateText. Handler lists
 * are updated with compare-and-swap loops, so concurrent Subscribe and Unsubscribe calls do not
 * lose each other's changes.
 */
using System;
using System.Threading;

using SfmElements;
using Model;

namespace Factories
{
	/// <summary>
	/// Represents a model that follows the equation of a variable.
	/// </summary>
	public partial class VariableModel : IEquationModel
	{
		/// <summary>
		/// This is the bound equation. Handlers on it and on its Variance are attached and detached
		/// in step with this field.
		/// </summary>
		private Equation v;

		private EventHandler variableChanging;
		private EventHandler variableChanged;
		
		private string caption;
		private string name;
		private string expression;
		private string value;
		private string text;
		
		private EventHandler valuesChanging;
		private EventHandler valuesChanged;
		private EventHandler textChanging;
		private EventHandler textChanged;
		
		/// <summary>
		/// Return the variable whose expression are bounded from now
		/// or null if no such
		/// </summary>
		public Equation Variable
		{
			get
			{
				return this.v;
			}
		}
		
		/// <summary>
		/// Change the bounded variable
		/// </summary>
		void SetVariable(Equation a)
		{
			// Rebinding to the same instance does nothing: no events fire and no handlers are
			// moved.
			if (!object.ReferenceEquals(v,a))
			{
				OnVariableChanging(EventArgs.Empty);
				v = a;
				OnVariableChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeVariableChanging(EventHandler handler)
		{
			EventHandler t2;
			// The loop reads the current list, builds a new combined list, and swaps it in only if
			// the field still holds what was read. If another thread changed the field in between,
			// CompareExchange returns that newer value, and the loop retries with it until the
			// swap succeeds.
			EventHandler t1 = this.variableChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.variableChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeVariableChanging(EventHandler handler)
		{
			EventHandler t2;
			// This is the same compare-and-swap loop with Delegate.Remove. Removing a handler that
			// is not present yields an equal list, and the loop ends after one swap.
			EventHandler t1 = this.variableChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.variableChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeVariableChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.variableChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.variableChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeVariableChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.variableChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.variableChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnVariableChanging(EventArgs e)
		{
			// SetVariable calls this before assigning, so v is still the old equation here. The
			// new delegates wrap the same method and instance, and delegates built that way
			// compare equal to the ones added in OnVariableChanged.
			if (this.v != null)
			{
				this.v.RemoveExpressionChanged(new EventHandler(ExpHandler));
				this.v.RemoveInitChanged(new EventHandler(InitHandler));
				this.v.RemoveVarianceChanging(new EventHandler(VarHandler));
				this.v.RemoveVarianceChanged(new EventHandler(PartHandler));
				if (this.v.Variance != null)
				{
					// The kind handler sits on the Variance object rather than the equation, so it
					// has to be removed from there separately.
					this.v.Variance.RemoveKindChanged(new EventHandler(KindHandler));
				}
			}
			if (variableChanging != null)
			{
				variableChanging(this, e);
			}
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnVariableChanged(EventArgs e)
		{
			if (this.v != null)
			{
				// This runs after v is reassigned, so the handlers go onto the new equation.
				this.v.AddExpressionChanged(new EventHandler(ExpHandler));
				this.v.AddInitChanged(new EventHandler(InitHandler));
				this.v.AddVarianceChanging(new EventHandler(VarHandler));
				this.v.AddVarianceChanged(new EventHandler(PartHandler));
				if (this.v.Variance != null)
				{
					this.v.Variance.AddKindChanged(new EventHandler(KindHandler));
				}
			}
			// The cached strings are recomputed before variableChanged fires, so subscribers read
			// values that match the new equation.
			UpdateValues();
			UpdateText();
			if (variableChanged != null)
			{
				variableChanged(this, e);
			}
		}
		
		private void VarHandler(object sender, EventArgs e)
		{
			// When the Variance is about to be replaced, the kind handler is taken off the current
			// one so it does not stay on the old object.
			if (this.v.Variance != null)
			{
				this.v.Variance.RemoveKindChanged(new EventHandler(KindHandler));
			}
		}
		
		private void PartHandler(object sender, EventArgs e)
		{
			// Once the Variance has been replaced, the kind handler moves onto the new one, and
			// the values are recomputed from it.
			if (this.v.Variance != null)
			{
				this.v.Variance.AddKindChanged(new EventHandler(KindHandler));
			}
			UpdateValues();
		}
		
		private void KindHandler(object sender, EventArgs e)
		{
			UpdateValues();
		}
		
		private void ExpHandler(object sender, EventArgs e)
		{
			UpdateText();
		}
		
		private void InitHandler(object sender, EventArgs e)
		{
			UpdateValues();
		}

		#region IEquationModel

		protected override void ReloadVariable()
		{
			// The model binds to an equation only when Object is set, IsMaster holds, and
			// Object.Obj is an Equation or an EquationWrapper, whose Variable is used. Every other
			// case unbinds by passing null.
			if (Object == null)
			{
				SetVariable(null);
			}
			else if (IsMaster)
			{
				object x = Object.Obj;
				if (x == null)
				{
					SetVariable(null);
				}
				else if (x is Equation)
				{
					SetVariable(x as Equation);
				}
				else if (x is EquationWrapper)
				{
					SetVariable((x as EquationWrapper).Variable);
				}
				else
				{
					SetVariable(null);
				}
			}
			else
			{
				SetVariable(null);
			}
		}

		#endregion
		
		private void UpdateValues()
		{
			string a = null;
			string b = null;
			string c = null;
			string d = null;
			// Without a Variance all four strings stay null. For example, with Init true, Name
			// null and a variance expression "x+1", the caption is "init (...)" and the value is
			// "init (x+1)". With Init false, the value would be "x+1". A non-null Name always wins
			// for the value.
			if (v != null && v.Variance != null)
			{
				b = GetVarianceName(v.Variance);
				c = GetVarianceExpression(v.Variance);
				if (v.Init)
				{
					a = "init (...)";
					d = v.Name != null ? v.Name : "init (" + c + ")";
				}
				else
				{
					a = "...";
					d = v.Name != null ? v.Name : c;
				}
			}
			// The arguments map in order to caption, name, expression and value.
			SetValues(a, b, c, d);
		}
		
		private void UpdateText()
		{
			if (v != null)
			{
				// Null and empty expressions both become null text, so subscribers see a single
				// "no text" state.
				if (v.Expression == null)
				{
					SetText(null);
				}
				else if (v.Expression == "")
				{
					SetText(null);
				}
				else
				{
					SetText(v.Expression);
				}
			}
			else
			{
				SetText(null);
			}
		}
		
		/// <summary>
		/// Return the caption of the statement about the variable.
		/// </summary>
		public string Caption
		{
			get
			{
				return caption;
			}
		}
		
		/// <summary>
		/// Return the variable name.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		/// <summary>
		/// Return the expression string.
		/// </summary>
		public string Expression
		{
			get
			{
				return expression;
			}
		}
		
		/// <summary>
		/// Return the value string.
		/// </summary>
		public string Value
		{
			get
			{
				return value;
			}
		}
		
		/// <summary>
		/// Return the equation text.
		/// </summary>
		public string Text
		{
			get
			{
				return text;
			}
		}
		
		private void SetValues(string caption, string name, string expression, string value)
		{
			// The fields change only if at least one differs. Changing fires before any field is
			// written and Changed after all four are written, so handlers never see a half-updated
			// set.
			if (this.name != name ||
				this.expression != expression ||
				this.caption != caption ||
				this.value != value)
			{
				OnValuesChanging(EventArgs.Empty);
				this.caption = caption;
				this.name = name;
				this.expression = expression;
				this.value = value;
				OnValuesChanged(EventArgs.Empty);
			}
		}
		
		private void SetText(string text)
		{
			// Equal strings, including null to null, raise no events.
			if (this.text != text)
			{
				OnTextChanging(EventArgs.Empty);
				this.text = text;
				OnTextChanged(EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeValuesChanging(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.valuesChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valuesChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeValuesChanging(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.valuesChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valuesChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeValuesChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.valuesChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valuesChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeValuesChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.valuesChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.valuesChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeTextChanging(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.textChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.textChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeTextChanging(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.textChanging;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.textChanging, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Add the event handler.
		/// </summary>
		public void SubscribeTextChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.textChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Combine(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.textChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Remove the event handler.
		/// </summary>
		public void UnsubscribeTextChanged(EventHandler handler)
		{
			EventHandler t2;
			EventHandler t1 = this.textChanged;
			do
			{
				t2 = t1;
				EventHandler t3 = (EventHandler)System.Delegate.Remove(t2, handler);
				t1 = System.Threading.Interlocked.CompareExchange<EventHandler>(ref this.textChanged, t3, t2);
			}
			while (!object.ReferenceEquals(t1, t2));
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnValuesChanging(EventArgs e)
		{
			if (valuesChanging != null)
			{
				valuesChanging(this, e);
			}
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnValuesChanged(EventArgs e)
		{
			if (valuesChanged != null)
			{
				valuesChanged(this, e);
			}
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnTextChanging(EventArgs e)
		{
			if (textChanging != null)
			{
				textChanging(this, e);
			}
		}
		
		/// <summary>
		/// Call this method to raise the corresponding event.
		/// </summary>
		protected virtual void OnTextChanged(EventArgs e)
		{
			if (textChanged != null)
			{
				textChanged(this, e);
			}
		}
	}
}
