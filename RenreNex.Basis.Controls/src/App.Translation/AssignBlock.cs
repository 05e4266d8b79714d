/*
 * Models assigning a computation expression into a reference expression. It turns that assignment
 * into a type marker, a bound script string, CodeDom code and an evaluation term. ToDescriptor
 * checks types leniently on simplified expressions and gives Error on a mismatch; ToReference
 * checks them on normalized expressions and throws. The block emits no members or statements
 * itself: its code comes from AssignPlan.Render. Render chooses how to read the computation from
 * the reference's type category and writes the result through ArrayWriteGenerator.
 */
namespace App.Translation
{
	using System;
	using System.CodeDom;
	using App.CodeGeneration;
	using App.Evaluation;
	using App.Facility;
	using App.Generators;
	using CacheMetricExpressions;
	using CodeDomAdapters;
	using global::Core;
	using global::ModelGraph;
	using CodeGenerator = global::CodeDomAdapters.CodeGenerator;


	public partial class AssignBlock : ComputeNodeBase {
		/// <summary>
		/// Value being written; its generator must implement whichever render interface
		/// AssignPlan.Render selects for the reference category.
		/// </summary>
		private global::CodeDomAdapters.Expression computationBox;
		private global::CodeDomAdapters.Expression referenceBox;
		/// <summary>
		/// Set only through Prepend; the public constructor leaves it null, so such blocks always
		/// give a Beta2Term from GetStatements.
		/// </summary>
		private global::ModelGraph.DataUnit initSpace;

		protected AssignBlock (DataUnit space, Expression reference, Expression computation) {
			this.initSpace = space;
			this.referenceBox = reference;
			this.computationBox = computation;
		}

		public AssignBlock (Expression reference, Expression computation) {
			this.initSpace = null;
			this.referenceBox = reference;
			this.computationBox = computation;
		}

		public override CodeGenerator Append (DataUnit space) {
			return new App.Blocks.ExpressionBuilder ().Append (space);
		}

		public override CodeGenerator Prepend (DataUnit space) {
			// Both sides are rebuilt through Gradient, and the unit is kept so GetStatements can
			// test whether it is an init unit.
			return new AssignBlock (space, this.referenceBox.Gradient (space), this.computationBox.Gradient (space));
		}

