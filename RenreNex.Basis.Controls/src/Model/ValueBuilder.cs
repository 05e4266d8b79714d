/*
 * Lets a subscripted array take part in code generation as a compute node. ValueBuilder stands for
 * the whole array and ValueDescriptor for one of its indices; both wrap the same ArrayQuery and
 * pass its element root on to the code generators. An element is read through ArrayBinding, which
 * joins the caller's indices with those kept from an indexed expression and hands them to the
 * element's own value. An index is read through IndexBinding, which renders the loop variable of
 * its dimension. Its range bounds are rendered by RangeBounds, which hands each call on to the
 * range's own code form.
 */
namespace Model
{
	using System;
	using System.CodeDom;
	using System.Diagnostics;
	using App.CodeGeneration;
	using App.Expressions;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using Core;
	using ModelGraph;
	using CodeGenerator = CodeDomAdapters.CodeGenerator;

	/// <summary>
	/// The array that a subscripted term builds: its items are the element unit of the query,
	/// computed over the index ranges, and it is read by binding indices to the element.
	/// </summary>
	public class ValueBuilder : ComputeNodeBase
	{
		private readonly ArrayQuery query;

		public ValueBuilder(ArrayQuery query)
		{
			this.query = query;
		}

		public override CodeGenerator Append(DataUnit unit)
		{
			// Append works on a fresh copy so the returned builder shares no state with this one.
			// Prepend, by contrast, changes this query's result unit and returns this same object.
			ArrayQuery copy = this.query.CreateCopy();
			// Both methods need the unit to be the query's result root. Adding the element root as
			// its input makes the result depend on the element.
			Trace.Assert(unit == copy.GetResultRoot(), "unit == query.Result");
			unit.GetInputs().Add(copy.GetElementRoot());
			return new ValueBuilder(copy);
		}

		public override CodeGenerator Prepend(DataUnit unit)
		{
			Trace.Assert(unit == this.query.GetResultRoot(), "unit == query.Result");
			unit.GetInputs().Add(this.query.GetElementRoot());
			return this;
		}

		/// <summary>
		/// The array takes the type of its items and the shape of the element's layer, whose
		/// dimensions are the index ranges.
		/// </summary>
		private TypeMask ArrayType()
		{
			DataUnit element = this.query.GetElementRoot();
			// The item type comes from the element's style options, and the array's dimensions
			// come from the layer of the element's context.
			return new ArrayValueType(element.GetStyle().Options(), element.GetContext().GetLayer());
		}

		public override Marker ToDescriptor()
		{
			return new Marker(this.ArrayType());
		}

		public override Marker ToReference()
		{
			return new Marker(this.ArrayType());
		}

		public override string Translate(string map)
		{
			// With map "m" and an element whose id is 7, this gives
			// "m.get_Map().eval().get_Item(7)".
			return string.Format("{0}.get_Map().eval().get_Item({1})", map, this.query.GetElementRoot().GetId());
		}

		public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
		{
			// A null argument list makes BindArguments pass the caller's indices through
			// unchanged.
			return new ArrayBinding(this.query, null);
		}

		public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
		{
			return new ArrayBinding(this.query, args);
		}

		public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
		{
		}

		public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
		{
		}

		public override Expression GetStatements()
		{
			// The query is built again on each call, and ToString builds it again as well.
			return this.query.Build();
		}

		public override string ToString()
		{
			return this.query.Build().ToString();
		}

		/// <summary>
		/// Reads an item of the array: the indices of the array come first, then those of the
		/// layers that enclose the query.
		/// </summary>
		protected class ArrayBinding : IIndexBinder
		{
			private readonly ArrayQuery query;
			private readonly CodeExpression[] args;

			public ArrayBinding(ArrayQuery query, CodeExpression[] args)
			{
				this.query = query;
				this.args = args;
			}

			public virtual ICodeGenerator BindArguments(SimulationCodeTypes types, CodeExpression[] indices)
			{
				// Without stored arguments the caller's array is used as it is. With them a new
				// array is made with the caller's indices first: indices [i, j] and args [k] give
				// [i, j, k].
				CodeExpression[] all = indices;
				if (this.args != null)
				{
					all = new CodeExpression[indices.Length + this.args.Length];
					indices.CopyTo(all, 0);
					this.args.CopyTo(all, indices.Length);
				}
				return this.query.GetElementRoot().GetValue().CreateIndexedExpression(types, all);
			}
		}

		/// <summary>
		/// An index of the query: the variable that runs over its range within the element's
		/// layer.
		/// </summary>
		public class ValueDescriptor : ComputeNodeBase
		{
			private readonly ArrayQuery query;
			private readonly int index;
			private readonly Expression range;

