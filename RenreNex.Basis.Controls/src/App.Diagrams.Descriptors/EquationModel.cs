using System;
using System.Collections;
using System.Collections.Specialized;
using App.Selection;
using Collections;
using Modifications;

namespace App.Diagrams.Descriptors
{
	/// <summary>
	/// The equation of a variable of the model: the variable's name and kind, the equation that
	/// gives its value and its description. Each change is told by its own event. A chart plots
	/// it by its name.
	/// </summary>
	public class EquationModel : NodeDescriptor, IBindingSource
	{
		/// <summary>
		/// The single shared descriptor, created by the static constructor. The public constructor
		/// can still make other instances.
		/// </summary>
		private static readonly EquationModel instance;

		private string name = "";
		private string kind = "";
		private string equation = "";
		private string description = "";
		private object variable;
		private object scope;
		private EventHandler keyChanged;
		private readonly IDictionary properties = new HybridDictionary ();
		private EventHandler changed;
		private EventHandler nameChanged;
		private EventHandler stateChanged;
		private EventHandler descriptionChanged;

		public EquationModel ()
		{
		}

		public EquationModel (string kind, string name)
		{
			this.kind = kind;
			this.name = name;
		}

		/// <summary>
		/// The name of the variable.
		/// </summary>
		public string Name {
			get {
				return name;
			}
			set {
				if (name != value) {
					name = value;
					nameChanged?.Invoke (this, EventArgs.Empty);
					keyChanged?.Invoke (this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The scope of the variable's name (its page), or null.
		/// </summary>
		public object Scope {
			get {
				return scope;
			}
			set {
				if (scope != value) {
					scope = value;
					keyChanged?.Invoke (this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// The variables of the scope, or null without a scope.
		/// </summary>
		public ParameterGroup GetVariables ()
		{
			return scope == null ? null : ParameterGroup.Of (scope);
		}

		/// <summary>
		/// Told when the name or the scope has changed: the key of the variable.
		/// </summary>
		public void AddKeyChanged (EventHandler handler)
		{
			keyChanged += handler;
		}

		public void RemoveKeyChanged (EventHandler handler)
		{
			keyChanged -= handler;
		}

		/// <summary>
		/// The kind of the variable, as its element names it.
		/// </summary>
		public string GetKind ()
		{
			return kind;
		}

		/// <summary>
		/// The equation that gives the variable's value.
		/// </summary>
		public string GetEquation ()
		{
			return equation;
		}

		public void SetEquation (string value)
		{
			if (equation != value) {
				equation = value;
				changed?.Invoke (this, EventArgs.Empty);
				stateChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// The variable's own model: the stock of a stock, the flow of a flow; null for the
		/// others.
		/// </summary>
		public object GetVariable ()
		{
			return variable;
		}

		public void SetVariable (object value)
		{
			variable = value;
		}

		public string GetDescription ()
		{
			return description;
		}

		public void SetDescription (string value)
		{
			if (description != value) {
				description = value;
				descriptionChanged?.Invoke (this, EventArgs.Empty);
			}
		}

		public void AddChanged (EventHandler handler)
		{
			changed += handler;
		}

		public void RemoveChanged (EventHandler handler)
		{
			changed -= handler;
		}

		public void AddNameChanged (EventHandler handler)
		{
			nameChanged += handler;
		}

		public void RemoveNameChanged (EventHandler handler)
		{
			nameChanged -= handler;
		}

		public void AddStateChanged (EventHandler handler)
		{
			stateChanged += handler;
		}

		public void RemoveStateChanged (EventHandler handler)
		{
			stateChanged -= handler;
		}

		public void AddDescriptionChanged (EventHandler handler)
		{
			descriptionChanged += handler;
		}

		public void RemoveDescriptionChanged (EventHandler handler)
		{
			descriptionChanged -= handler;
		}

		/// <summary>
		/// Returns a new array on every call, so callers may change it without affecting other
		/// callers.
		/// </summary>
		public override IContainer[] GetPorts ()
		{
			return new IContainer[] { NameStyle.Default, ValueStyle.Default };
		}

		public override string GetName ()
		{
			return "TestBindingNode";
		}

		public override string GetFullName ()
		{
			return "Test.TestBindingNode";
		}

		IDictionary IBindingSource.A ()
		{
			return properties;
		}

		IDictionary IBindingSource.Properties {
			get {
				return properties;
			}
		}

		object IBindingSource.GetName ()
		{
			return name;
		}

		public override string ToString ()
		{
			return name;
		}

		public static EquationModel Instance {
			get {
				return instance;
			}
		}

		static EquationModel ()
		{
			instance = new EquationModel ();
		}
	}
}