		/// <summary>
		/// Returns TaggedOptional when both types pass the same category test, tried as Sized,
		/// Optional, Weak, Global, Lazy, Static; otherwise Error. Example: a reference passing only
		/// IsWeak with a computation passing only IsGlobal matches no pair and gives Error.
		/// </summary>
		private TypeMask TypeCombinerDirect (TypeMask type, TypeMask compTyp) {
			if (TypeMask.IsSized (type) && TypeMask.IsSized (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsOptional (type) && TypeMask.IsOptional (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsWeak (type) && TypeMask.IsWeak (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsGlobal (type) && TypeMask.IsGlobal (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsLazy (type) && TypeMask.IsLazy (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsStatic (type) && TypeMask.IsStatic (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			return CounterDefaults.Error;
		}

		/// <summary>
		/// Same pairing as TypeCombinerDirect, but a mismatch throws InvalidTermException against
		/// the reference instead of returning Error.
		/// </summary>
		private TypeMask TypeCombinerReverse (TypeMask type, TypeMask compTyp) {
			if (TypeMask.IsSized (type) && TypeMask.IsSized (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsOptional (type) && TypeMask.IsOptional (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsWeak (type) && TypeMask.IsWeak (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsGlobal (type) && TypeMask.IsGlobal (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsLazy (type) && TypeMask.IsLazy (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			if (TypeMask.IsStatic (type) && TypeMask.IsStatic (compTyp)) {
				return TypeMask.TaggedOptional;
			}
			throw new InvalidTermException (referenceBox, "The reference type and transact expression type mismatch");
		}

		/// <summary>
		/// Lenient: a simplified reference type that is not a ClrTypeDescriptor yields Error, which
		/// can then reach AssignPlan through CreateExpression.
		/// </summary>
		private TypeMask RefExpType () {
			TypeMask refCTyp = referenceBox.Simplify ().Options ();
			if (refCTyp is ClrTypeDescriptor) {
				return ((ClrTypeDescriptor) refCTyp).GetQualifier ();
			}
			return CounterDefaults.Error;
		}

		/// <summary>
		/// Strict counterpart used by ToReference; it normalizes the reference and throws instead
		/// of returning Error.
		/// </summary>
		private TypeMask RefExpTypeBind () {
			TypeMask refCTyp = this.referenceBox.Normalize ().Options ();
			if (refCTyp is ClrTypeDescriptor) {
				return ((ClrTypeDescriptor) refCTyp).GetQualifier ();
			}
			throw new InvalidTermException (referenceBox, "Expected the reference type");
		}

		public override Marker ToDescriptor () {
			return new Marker (this.TypeCombinerDirect (this.RefExpType (), this.computationBox.Simplify ().Options ()));
		}

		public override Marker ToReference () {
			return new Marker (this.TypeCombinerReverse (this.RefExpTypeBind (), this.computationBox.Normalize ().Options ()));
		}

		public override System.String Translate (System.String dynamicSpace) {
			// Binds the reference to r and then the computation to x; the doubled braces are
			// String.Format escapes for literal braces in the script.
			return System.String.Format (
				"simulation.Bind({0}, function(r) {{\n  return simulation.Bind({1}, function(x) {{\n    return simulation.Return (TranslationOptionModule.AssignmentReferenceComputationBlock (r, x));\n  }})\n}})", 
				referenceBox.Describe (dynamicSpace),
				this.computationBox.Describe (dynamicSpace));
		}

		public override ICodeGenerator CreateExpression (SimulationCodeTypes space) {
			// An Error type from RefExpType matches no category in Render and ends in its
			// InvalidOperationException.
			return new AssignBlock.AssignPlan (this, space, this.RefExpType ());
		}

		public override ICodeGenerator CreateIndexedExpression (SimulationCodeTypes space, CodeExpression[] outputs) {
			return new AssignBlock.AssignPlan (this, space, this.RefExpType (), outputs);
		}

		public override void EmitMember (CodeTypeMemberCollection decls, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitStatements (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitStatementsAt (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context, int outputIndex) {
			// do nothing
		}

		public override void EmitInitialization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		public override void EmitFinalization (CodeStatementCollection output, SimulationCodeTypes space, CodeGenOptions context) {
			// do nothing
		}

		/// <summary>
		/// Outside an init unit the assignment becomes a Beta2Term. Inside one it becomes
		/// an IdentityBlock.
		/// </summary>
		public override Expression GetStatements () {
			if (this.initSpace == null || !this.initSpace.IsInitUnit ()) {
				return new App.Evaluation.Beta2Term (this.referenceBox, this.computationBox);
			}
			return new IdentityBlock ();
		}

		public override System.String ToString () {
			return "Block.assign (ref(" + this.referenceBox + ") <- " + this.computationBox + ")";
		}

		/// <summary>
		/// Represents translation settings for the 'assign' computations.
		/// </summary>
		protected partial class AssignPlan : ISubtractOperator, ICodeGenerator {
			private global::Core.ICodeGenerator computationExpression;
			private global::CacheMetricExpressions.IFloorOperator referenceExpression;
			private global::ModelGraph.TypeMask referenceType;
			private global::App.Translation.AssignBlock box;
			public AssignPlan (AssignBlock box, SimulationCodeTypes space, TypeMask refTyp) {
				this.box = box;
				this.referenceType = refTyp;
				// The explicit cast throws InvalidCastException if the reference's generator does
				// not implement IFloorOperator.
				this.referenceExpression = (IFloorOperator) box.referenceBox.CreateExpression (space);
				this.computationExpression = box.computationBox.CreateExpression (space);
			}

			public AssignPlan (AssignBlock box, SimulationCodeTypes space, TypeMask refTyp, CodeExpression[] outputs) {
				this.box = box;
				this.referenceType = refTyp;
				this.referenceExpression = (IFloorOperator) box.referenceBox.CreateIndexedExpression (space, outputs);
				this.computationExpression = box.computationBox.CreateIndexedExpression (space, outputs);
			}

			/// <summary>
			/// Tests the reference category in the same order as the type combiners, so the first
			/// match wins. Each branch casts the computation generator to the interface with the
			/// needed method, such as IRoundOperator.RenderNegated for a sized reference, and gives
			/// the result to ArrayWriteGenerator with the reference.
			/// </summary>
			public virtual CodeExpression Render (SimulationCodeTypes space) {
				if (TypeMask.IsSized (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((IRoundOperator) this.computationExpression).RenderNegated (space));
				}
				if (TypeMask.IsOptional (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((IRoundOperator) this.computationExpression).Render5 (space));
				}
				if (TypeMask.IsWeak (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((ISqrtOperator) this.computationExpression).Render3 (space));
				}
				if (TypeMask.IsGlobal (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((IMultiplyOperator) this.computationExpression).Render4 (space));
				}
				if (TypeMask.IsLazy (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((IRangeNode) this.computationExpression).RenderRange (space));
				}
				if (TypeMask.IsStatic (this.referenceType)) {
					return ArrayWriteGenerator.Generate (space, this.referenceExpression, ((IAbsOperator) this.computationExpression).Render (space));
				}
				// Reached when the reference type passes none of the six category tests.
				throw new System.InvalidOperationException ();
			}
		}
	}
}