			public ValueDescriptor(ArrayQuery query, int index, Expression range)
			{
				this.query = query;
				this.index = index;
				this.range = range;
			}

			/// <summary>
			/// Return the range of the index.
			/// </summary>
			public Expression aa()
			{
				return this.range;
			}

			/// <summary>
			/// Return the code form of the range, whose bounds are those of the index.
			/// </summary>
			public ICodeGenerator aA()
			{
				return new RangeBounds(this.range);
			}

			public override CodeGenerator Append(DataUnit unit)
			{
				// Append takes a copy of the query and the range's Derivative for the unit.
				// Prepend keeps the same query and uses the range's Gradient instead.
				return new ValueDescriptor(this.query.CreateCopy(), this.index, this.range.Derivative(unit));
			}

			public override CodeGenerator Prepend(DataUnit unit)
			{
				return new ValueDescriptor(this.query, this.index, this.range.Gradient(unit));
			}

			private TypeMask IndexType(TypeMask rangeType)
			{
				if (rangeType is RangeValueType)
				{
					// A range type gives a sized index, or a nested sized index when the range
					// type is nested. Any other type gives the error type.
					return TypeMask.IsNested(rangeType) ? TypeMask.SizedNested : TypeMask.Sized;
				}
				return CounterDefaults.Error;
			}

			public override Marker ToDescriptor()
			{
				// The descriptor takes the simplified range and gives back the error type without
				// complaint, while ToReference normalizes the range and throws on a non-range.
				return new Marker(this.IndexType(this.range.Simplify().Options()));
			}

			public override Marker ToReference()
			{
				TypeMask type = this.range.Normalize().Options();
				if (!(type is RangeValueType))
				{
					throw new InvalidTermException(this.range, "Expected a range");
				}
				return new Marker(this.IndexType(type));
			}

			public override string Translate(string map)
			{
				return this.range.Describe(map);
			}

			public override ICodeGenerator CreateExpression(SimulationCodeTypes types)
			{
				// Without arguments, the index is the layer parameter at this position, which is
				// the loop variable of its dimension.
				return new IndexBinding(this.query.GetElementRoot().GetContext().GetLayer().Parameters()[this.index]);
			}

			public override ICodeGenerator CreateIndexedExpression(SimulationCodeTypes types, CodeExpression[] args)
			{
				// The args array must be longer than index, or the lookup throws.
				return new IndexBinding(args[this.index]);
			}

			public override void EmitMember(CodeTypeMemberCollection members, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitStatements(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitStatementsAt(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options, int index)
			{
			}

			public override void EmitInitialization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override void EmitFinalization(CodeStatementCollection statements, SimulationCodeTypes types, CodeGenOptions options)
			{
			}

			public override Expression GetStatements()
			{
				return this.range;
			}

			public override string ToString()
			{
				return this.range.ToString();
			}

			/// <summary>
			/// The value of the index: the loop variable of its dimension.
			/// </summary>
			protected class IndexBinding : IRoundOperator
			{
				private readonly CodeExpression variable;

				public IndexBinding(CodeExpression variable)
				{
					this.variable = variable;
				}

				public virtual CodeExpression Render5(SimulationCodeTypes types)
				{
					// Render5 converts the variable to double, RenderNegated hands it back
					// unchanged, and RenderAlt converts it to boolean.
					return ConvertHelper.ToDouble(this.variable);
				}

				public virtual CodeExpression RenderNegated(SimulationCodeTypes types)
				{
					return this.variable;
				}

				public virtual CodeExpression RenderAlt(SimulationCodeTypes types)
				{
					return ConvertHelper.ToBoolean(this.variable);
				}
			}

			/// <summary>
			/// The bounds of the range, rendered by its own code form.
			/// </summary>
			protected class RangeBounds : IComparisonOperator
			{
				private readonly Expression range;

				public RangeBounds(Expression range)
				{
					this.range = range;
				}

				private IComparisonOperator Bounds(SimulationCodeTypes types)
				{
					// The range's code form is created again on every render. The cast throws
					// InvalidCastException when that form is not an IComparisonOperator.
					return (IComparisonOperator)this.range.CreateExpression(types);
				}

				public virtual CodeExpression Render(SimulationCodeTypes types)
				{
					return this.Bounds(types).Render(types);
				}

				public virtual CodeExpression RenderFlagged(SimulationCodeTypes types, bool flag)
				{
					return this.Bounds(types).RenderFlagged(types, flag);
				}

				public virtual CodeExpression RenderInverted(SimulationCodeTypes types)
				{
					return this.Bounds(types).RenderInverted(types);
				}

				public virtual CodeExpression RenderFlaggedInverted(SimulationCodeTypes types, bool flag)
				{
					return this.Bounds(types).RenderFlaggedInverted(types, flag);
				}
			}
		}
	}
}
