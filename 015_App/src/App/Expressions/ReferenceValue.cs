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
		private global::C.Operand inner;
		
		public ReferenceValue(global::C.Operand inner)
		{
			this.inner = inner;
		}
		
		#pragma warning disable 1591
		/// <summary>
		/// Valid only in a transact space. The eager rewrite turns the read into a ReferenceInit of
		/// the rewritten argument, while the lazy form stays a ReferenceValue.
		/// </summary>
		public override global::C.Operand Translate(global::a.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new global::Initialization.ReferenceInit(inner.Translate(unit));
		}
		
		public override global::C.Operand TranslateDirect(global::a.EvalContext unit)
		{
			System.Diagnostics.Trace.Assert(unit.Space().IsTransactSpace(), "unit.Space.IsTransactSpace");
			return new ReferenceValue(inner.TranslateDirect(unit));
		}
		#pragma warning restore 1591
		
		/// <summary>
		/// Lenient form of RequireShape. Maps Ref&lt;T&gt; to T for the six element shapes below;
		/// any other element or a non-reference gives ComputationNothing.
		/// </summary>
		private global::a.ActionShape CheckShape(global::a.ActionShape shape)
		{
			if (global::a.ActionShape.IsReference(shape))
			{
				// The cast assumes every shape that passes IsReference is a TypedReference; any
				// other shape throws InvalidCastException.
				global::a.ActionShape element = ((global::C.TypedReference)shape).ElementShape();
				// Integer tests come before their float counterparts, so an element that passes
				// both maps to the integer form.
				if (global::a.ActionShape.IsInteger(element))
				{
					return global::a.ActionShape.Integer;
				}
				if (global::a.ActionShape.IsFloat(element))
				{
					return global::a.ActionShape.Float;
				}
				if (global::a.ActionShape.IsIntegerSamplingStats(element))
				{
					return global::a.ActionShape.IntegerSamplingStats;
				}
				if (global::a.ActionShape.IsFloatSamplingStats(element))
				{
					return global::a.ActionShape.FloatSamplingStats;
				}
				if (global::a.ActionShape.IsIntegerTimingStats(element))
				{
					return global::a.ActionShape.IntegerTimingStats;
				}
				if (global::a.ActionShape.IsFloatTimingStats(element))
				{
					return global::a.ActionShape.FloatTimingStats;
				}
				return global::C.ComputationNothing.Instance;
			}
			return global::C.ComputationNothing.Instance;
		}
		
		private global::a.ActionShape RequireShape(global::a.ActionShape shape)
		{
			if (global::a.ActionShape.IsReference(shape))
			{
				global::a.ActionShape element = ((global::C.TypedReference)shape).ElementShape();
				if (global::a.ActionShape.IsInteger(element))
				{
					return global::a.ActionShape.Integer;
				}
				if (global::a.ActionShape.IsFloat(element))
				{
					return global::a.ActionShape.Float;
				}
				if (global::a.ActionShape.IsIntegerSamplingStats(element))
				{
					return global::a.ActionShape.IntegerSamplingStats;
				}
				if (global::a.ActionShape.IsFloatSamplingStats(element))
				{
					return global::a.ActionShape.FloatSamplingStats;
				}
				if (global::a.ActionShape.IsIntegerTimingStats(element))
				{
					return global::a.ActionShape.IntegerTimingStats;
				}
				if (global::a.ActionShape.IsFloatTimingStats(element))
				{
					return global::a.ActionShape.FloatTimingStats;
				}
				throw new global::d.CompilationError(inner, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
			}
			throw new global::d.CompilationError(inner, "Expected the reference entity of one of the following types: Ref<int>, Ref<float>, Ref<SamplingStats<int>>, Ref<SamplingStats<float>>, Ref<TimingStats<int>> or Ref<TimingStats<float>>");
		}
		
		#pragma warning disable 1591
		public override global::a.TypeRef ResultKind()
		{
			return new global::a.TypeRef(CheckShape(inner.ResultKind().Shape()));
		}
		
		public override global::a.TypeRef RequireKind()
		{
			return new global::a.TypeRef(RequireShape(inner.RequireKind().Shape()));
		}
		
		public override string ToScript(string s)
		{
			// Binds the reference to r and returns its value; the embedded newlines only lay out
			// the script.
			return string.Format("simulation.Bind({0}, function(r) {{\n  return simulation.Return (TranslationOptionModule.ReferenceComputationValueBlockExpression (r));\n}})", inner.ToScript(s));
		}
		
		public override global::A.ValueExpression CreateCodeExpression()
		{
			return new ReferenceValue.ReferenceValueCodeBuilder(this);
		}
		
		public override global::A.ValueExpression CreateCodeExpression(CodeExpression[] e)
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
		protected class ReferenceValueCodeBuilder : global::d.ArgumentExpression, global::A.ValueExpression, global::d.RawExpression, global::d.TimeReadExpression, global::d.CodeBuilderStatsBase, global::d.FinalExpression
		{
			private global::d.ReferenceExpression reference;
			
			/// <summary>
			/// Creates a new instance of the class.
			/// </summary>
			public ReferenceValueCodeBuilder(ReferenceValue owner)
			{
				// The argument's builder must be a ReferenceExpression; any other type throws
				// InvalidCastException.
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
			/// Left, Value and Right wrap the same read in a moment; the other Build methods return
			/// the read unwrapped.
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
