using System;
using System.CodeDom;

namespace App.Translation
{
	/// <summary>Represents a definition of a array accumulator.</summary>
	public partial class ArrayAccumulator : global::Translation.ComputationBase
	{
		/// <summary>Initializes a new instance of the class.</summary>
		/// <param name="description">The array accumulator description</param>
		public ArrayAccumulator(B.H description)
		{
			this.bys = description;
			this.byt = null;
		}

		/// <summary>Closes the expression returning an identical expression
		/// that has no free variables.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode Generate(ExpressionSemantics.EvalContext env)
		{
			// This works on a copy of the description, which must already belong to env; the
			// assert checks that precondition.
			B.H description = this.bys.D();
			System.Diagnostics.Trace.Assert(env == description.B(), "unit == idescr.Result");
			description.B().v().F(description.a());
			return new ArrayAccumulator(description);
		}

		/// <summary>Unpack the expression.</summary>
		/// <param name="env">Stores the information about the formed unit of the translation.</param>
		public override ExpressionTree.ExpressionNode GenerateChained(ExpressionSemantics.EvalContext env)
		{
			// Unlike Reduce, this keeps the held description, so it must already belong to env.
			System.Diagnostics.Trace.Assert(env == this.bys.B(), "unit == descr.Result");
			env.v().F(this.bys.a());
			// Each index variable of the accumulator is registered in turn.
			for (int index = 0; index < this.bys.A(); index++)
			{
				this.bys.B().w().F(this.bys.A(index).ad());
			}
			return this;
		}
		
		private ExpressionSemantics.ActionShape ResolveType()
		{
			// An element type that fails the check makes the whole accumulator "nothing" before
			// any index is looked at.
			ExpressionSemantics.ActionShape elementType = this.bys.a().u().A();
			if (global::ExpressionSemantics.ActionShape.a(elementType))
			{
				return ExpressionTree.ComputationNothing.a;
			}
			// Every index must resolve to C.R, and no two indices may share the same B(). With
			// three indices the pairs checked are (0,1), (0,2) and (1,2). A single index is
			// checked only by the outer test.
			for (int first = 0; first < this.bys.A(); first++)
			{
				C.R firstIndexType = this.bys.A(first).u().A() as C.R;
				if (firstIndexType == null)
				{
					return ExpressionTree.ComputationNothing.a;
				}
				for (int second = first + 1; second < this.bys.A(); second++)
				{
					C.R secondIndexType = this.bys.A(second).u().A() as C.R;
					if (secondIndexType == null)
					{
						return ExpressionTree.ComputationNothing.a;
					}
					if (firstIndexType.B() == secondIndexType.B())
					{
						return ExpressionTree.ComputationNothing.a;
					}
				}
			}
			// The memoized value is rebuilt only when the element type changes, so repeated
			// queries return the same instance.
			if (this.byt == null)
			{
				this.byt = new C.MemoizedValue(elementType,
					this.bys.a().T().i());
			}
			else if (this.byt.B() != elementType)
			{
				this.byt = new C.MemoizedValue(elementType,
					this.bys.a().T().i());
			}
			return this.byt;
		}
		
		/// <summary>
		/// This mirrors ResolveType but throws at the first failing variable and names it in the
		/// error.
		/// </summary>
		private ExpressionSemantics.ActionShape ResolveStrictType()
		{
			ExpressionSemantics.ActionShape elementType = this.bys.a().u().A();
			if (global::ExpressionSemantics.ActionShape.a(elementType))
			{
				throw new d.FlowException(this.bys.a(), 
					"The array element cannot be resolved");
			}
			for (int first = 0; first < this.bys.A(); first++)
			{
				C.R firstIndexType = this.bys.A(first).u().A() as C.R;
				if (firstIndexType == null)
				{
					throw new d.FlowException(this.bys.A(first), 
						"The array index cannot be resolved");
				}
				for (int second = first + 1; second < this.bys.A(); second++)
				{
					C.R secondIndexType = this.bys.A(second).u().A() as C.R;
					if (secondIndexType == null)
					{
						throw new d.FlowException(this.bys.A(second), 
							"The array index cannot be resolved");
					}
					// Two indices with the same B() count as dependent.
					if (firstIndexType.B() == secondIndexType.B())
					{
						throw new d.FlowException(this.bys.A(second),
							"The array indices cannot be dependent");
					}
				}
			}
			if (this.byt == null)
			{
				this.byt = new C.MemoizedValue(elementType,
					this.bys.a().T().i());
			}
			else if (this.byt.B() != elementType)
			{
				this.byt = new C.MemoizedValue(elementType,
					this.bys.a().T().i());
			}
			return this.byt;
		}
		
