namespace BlockComputations
{
	public partial class IntegExpression : global::Translation.ComputationBase
	{
		private global::ExpressionTree.Operand cjr;
		private global::ExpressionSemantics.EvalContext b;
		private global::ExpressionSemantics.EvalContext cjq;
		private global::ExpressionSemantics.EvalContext cjp;
		private global::ExpressionSemantics.EvalContext cjo;
		/// <summary>
		/// Advance expects cjo, the synchronization unit expects cjq and the entity unit expects b
		/// as the unit they are advanced in.
		/// </summary>
		public
		IntegExpression (global::ExpressionSemantics.EvalContext o_unit,
		            global::ExpressionSemantics.EvalContext v_unit,
		            global::ExpressionSemantics.EvalContext s_unit,
		            global::ExpressionSemantics.EvalContext i_unit,
		            global::ExpressionTree.Operand expr)
		{
			cjo = o_unit;
			cjp = v_unit;
			cjq = s_unit;
			this.b = i_unit;
			cjr = expr;
		}

		/// <summary>
		/// Simplify the expression within the context of first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode Generate (global::ExpressionSemantics.EvalContext unit)
		{
			// Resolve is meant to run in the initial unit, cjo.aD(); the argument is resolved
			// there and wrapped with that unit.
			global::System.Diagnostics.Trace.Assert (
				(object)unit == (object)cjo.aD (),
				"unit == value.Initial");

			return
				new global::ConstantBlocks.WrappedExpression (
					unit, cjr.G (unit));
		}

		/// <summary>
		/// Duplicate the expression within the first specified unit.
		/// </summary>
		public override global::ExpressionTree.ExpressionNode GenerateChained (global::ExpressionSemantics.EvalContext unit)
		{
			// Advance expects the value unit itself, and one for which ac() holds.
			global::System.Diagnostics.Trace.Assert ((object)unit == (object)cjo, "unit == value");
			global::System.Diagnostics.Trace.Assert (unit.ac(), "unit.HasInitial");

			// Put the instance equations into the context.
			unit.w().F (cjp);
			unit.w().F (cjq);
			unit.w().F (this.b);

			// Of the three units put into w(), only b is also recorded in v().
			unit.v ().F (this.b);

			return this;
		}

		/// <summary>
		/// Get type restriction.
		/// </summary>
		public override global::ExpressionSemantics.TypeRef ResolveTargetEntity ()
		{
			// The scalar check is made on the type of cjo.aD(), not on cjr.
			if (cjo.aD ().u().b ()) {
				return
					new global::ExpressionSemantics.TypeRef (
						global::ExpressionSemantics.ActionShape.apu);
			} else {
				return global::ExpressionSemantics.TypeRef.ami;
			}
		}

		public override global::ExpressionSemantics.TypeRef ResolveSourceEntity()
		{
			if (cjo.aD ().u().b ()) {
				return
					new global::ExpressionSemantics.TypeRef (
						global::ExpressionSemantics.ActionShape.apu);
			} else {
				// The error is reported against cjr with the text A.s.A looks up for
				// Scalar_Init_Integ.
				throw new global::ExpressionCompilation.CompilationError (cjr, global::A.s.A("Scalar_Init_Integ"));
			}
		}

		public override string BuildBindScript (string arg)
		{
			// {0} and {2} are both arg; {1} is the initial unit's R() and {3} is cjp's. With arg
			// "m" and R() values 2 and 7 the script binds m.get_Map().eval().get_Item(2) and reads
			// get_Item(7) inside f. That second lookup sits in a function body, so it runs only
			// when f is called.
			const string expression_template =
				"simulation.Bind({0}.get_Map().eval().get_Item({1}), " +
				"function(i) {{\n  " +
				"var f = simulation.Delay(function() {{ return {2}.get_Map().eval().get_Item({3}); }});\n  " +
				"return simulation.Return(TranslationOptionModule.Integ(f, i));\n" +
				"}})";

			return
				string.Format (
					expression_template,
					arg, this.cjo.aD ().R (),
					arg, this.cjp.R ());
		}
	
		/// <summary>
		/// Generate the expression.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression ()
		{
			return
				new IntegBinding
				(this);
		}

