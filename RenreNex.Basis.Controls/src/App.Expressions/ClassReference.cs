using Core;
using Model;

namespace App.Expressions
{
	/// <summary>
	/// Represents a reference to a class.
	/// </summary>
	public class ClassReference : Qualifier
	{
		/// <summary>
		/// The class identifier.
		/// </summary>
		public string Identifier;

		/// <summary>
		/// Initializes a new instance of the ClassReference.
		/// </summary>
		/// <param name="tracedContext">the trace context of phrase</param>
		/// <param name="identifier">the class identifier</param>
		public ClassReference(SourceSpan tracedContext, string identifier)
			: base(tracedContext, Qualifier.ClassKeyword)
		{
			// The base constructor always receives ClassKeyword, so a new reference starts with
			// Keyword set to "class". Name reads this field.
			this.Identifier = identifier;
		}

		/// <summary>
		/// Get the class identifier.
		/// </summary>
		public string Name
		{
			get { return this.Identifier; }
		}
	}
}
