/*
 * Reads the current value of a reference inside a transaction space. Its type rules accept a
 * reference whose element is int or float, or the int or float SamplingStats and TimingStats
 * shapes, and give that element shape as the result. Translate turns it into an
 * Initialization.ReferenceInit over the translated operand, while TranslateDirect keeps a
 * ReferenceValue. The script form calls ReferenceComputationValueBlockExpression, and the nested
 * builder emits D.ReferenceReadCode for every requested form.
 */
using System;
using System.CodeDom;

namespace App.Expressions
{
	/// <summary>
	/// Represents the value of a reference within the transact space.
	/// </summary>
	/// <remarks>
	/// ref (expr).
	/// </remarks>
	public class ReferenceValue : global::Expressions.ComputedExpression
	{
		private global::ExpressionTree.Operand inner;
		
		public ReferenceValue(global::ExpressionTree.Operand inner)
		{
			this.inner = inner;
		}
		
		#pragma warning disable 1591
		public override global::ExpressionTree.Operand Translate(global::ExpressionSemantics.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			// The assert checks only when TRACE is defined. RefFunction reaches this method only
			// after confirming a transaction space.
			return new global::Initialization.ReferenceInit(inner.Translate(unit));
		}
		
		public override global::ExpressionTree.Operand TranslateDirect(global::ExpressionSemantics.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ReferenceValue(inner.TranslateDirect(unit));
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Lenient mapping used by ResultKind. The element shape is tested in a fixed order,
		/// starting with integer, and the first match decides the result, so a shape passing
		/// several tests takes the earliest. Anything else, including a non-reference, gives
		/// ComputationNothing.
		/// </summary>
		private global::ExpressionSemantics.ActionShape CheckShape(global::ExpressionSemantics.ActionShape shape)
		{
			if (global::ExpressionSemantics.ActionShape.IsReference(shape))
			{
				// The cast assumes every shape that IsReference accepts is a C.TypedReference. Any
				// other reference shape would throw InvalidCastException here.
				global::ExpressionSemantics.ActionShape element = ((global::C.TypedReference)shape).ElementShape();
				if (global::ExpressionSemantics.ActionShape.IsInteger(element))
				{
					return global::ExpressionSemantics.ActionShape.Integer;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloat(element))
				{
					return global::ExpressionSemantics.ActionShape.Float;
				}
				if (global::ExpressionSemantics.ActionShape.IsIntegerSamplingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.IntegerSamplingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloatSamplingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.FloatSamplingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsIntegerTimingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.IntegerTimingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloatTimingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.FloatTimingStats;
				}
				return global::ExpressionTree.ComputationNothing.Instance;
			}
			return global::ExpressionTree.ComputationNothing.Instance;
		}
		
		/// <summary>
		/// Strict counterpart of CheckShape, using the same order of tests. A wrong element and a
		/// non-reference both throw the same CompilationError against inner, whose message lists
		/// the six accepted reference types.
		/// </summary>
		private global::ExpressionSemantics.ActionShape RequireShape(global::ExpressionSemantics.ActionShape shape)
		{
			if (global::ExpressionSemantics.ActionShape.IsReference(shape))
			{
				global::ExpressionSemantics.ActionShape element = ((global::C.TypedReference)shape).ElementShape();
				if (global::ExpressionSemantics.ActionShape.IsInteger(element))
				{
					return global::ExpressionSemantics.ActionShape.Integer;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloat(element))
				{
					return global::ExpressionSemantics.ActionShape.Float;
				}
				if (global::ExpressionSemantics.ActionShape.IsIntegerSamplingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.IntegerSamplingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloatSamplingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.FloatSamplingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsIntegerTimingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.IntegerTimingStats;
				}
				if (global::ExpressionSemantics.ActionShape.IsFloatTimingStats(element))
				{
					return global::ExpressionSemantics.ActionShape.FloatTimingStats;
				}
				throw new global::ExpressionCompilation.CompilationError(inner, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
			}
			throw new global::ExpressionCompilation.CompilationError(inner, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
		}
		
		#pragma warning disable 1591
		public override global::ExpressionSemantics.TypeRef ResultKind()
		{
			return new global::ExpressionSemantics.TypeRef(CheckShape(inner.ResultKind().Shape()));
		}
		
		public override global::ExpressionSemantics.TypeRef RequireKind()
		{
			return new global::ExpressionSemantics.TypeRef(RequireShape(inner.RequireKind().Shape()));
		}
		
		public override string ToScript(string s)
		{
			// Binds the inner script to r and returns the value block for r. Doubled braces are
			// literal braces for string.Format.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationValueBlockExpression (r));\n}})", inner.ToScript(s));
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression()
		{
			return new ReferenceValue.ReferenceValueCodeBuilder(this);
		}
		
		public override global::CodeExpressions.ValueExpression CreateCodeExpression(CodeExpression[] e)
		{
			return new ReferenceValue.ReferenceValueCodeBuilder(this, e);
		}
		#pragma warning restore 1591
		
		public override string ToString()
		{
			return "ref(" + inner + ")";
		}
		
		/// <summary>
		/// Builds the code that reads the reference value.
		/// </summary>
		protected class ReferenceValueCodeBuilder : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression, global::d.RawExpression, global::d.TimeReadExpression, global::d.CodeBuilderStatsBase, global::d.FinalExpression
		{
			/// <summary>
			/// Builder of the inner operand, cast at construction. An inner builder that is not a
			/// d.ReferenceExpression throws InvalidCastException there rather than at build time.
			/// </summary>
			private global::d.ReferenceExpression reference;
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ReferenceValueCodeBuilder(ReferenceValue owner)
			{
				this.reference = (global::d.ReferenceExpression)owner.inner.CreateCodeExpression();
			}
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ReferenceValueCodeBuilder(ReferenceValue owner, CodeExpression[] args)
			{
				this.reference = (global::d.ReferenceExpression)owner.inner.CreateCodeExpression(args);
			}
			
			#pragma warning disable 1591
			/// <summary>
			/// Left, Value and Right wrap the read code with the matching B.Moments call. Each call
			/// builds a new read expression from the same reference.
			/// </summary>
			public virtual CodeExpression BuildLeft()
			{
				return global::B.Moments.Left(global::D.ReferenceReadCode.Build(this.reference));
			}
			
			public virtual CodeExpression BuildValue()
			{
				return global::B.Moments.Value(global::D.ReferenceReadCode.Build(this.reference));
			}
			
			public virtual CodeExpression BuildRight()
			{
				return global::B.Moments.Right(global::D.ReferenceReadCode.Build(this.reference));
			}
			
			/// <summary>
			/// Raw, Current, Stored and Final all return the unwrapped read code, so these
			/// interfaces all see the same expression.
			/// </summary>
			public virtual CodeExpression BuildRaw()
			{
				return global::D.ReferenceReadCode.Build(this.reference);
			}
			
			public virtual CodeExpression BuildCurrent()
			{
				return global::D.ReferenceReadCode.Build(this.reference);
			}
			
			public virtual CodeExpression BuildStored()
			{
				return global::D.ReferenceReadCode.Build(this.reference);
			}
			
			public virtual CodeExpression BuildFinal()
			{
				return global::D.ReferenceReadCode.Build(this.reference);
			}
			#pragma warning restore 1591
		}
	}
}