		/// <summary>
		/// Generate the expression considering the instance index.
		/// </summary>
		public override global::CodeExpressions.ValueExpression CreateExpression (
			global::System.CodeDom.CodeExpression[] index)
		{
			return
				new IntegBinding
				(this, index);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitTypeMembers (
			global::System.CodeDom.CodeTypeMemberCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			// All emit steps go through c.Y with cjo only; cjp appears in the synchronization
			// unit's emit steps.
			global::c.Y.A (code, mode, this.cjo);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::c.Y.A (code, mode, this.cjo);
		}

		/// <summary>
		/// Emit the code in accordance with the first specified usage mode with the specified instance index.
		/// </summary>
		public override void EmitStatementsAt (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode,
			int index)
		{
			global::c.Y.A (code, mode, index, this.cjo);
		}

		/// <summary>
		/// Generate the expression in accordance with the first specified usage mode.
		/// </summary>
		public override void EmitDeclarations (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::c.Y.a (code, mode, this.cjo);
		}

		public override void EmitPostStatements (
			global::System.CodeDom.CodeStatementCollection code,
			global::ExpressionSemantics.GenOptions mode)
		{
			global::c.Y.B (code, mode, this.cjo);
		}

		public override string ToString ()
		{
			// A cjo whose aB() is 0 prints as the placeholder integ..; otherwise cjo's own S() is
			// used.
			if (!(this.cjo.aB () != 0)) {
				return "integ..";
			}
			else {
				return this.cjo.S ();
			}
		}

		// Get simplified representation.
		public override global::ExpressionTree.Operand ResolveBlock()
		{
			// Argument order matches Integ(f, i) in RenderBinding: cjp's value first, then that of
			// the initial unit.
			return
				new global::Blocks.IntegBlock
				(global::ExpressionTree.ExpressionNode.A (cjp.Z()),
				 global::ExpressionTree.ExpressionNode.A (cjo.aD().Z()));
		}

		protected partial class IntegBinding : global::ExpressionCompilation.ArgumentExpression, global::CodeExpressions.ValueExpression
		{
			private System.CodeDom.CodeExpression[] cjs;
			private global::BlockComputations.IntegExpression A;
			/// <summary>
			/// Chains with a null index, which HasIndex treats as unindexed.
			/// </summary>
			public
			IntegBinding (IntegExpression This) : this (This, null)
			{
			}

			public
			IntegBinding (IntegExpression This, global::System.CodeDom.CodeExpression[] index)
			{
				this.A = This;
				cjs = ((global::System.CodeDom.CodeExpression[])index);
			}

			private bool HasIndex ()
			{
				// An index is applied only when one was passed and cjo has index information;
				// otherwise the plain form is emitted even if an index array was given.
				return
					cjs != null &&
					this.A.cjo.T().i() != null;
			}

			/// <summary>
			/// Generate the expression.
			/// </summary>
			public virtual global::System.CodeDom.CodeExpression GetMainExpression ()
			{
				if (!this.HasIndex ()) {
					return global::c.Y.A (this.A.cjo);
				} else {
					return global::c.Y.A (cjs, this.A.cjo);
				}
			}

			/// <summary>
			/// Generate the expression.
			/// </summary>
			public virtual global::System.CodeDom.CodeExpression GetAlternateExpression ()
			{ 
				if (!this.HasIndex ()) {
					return global::c.Y.a (this.A.cjo);
				} else {
					return global::c.Y.a (cjs, this.A.cjo);
				}
			}

			/// <summary>
			/// Generate the expression.
			/// </summary>
			public virtual global::System.CodeDom.CodeExpression GetFinalExpression ()
			{ 
				if (!this.HasIndex ()) {
					return global::c.Y.B (this.A.cjo);
				} else {
					return global::c.Y.B (cjs, this.A.cjo);
				}
			}
		}

		public partial class IntegSynchronizationUnit : global::StreamAndUnlinkExpressions.InvokeBase
		{
			private global::ExpressionTree.Operand cju;
			private global::BlockComputations.IntegExpression cjt;
			public
			IntegSynchronizationUnit (IntegExpression This, global::ExpressionTree.Operand expr) 
			{
				cjt = This;
				cju = expr;
			}

			/// <summary>
			/// Simplify the expression within the context of first specified unit.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Resolve (global::ExpressionSemantics.EvalContext unit)
			{
				// Simplifying is not supported; this unit is meant to be advanced in cjq.
				throw new global::System.InvalidOperationException();
			}

			/// <summary>
			/// Duplicate the expression within the first specified unit.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Advance (global::ExpressionSemantics.EvalContext unit)
			{
				global::System.Diagnostics.Trace.Assert (
					(object)unit == (object)cjt.cjq,
					"unit == integ.synch");

				unit.v ().F (cjt.cjp);
				unit.v ().F (cjt.cjo);

				unit.v ().F (cjt.b);

				return this;
			}

			/// <summary>
			/// Get type restriction.
			/// </summary>
			public override global::ExpressionSemantics.TypeRef TryGetFacilityKind ()
			{
				// Here the scalar check is on cjp's type, and the error names cju with the
				// Scalar_Diff_Integ text.
				if (cjt.cjp.u().b ()) {
					return
						new global::ExpressionSemantics.TypeRef (
							global::ExpressionSemantics.ActionShape.apu);
				} else {
					return global::ExpressionSemantics.TypeRef.ami;
				}
			}

			public override global::ExpressionSemantics.TypeRef GetFacilityKind()
			{
				if (cjt.cjp.u().b ()) {
					return
						new global::ExpressionSemantics.TypeRef (
							global::ExpressionSemantics.ActionShape.apu);
				} else {
					throw new global::ExpressionCompilation.CompilationError (cju, global::A.s.A("Scalar_Diff_Integ"));
				}
			}

			public override string RenderBinding (string arg)
			{
				// Contributes no value to the script; its output comes from the emit steps through
				// c.Y.nq with cjo and cjp.
				return "simulation.Return(TranslationOptionModule.None())";
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitMembers (
				global::System.CodeDom.CodeTypeMemberCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
				global::c.Y.nq.A (code, mode, cjt.cjo, cjt.cjp);
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitStatements (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
				global::c.Y.nq.A (code, mode, cjt.cjo, cjt.cjp);
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode with the specified instance index.
			/// </summary>
			public override void EmitStatementsAt (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode,
				int index)
			{
				global::c.Y.nq.A (code, mode, index, cjt.cjo, cjt.cjp);
			}

			/// <summary>
			/// Generate the expression in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitSetup (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
				global::c.Y.nq.a (code, mode, cjt.cjo, cjt.cjp);
			}

			public override void EmitTeardown (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
				global::c.Y.nq.B (code, mode, cjt.cjo, cjt.cjp);
			}

			public override string ToString ()
			{
				return "(... integral synchronization unit ...)";
			}

			/// <summary>
			/// Get simplified representation.
			/// </summary>
			public override global::ExpressionTree.Operand Unwrap()
			{
				// Neither helper unit has a simplified form; Unwrap always throws.
				throw new global::System.NotSupportedException();
			}
		}

		public partial class IntegEntityUnit : global::StreamAndUnlinkExpressions.InvokeBase
		{
			private global::BlockComputations.IntegExpression cjv;
			public
			IntegEntityUnit (IntegExpression This)
			{
				cjv = This;
			}

			/// <summary>
			/// Simplify the expression within the context of first specified unit.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Resolve (global::ExpressionSemantics.EvalContext unit)
			{
				throw new global::System.InvalidOperationException();
			}

			/// <summary>
			/// Duplicate the expression within the first specified unit.
			/// </summary>
			public override global::ExpressionTree.ExpressionNode Advance (global::ExpressionSemantics.EvalContext unit)
			{
				// The entity unit is b, and it records the initial unit of cjo in v().
				global::System.Diagnostics.Trace.Assert (
					(object)unit == (object)cjv.b,
					"unit == integ.entity");

				unit.v ().F ((global::ExpressionSemantics.EvalContext)cjv.cjo.aD ());

				return this;
			}
			
			/// <summary>
			/// Get type restriction.
			/// </summary>
			public override global::ExpressionSemantics.TypeRef TryGetFacilityKind ()
			{
				// The kind is fixed at aqf whatever the units' types, and nothing is emitted for
				// this unit.
				return
					new global::ExpressionSemantics.TypeRef (
						global::ExpressionSemantics.ActionShape.aqf);
			}

			public override global::ExpressionSemantics.TypeRef GetFacilityKind()
			{
				return
					new global::ExpressionSemantics.TypeRef (
						global::ExpressionSemantics.ActionShape.aqf);
			}

			public override string RenderBinding (string arg)
			{
				return "simulation.Return(TranslationOptionModule.None())";
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitMembers (
				global::System.CodeDom.CodeTypeMemberCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitStatements (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
			}

			/// <summary>
			/// Emit the code in accordance with the first specified usage mode with the specified instance index.
			/// </summary>
			public override void EmitStatementsAt (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode,
				int index)
			{
			}

			/// <summary>
			/// Generate the expression in accordance with the first specified usage mode.
			/// </summary>
			public override void EmitSetup (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
			}

			public override void EmitTeardown (
				global::System.CodeDom.CodeStatementCollection code,
				global::ExpressionSemantics.GenOptions mode)
			{
			}

			public override string ToString ()
			{
				return "(... integral entity unit ...)";
			}

			/// <summary>
			/// Get simplified representation.
			/// </summary>
			public override global::ExpressionTree.Operand Unwrap()
			{
				throw new global::System.NotSupportedException();
			}
		}
	}
}