		/// <summary>Get the expression type.</summary>
		public override ExpressionSemantics.TypeRef ResolveTargetEntity()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveType());
		}
		
		/// <summary>Get the exclusive expression type.</summary>
		public override ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			return new ExpressionSemantics.TypeRef(this.ResolveStrictType());
		}
				
		/// <summary>Return iff the result can be generated as a function without
		/// converting it to an expression that returns an option type, which means
		/// that the result cannot be used in assignment.</summary>
		public override bool IsReference()
		{
			return false;
		}

		/// <summary>Prepares the environment for the translation.</summary>
		/// <param name="prefix">The prefix used for translation.</param>
		public override string BuildBindScript(string prefix)
		{
			string[] indices = new string[this.bys.A()];
			for (int index = 0; index < this.bys.A(); index++)
			{
				indices[index] = global::a.TextHelpers.C(this.bys.A(index));
			}
			// The result has the form "prefix.Arr(element, indices)", with the index texts joined
			// by TextHelpers.A.
			return string.Format("{0}.Arr({1}, {2})",
				prefix,
				global::a.TextHelpers.C(this.bys.a()),
				global::a.TextHelpers.A(indices));
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression CreateExpression()
		{
			return new AccumulatorExpression(this);
		}

		/// <summary>Generate a code.</summary>
		public override CodeExpressions.ValueExpression CreateExpression(CodeExpression[] arguments)
		{
			return new AccumulatorExpression(this, arguments);
		}

		/// <summary>Adds no type members.</summary>
		/// <param name="members">The collection of type members.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitTypeMembers(
			CodeTypeMemberCollection members,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitStatements(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		/// <param name="count">The count.</param>
		public override void EmitStatementsAt(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options,
			int count)
		{
			// do nothing
		}

		/// <summary>Adds no initialization statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitDeclarations(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Adds no final statements.</summary>
		/// <param name="statements">The collection of statements.</param>
		/// <param name="options">The generation options.</param>
		public override void EmitPostStatements(
			CodeStatementCollection statements,
			ExpressionSemantics.GenOptions options)
		{
			// do nothing
		}

		/// <summary>Return the dependency parent.</summary>
		public override ExpressionTree.Operand ResolveBlock()
		{
			// The dependency parent comes straight from the description.
			return this.bys.b();
		}

		/// <summary>Return a string representation of the expression.</summary>
		public override string ToString()
		{
			return "(.. the array accumulator ..)";
		}
		
		/// <summary>Represents a definition of an array item that corresponds to the specified index.</summary>
		public partial class ArrayElementAccess : global::Translation.ComputationBase
		{
			private global::ExpressionTree.Operand byw;
			private int byv;
			/// <summary>Initializes a new instance of the class.</summary>
			/// <param name="arrayAccumulator">The array accumulator description</param>
			/// <param name="index">The corresponding item index.</param>
			/// <param name="result">The result of the item calculation depending on the variable.</param>
			public ArrayElementAccess(
				B.H arrayAccumulator,
				int index,
				ExpressionTree.Operand result)
			{
				// index is the position of this item's variable in the accumulator's index list.
				this.byu = arrayAccumulator;
				this.byv = index;
				this.byw = result;
				this.byx = null;
			}

			/// <summary>Closes the expression returning an identical expression
			/// that has no free variables.</summary>
			/// <param name="env">Stores the information about the formed unit of the translation.</param>
			public override ExpressionTree.ExpressionNode Generate(ExpressionSemantics.EvalContext env)
			{
				// Reduce pairs the item with a copy of the description, while Rebuild keeps the
				// original.
				return new ArrayElementAccess(this.byu.D(), this.byv, this.byw.g(env));
			}

			/// <summary>Unpack the expression.</summary>
			/// <param name="env">Stores the information about the formed unit of the translation.</param>
			public override ExpressionTree.ExpressionNode GenerateChained(ExpressionSemantics.EvalContext env)
			{
				return new ArrayElementAccess(this.byu, this.byv, this.byw.g(env));
			}
			
			private ExpressionSemantics.ActionShape ResolveIndexType(ExpressionSemantics.ActionShape resultType)
			{
				// check that the variable's expression type is constant
				ExpressionSemantics.EvalContext variable = this.byu.A(this.byv);
				// The index variable must be a scalar literal; anything else, including no value
				// at all, gives "nothing".
				if (variable.V() == null || 
					variable.V().c() != global::ExpressionSemantics.ScalarKind.ScalarLiteral)
				{
					return ExpressionTree.ComputationNothing.a;
				}
				C.ComputationFactory indexType = resultType as C.ComputationFactory;
				if (indexType == null)
				{
					return ExpressionTree.ComputationNothing.a;
				}
				// byx is rebuilt only when the index type's B() changes.
				if (this.byx == null)
				{
					this.byx = C.R.A(indexType.B());
				}
				else if (this.byx.B() != indexType.B())
				{
					this.byx = C.R.A(indexType.B());
				}
				// When the check on indexType is false, byx is returned as is; otherwise its
				// derived form is returned.
				if (global::ExpressionSemantics.ActionShape.c(indexType) == false)
				{
					return this.byx;
				}
				return this.byx.A();
			}
			
			private ExpressionSemantics.ActionShape ResolveStrictIndexType(ExpressionSemantics.ActionShape resultType)
			{
				// check that the variable's expression type is constant
				ExpressionSemantics.EvalContext variable = this.byu.A(this.byv);
				// The strict variant rejects a non-constant range and a non-factory result type
				// with errors that name the variable.
				if (variable.V() == null || 
					variable.V().c() != global::ExpressionSemantics.ScalarKind.ScalarLiteral)
				{
					throw new d.FlowException(variable,
						"The array range must be constant");
				}
				C.ComputationFactory indexType = resultType as C.ComputationFactory;
				if (indexType == null)
				{
					throw new d.FlowException(this.byu.A(this.byv),
						"Invalid array index");
				}
				if (this.byx == null)
				{
					this.byx = C.R.A(indexType.B());
				}
				else if (this.byx.B() != indexType.B())
				{
					this.byx = C.R.A(indexType.B());
				}
				if (global::ExpressionSemantics.ActionShape.c(indexType) == false)
				{
					return this.byx;
				}
				return this.byx.A();
			}
			
			/// <summary>Gets the expression type.</summary>
			public override ExpressionSemantics.TypeRef ResolveTargetEntity()
			{
				return new ExpressionSemantics.TypeRef(this.ResolveIndexType(this.byw.v().A()));
			}
			
			/// <summary>Gets the exclusive expression type.</summary>
			public override ExpressionSemantics.TypeRef ResolveSourceEntity()
			{
				return new ExpressionSemantics.TypeRef(this.ResolveStrictIndexType(this.byw.W().A()));
			}

			/// <summary>Prepares the environment for the translation.</summary>
			/// <param name="prefix">The prefix used for translation.</param>
			public override string BuildBindScript(string prefix)
			{
				return string.Format("simulation.Bind({0}, function(x) {{\n  return simulation.Return(TranslationOptionModule.FromIndex(x));\n}})",
					this.byw.a(prefix));
			}

			/// <summary>Generate a code.</summary>
			public override CodeExpressions.ValueExpression CreateExpression()
			{
				// Reading works only through BuildCodeWith, which builds the same read whatever
				// arguments it is given.
				throw new InvalidOperationException();
			}

			/// <summary>Generate a code.</summary>
			public override CodeExpressions.ValueExpression CreateExpression(CodeExpression[] arguments)
			{
				return new ElementReadExpression(this);
			}

			/// <summary>Generate a code getting the exclusive data type.</summary>
			public virtual CodeExpressions.ValueExpression AsWritable()
			{
				return new ElementWriteExpression(this);
			}

			/// <summary>Generate a code getting the exclusive data type.</summary>
			public virtual CodeExpressions.ValueExpression AsWritableWith(CodeExpression[] arguments)
			{
				// Writing works only through the argument-free AsWritable.
				throw new InvalidOperationException();
			}

			/// <summary>Adds no type members.</summary>
			/// <param name="members">The collection of type members.</param>
			/// <param name="options">The generation options.</param>
			public override void EmitTypeMembers(
				CodeTypeMemberCollection members,
				ExpressionSemantics.GenOptions options)
			{
				// do nothing
			}

			/// <summary>Adds no statements.</summary>
			/// <param name="statements">The collection of statements.</param>
			/// <param name="options">The generation options.</param>
			public override void EmitStatements(
				CodeStatementCollection statements,
				ExpressionSemantics.GenOptions options)
			{
				// do nothing
			}
			
			/// <summary>Adds no statements.</summary>
			/// <param name="statements">The collection of statements.</param>
			/// <param name="options">The generation options.</param>
			/// <param name="count">The count.</param>
			public override void EmitStatementsAt(
				CodeStatementCollection statements,
				ExpressionSemantics.GenOptions options,
				int count)
			{
				// do nothing
			}
			
			/// <summary>Adds no initialization statements.</summary>
			/// <param name="statements">The collection of statements.</param>
			/// <param name="options">The generation options.</param>
			public override void EmitDeclarations(
				CodeStatementCollection statements,
				ExpressionSemantics.GenOptions options)
			{
				// do nothing
			}

			/// <summary>Adds no final statements.</summary>
			/// <param name="statements">The collection of statements.</param>
			/// <param name="options">The generation options.</param>
			public override void EmitPostStatements(
				CodeStatementCollection statements,
				ExpressionSemantics.GenOptions options)
			{
				// do nothing
			}

			/// <summary>Return a string representation of the expression.</summary>
			public override string ToString()
			{
				return "(... index no. " + this.byv + ": " + this.byw + "...)";
			}
			
			/// <summary>The dependency parent is not supported for an array item.</summary>
			public override ExpressionTree.Operand ResolveBlock()
			{
				// Item access has no inner dependency; callers use GetIndexExpression instead.
				throw new NotSupportedException();
			}

			/// <summary>Return the parent value that can contain additional dependencies on other expressions.</summary>
			/// <remarks>We need it to process the iterator expressions.</remarks>
			public virtual ExpressionTree.Operand GetIndexExpression()
			{
				return this.byw;
			}
			
			/// <summary>Represents an expression that reads the array item.</summary>
			protected partial class ElementReadExpression : ExpressionCompilation.ArgumentExpression, CodeExpressions.ValueExpression
			{
				private global::App.Translation.ArrayAccumulator.ArrayElementAccess A;
				/// <summary>Initialize the instance.</summary>
				/// <param name="expr">The specified expression parent.</param>
				public ElementReadExpression(
					ArrayElementAccess expr)
				{
					this.A = expr;
				}

				/// <summary>Gets the code for the structure field value.</summary>
				public System.CodeDom.CodeExpression ToValueCode()
				{
					return global::B.Moments.A(this.BuildElementRead());
				}

				/// <summary>Gets the code for the structure field value.</summary>
				public System.CodeDom.CodeExpression BuildElementRead()
				{
					// The read is addressed by this item's position in the accumulator's index
					// list.
					return this.A.byu.a().T().i().b(this.A.byv);
				}

				/// <summary>Gets the code for the structure field value.</summary>
				public System.CodeDom.CodeExpression ToFlagCode()
				{
					return global::B.Moments.B(this.BuildElementRead());
				}
			}

			/// <summary>Represents an expression that returns an exclusive data.</summary>
			protected partial class ElementWriteExpression : d.V, CodeExpressions.ValueExpression
			{
				private global::App.Translation.ArrayAccumulator.ArrayElementAccess byy;
				/// <summary>Initialize the instance.</summary>
				/// <param name="expr">The specified expression parent.</param>
				public ElementWriteExpression(
					ArrayElementAccess expr)
				{
					this.byy = expr;
				}

				/// <summary>Generate the code getting the a data value.</summary>
				/// <remarks>The code depends on the generated unit.</remarks>
				public System.CodeDom.CodeExpression GetCode()
				{
					// The code built from byw must be a d.V; otherwise the cast throws
					// InvalidCastException. The same applies to the three methods below.
					return ((d.V)this.byy.byw.A()).I();
				}

				/// <summary>Generate the code getting the identifier of a data value.</summary>
				/// <remarks>The code depends on the generated unit.</remarks>
				public System.CodeDom.CodeExpression GetBoolCode(bool flag)
				{
					return ((d.V)this.byy.byw.A()).A(flag);
				}

				/// <summary>Generate the code getting the primary data value.</summary>
				/// <remarks>The code depends on the generated unit.</remarks>
				public System.CodeDom.CodeExpression GetAssignCode()
				{
					return ((d.V)this.byy.byw.A()).i();
				}

				/// <summary>Generate the code getting the exclusive data expression.</summary>
				/// <remarks>The code depends on the generated unit.</remarks>
				public System.CodeDom.CodeExpression GetAssignBoolCode(bool flag)
				{
					return ((d.V)this.byy.byw.A()).a(flag);
				}
			}
		}
		
		/// <summary>Represents an expression of the array accumulator.</summary>
		protected partial class AccumulatorExpression : d.n, CodeExpressions.ValueExpression, d.Z
		{
			private System.CodeDom.CodeExpression[] bzb;
			private global::App.Translation.ArrayAccumulator bza;
			/// <summary>Initialize the instance.</summary>
			/// <param name="expr">The specified expression parent.</param>
			public AccumulatorExpression(ArrayAccumulator expr)
				: this(expr, null)
			{
			}

			/// <summary>Initialize the instance.</summary>
			/// <param name="expr">The specified expression parent.</param>
			/// <param name="arguments">The additional arguments.</param>
			public AccumulatorExpression(ArrayAccumulator expr, CodeExpression[] arguments)
			{
				this.bza = expr;
				this.bzb = arguments;
			}

			/// <summary>Gets the expression for the value.</summary>
			public CodeExpression ResolveCode()
			{
				// Only these two kinds of element computation are supported; any other kind throws
				// NotSupportedException.
				if (this.bza.bys.a().Z() is global::StreamAndUnlinkExpressions.g)
				{
					return ((d.W)this.bza.bys.a().Z().A()).K();
				}
				if (this.bza.bys.a().Z() is global::BlockComputations.ReferenceComputation)
				{
					return ((d.W)this.bza.bys.a().Z().A()).K();
				}
				throw new NotSupportedException();
			}

			/// <summary>Generate the code with the additional arguments.</summary>
			public CodeExpressions.ValueExpression BuildCodeWith(CodeExpression[] arguments)
			{
				// Stored arguments come before the new ones.
				return this.bza.bys.a().Z().A(this.CombineArguments(arguments));
			}

			/// <summary>Return the concatenated array of arguments.</summary>
			private CodeExpression[] CombineArguments(CodeExpression[] arguments)
			{
				// With no stored arguments, the given array is returned as the same instance.
				if (this.bzb == null)
				{
					return arguments;
				}
				// Stored [p, q] and new [r] give [p, q, r]. A null new array with stored arguments
				// throws NullReferenceException.
				CodeExpression[] result = new CodeExpression[this.bzb.Length + arguments.Length];
				System.Array.Copy(this.bzb, 0, result, 0, this.bzb.Length);
				System.Array.Copy(arguments, 0, result, this.bzb.Length, arguments.Length);
				return result;
			}
		}
	}
}
