using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using App.Expressions;
using Blocks;
using Core;

namespace Model
{
	/// <summary>
	/// Represents a block of code.
	/// </summary>
	public class Experiment : Expr
	{
		/// <summary>
		/// Initializes a new instance of the Experiment.
		/// </summary>
		/// <param name="tracedContext">the trace context of block</param>
		/// <param name="items">the statements in the code block</param>
		public Experiment(SourceSpan tracedContext, ItemList items)
			: base(tracedContext)
		{
			// ToArray takes a snapshot, so later changes to the item list don't reach Statements.
			this.Statements = items.Items.ToArray();
		}

		/// <summary>
		/// Get the statements in the code block.
		/// </summary>
		public Expr[] Statements
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			StringBuilder buf = new StringBuilder();
			buf.Append("experiment { \n");
			foreach (Expr subphrase in this.Statements)
			{
				// Each statement gets a two-space indent and its own line. A statement whose text
				// spans several lines is indented only on its first line.
				buf.Append("  ");
				buf.Append(subphrase.ToString());
				buf.Append("\n");
			}
			buf.Append("}");
			return buf.ToString();
		}
	}

	/// <summary>
	/// Represents an external module.
	/// </summary>
	public class ExternModule : Expr
	{
		/// <summary>
		/// Initializes a new instance of the ExternModule.
		/// </summary>
		/// <param name="tracedContext">the trace context of external module</param>
		/// <param name="name">the module name</param>
		/// <param name="typeParameters">the type parameters</param>
		/// <param name="returnType">the return type</param>
		/// <param name="inputs">the input arguments</param>
		/// <param name="outputs">the output results</param>
		/// <param name="isFunction">whether it is a function (only one output)</param>
		public ExternModule(SourceSpan tracedContext,
			string name,
			IList<IdentifierToken> typeParameters,
			ClassReference returnType,
			IList<TypedDeclaration> inputs,
			IList<TypedDeclaration> outputs,
			bool isFunction)
			: base(tracedContext)
		{
			// When isFunction is true there must be exactly one output. The short-circuit means
			// outputs is not read at all when isFunction is false. Trace.Assert stays active in
			// release builds by default, unlike Debug.Assert.
			Trace.Assert(!isFunction || (outputs.Count == 1), "!isFunction || (output.Count == 1)");
			this.Name = name;
			this.TypeParameters = typeParameters;
			this.ReturnType = returnType;
			this.Inputs = inputs;
			this.Outputs = outputs;
			this.IsFunction = isFunction;
		}

		/// <summary>
		/// Get the module name.
		/// </summary>
		/// <remarks>It can be null.</remarks>
		public string Name
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the type parameters.
		/// </summary>
		public IList<IdentifierToken> TypeParameters
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the return type.
		/// </summary>
		public ClassReference ReturnType
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the input arguments.
		/// </summary>
		public IList<TypedDeclaration> Inputs
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the output values.
		/// </summary>
		public IList<TypedDeclaration> Outputs
		{
			get;
			private set;
		}

		/// <summary>
		/// Get whether this module is a function.
		/// </summary>
		public bool IsFunction
		{
			get;
			private set;
		}

		/// <summary>
		/// Get the source code of this phrase.
		/// </summary>
		/// <returns>the source code of phrase</returns>
		public override string ToString()
		{
			// The body is always elided as "{...}". A null name gives the anonymous form "extern
			// module {...}".
			if (this.Name is null)
			{
				return "extern module {...}";
			}
			else
			{
				return "extern module " + this.Name + " {...}";
			}
		}
	}
}
